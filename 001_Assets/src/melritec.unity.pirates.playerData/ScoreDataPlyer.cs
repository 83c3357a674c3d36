/*
 * Simple data holders for a player's score entry and for shop queries. InShopItemsTableData adds
 * no logic and forwards each request to a static data lookup or to the player's inventory.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData.tables;
using UnityEngine;

namespace melritec.unity.pirates.playerData
{ 
	public class ScoreDataPlyer 
	{
		public string PlayerName;
		public int PlayerTrophy;
		public int ID;
		public string FacebookID;

		public ScoreDataPlyer(int id,string playerName, int playerTrophy)
		{
			ID = id;
			PlayerName = playerName;
			PlayerTrophy = playerTrophy;
			// The constructor without a Facebook id stores an empty string, not null.
			FacebookID = string.Empty;		
		}

		public ScoreDataPlyer(int id,string playerName, int playerTrophy, string facebookID)
		{
			ID = id;
			PlayerName = playerName;
			PlayerTrophy = playerTrophy;
			FacebookID = facebookID;		
		}
	}		
	
	
	
	
	
	
	/// <summary>
	/// Each method forwards to one source: structure, crystal pack and shield tables, or the
	/// current player's inventory.
	/// </summary>
	public class InShopItemsTableData
	{
        public StructuresBuildData LoadStructureBuildData(StructureTypes structureType)
        {
            return StructuresBuildData.GetBuildStructureData(structureType); 
        }

		public ShopRequestResult LoadCrystalsData(int index)
		{
            return CrystallPacksData.GetCrystallPacksData(index);
		}

        public ShopRequestResult LoadHeroItemsData(InventoryItemType itemType)
        {
            // The cast throws InvalidCastException if the inventory item for this type is not an
            // EquipableInventoryItem.
            return new ShopRequestResult((EquipableInventoryItem)GameSettings.Instance.Player.PlayerInventory.GetInventoryItem(itemType));
        }

        public ShieldsData LoadShieldsData(CharacterData.ShieldTypes shieldType)
        { 
            return ShieldsData.GetShieldData(shieldType); 
        } 
		 
	}

    /// <summary>
    /// Has two shapes. One holds an equipable item, the other an amount and cost pair. Fields a
    /// constructor doesn't set keep their defaults.
    /// </summary>
    public class ShopRequestResult
    {
        public EquipableInventoryItem EquipableItem;
        public int Amount;
        public string Cost;

        public ShopRequestResult(EquipableInventoryItem equipableItem)
        {
            EquipableItem = equipableItem;
        }

        public ShopRequestResult(int amount, string cost)
        {
            Amount = amount;
            Cost = cost;
        } 
    }  
}
