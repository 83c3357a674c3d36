/*
 * Holds the crystal pack catalogue and merges store prices into it. SetCrystallPacksData fills the
 * static table from server rows keyed by product id, and SetPricesFromBilling overwrites each
 * pack's price string with the store's. Either call may come first: if billing arrives before the
 * catalogue, the failed lookup caches the templates and the catalogue load applies them
 * afterwards. Packs are found by product id, or by CrystalPackTypes through a fixed index into the
 * id array.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.playerData {
	public class CrystallPacksData {
		private static Dictionary<string, CrystalPackData> m_CrystalPacksData = new Dictionary<string, CrystalPackData>();

		private static ProductTemplate[] m_CachedBillingTemplates = null;

		/// <summary>
		/// Index order must match CrystalPackTypes: the first seven ids serve the Android values
		/// and the last seven the iOS values.
		/// </summary>
		private static string[] m_PackTypesStr = new string[]
		{
			"com.talrinix.game.free.piratebattles.pack_01", "com.talrinix.game.free.piratebattles.pack_02", "com.talrinix.game.free.piratebattles.pack_03",
			"com.talrinix.game.free.piratebattles.pack_04", "com.talrinix.game.free.piratebattles.pack_05", "com.talrinix.game.free.piratebattles.pack_06",
			"com.talrinix.game.free.piratebattles.starterpack",
			"piratebattles.pack_01", "piratebattles.pack_02", "piratebattles.pack_03", "piratebattles.pack_04", "piratebattles.pack_05", "piratebattles.pack_06",
			"piratebattles.starterpack"
		};

		public static void SetCrystallPacksData(ISFSArray data) {

			// Runs only while the table is empty, so later calls keep the first catalogue; an
			// empty first array leaves the table open for the next call.
			if (m_CrystalPacksData.Count == 0) {
				foreach (SFSObject pack in data) {
					string packName = pack.GetUtfString("productId");
					int sale = pack.GetInt("sale");
					int crystalsAmount = pack.GetInt("crystalAmount");
					int availableSeconds = pack.GetInt("availableTimeSeconds");
					// The server price is turned into float text, to be replaced by the store
					// price once one arrives.
					string price = ((float)pack.GetDouble("priceUS")).ToString();

					SpecialOffer specialOffer = (SpecialOffer)Enum.Parse(typeof(SpecialOffer), pack.GetUtfString("type"));

					m_CrystalPacksData.Add(packName, new CrystalPackData(crystalsAmount, price, sale, specialOffer, availableSeconds));
				}

				if (m_CachedBillingTemplates != null) {
					Debug.LogError("PACK DATA: RECEIVED FROM SERVER -> SDK RECEIVED");

					// If a name is still missing during this reapply, the re-cache made inside is
					// cleared by the next line, so no further retry happens.
					SetPricesFromBilling(m_CachedBillingTemplates);
					m_CachedBillingTemplates = null;
				}
			}
		}

		public static void SetPricesFromBilling(ProductTemplate[] products) {

			try
			{
				// Products before a missing name keep their new prices; the first missing name
				// stops the loop and caches the whole array for a retry.
				foreach (ProductTemplate product in products)
				{
					m_CrystalPacksData[product.Name].Price = product.Price;
				}
			}
			catch (KeyNotFoundException ex) {
				Debug.LogError("Cant find pack " + ex.Message);
				m_CachedBillingTemplates = products;
			}
		}

		public static CrystalPackData GetCrystallPackData(string packName) {
			return m_CrystalPacksData[packName];
		}

		public static string GetCrystalPackNameByType(CrystalPackTypes packType) {
			return m_PackTypesStr[(int)packType];
		}

		/// <summary>
		/// Unlike the string overload, this logs and returns null instead of throwing when the pack
		/// is not loaded.
		/// </summary>
		public static CrystalPackData GetCrystallPackData(CrystalPackTypes packType) {
			string packName = GetCrystalPackNameByType(packType);
			if (m_CrystalPacksData.ContainsKey(packName)) {
				return m_CrystalPacksData[packName];
			}
			UnityEngine.Debug.Log("CANT GET PACK OF TYPE " + packType + " WITH NAME " + packName);
			return null;
		}

		public enum SpecialOffer { None = 0, BestOffer = 1, Popular = 2}

		public class CrystalPackData {
			public int CrystalsAmount;
			public string Price;
			public int SalePercent;
			public SpecialOffer SpecialOffer;
			public int AvailableSeconds;

			public CrystalPackData(int crystalAmount, string price, int salePercent, SpecialOffer offer, int availableSeconds)
			{
				CrystalsAmount = crystalAmount;
				Price = price;
				SalePercent = salePercent;
				SpecialOffer = offer;
				AvailableSeconds = availableSeconds;
			}

		}

		public class ProductTemplate {
			private string m_Name;
			private string m_Price;

			public ProductTemplate(string name, string price) {
				m_Name = name;
				m_Price = price;
			}

			public string Name { get { return m_Name; } }

			public string Price { get { return m_Price; } }
		}

		public enum CrystalPackTypes {

			Android_Pack_01,
			Android_Pack_02,
			Android_Pack_03,
			Android_Pack_04,
			Android_Pack_05,
			Android_Pack_06,
			Android_Pack_Starter,

			IOS_Pack_01,
			IOS_Pack_02,
			IOS_Pack_03,
			IOS_Pack_04,
			IOS_Pack_05,
			IOS_Pack_06,
			IOS_Pack_Starter
		};
	}
}
