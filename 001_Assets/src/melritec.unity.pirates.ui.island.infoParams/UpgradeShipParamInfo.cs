/*
 * Combat-ship panel for the upgrade screen. After the base rows are filled, it turns the health
 * row into current/max and fills the passive skill row. SetCurrentHealth needs the max value
 * already present, so the base call must come first.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.infoParams
{
	public class UpgradeShipParamInfo : UnitParamInfo 
	{
	    public override void SetUnitInfo(InfoParam[] unitParams, UnityEngine.Vector3[] paramPositions, playerData.UnitData unit) {
	        base.SetUnitInfo(unitParams, paramPositions, unit);
	        SetCurrentHealth(unitParams[0], unit.currentHealth);
	        SetPassiveSkill(unitParams[(int)ParamTypes.PassiveSkill], unit);
	    }
	}
}
