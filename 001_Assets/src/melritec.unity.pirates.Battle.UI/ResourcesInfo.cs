/*
 * Keeps a static reference to the latest instance and shows the player's gold, rum and crystals,
 * scaling the gold and rum bars by current over maximum amount.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.Battle.UI
{
	public class ResourcesInfo : MonoBehaviour
	{
		public static ResourcesInfo Instance;

		public UILabel	MoneyLabel;
		public UILabel	MaxMoneyLabel;
		public UISprite	MoneyBar;
		public UILabel	RumLabel;
		public UILabel	MaxRumLabel;
		public UISprite RumBar;
		public UILabel	CrystalLabel;

		/// <summary>
		/// Full-width bar scales captured in Start; each bar is drawn as a fraction of these.
		/// </summary>
		private float 	m_StartMoneyBarSizeX;
		private float 	m_StartRumBarSizeX;	
			
		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			m_StartMoneyBarSizeX = MoneyBar.transform.localScale.x;
			m_StartRumBarSizeX = RumBar.transform.localScale.x;
			
			// Must run after the widths are captured: before Start they are 0, so any update would
			// collapse both bars.
			UpdateResurcesInfos();
		}

		public void UpdateResurcesInfos()
		{
			MoneyLabel.text = GameSettings.Instance.Player.PlayerResources.Gold.ToString();
			MaxMoneyLabel.text = String.Format("Max: {0}", GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);

			RumLabel.text = GameSettings.Instance.Player.PlayerResources.Rum.ToString();
			MaxRumLabel.text = String.Format("Max: {0}", GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);

			CrystalLabel.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();

			// For example, 250 gold of a 1000 maximum gives 0.25, so the bar is a quarter of its
			// starting width.
			float goldScale = GameSettings.Instance.Player.PlayerResources.Gold / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
			MoneyBar.transform.localScale = new Vector3( m_StartMoneyBarSizeX * goldScale, MoneyBar.transform.localScale.y, MoneyBar.transform.localScale.z );


			float rumScale = GameSettings.Instance.Player.PlayerResources.Rum / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
			RumBar.transform.localScale = new Vector3( m_StartRumBarSizeX * rumScale, RumBar.transform.localScale.y, RumBar.transform.localScale.z );
		}
	}
}
