/*
 * Sets up a ship's health bar by showing its level and choosing the icon from the ship type, with
 * "_red" added for ships owned by other players.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public class ShipHealthBarController : HealthBarController {

		public UISprite BarIconTex;
	    public UISprite UnitLevelIconBG;
	    public UILabel UnitLevel;

	    override public void InitHealthBar(BattleObject obj, GameObject healthBarObj)
		{
			base.InitHealthBar(obj, healthBarObj);
			Ship ship = (Ship)(obj);
	        UnitLevel.text = obj.Level.ToString();
	        // For example, a Scout owned by another player gets the sprite "Lifebar-Scout_red".
	        BarIconTex.spriteName = string.Format("Lifebar-{0}{1}", ship.ShipType.ToString(), ship.GetPlayer().ItsMe() ? string.Empty : "_red");
	    }
	}
}
