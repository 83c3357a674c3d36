/*
 * Plain record of a shipyard level, a ship type and a count, filled by its constructor.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;

public class ShipyardShipsUpgradeData {
	public int ShipyardLevel;
	public ShipTypes ShipType;
	public int Count;

	public ShipyardShipsUpgradeData(int shipyardLevel, ShipTypes shipType, int count){
		ShipyardLevel = shipyardLevel;
		ShipType = shipType;
		Count = count;
	}
}
