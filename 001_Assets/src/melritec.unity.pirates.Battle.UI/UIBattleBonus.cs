/*
 * Inspector links for one bonus buy button: its bonus type, button, icon and cost label.
 */
using UnityEngine;

using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.Battle.UI
{
	public class UIBattleBonus : MonoBehaviour 
	{
		public BonusTypes BonusType;

		public UIButtonClick	BuyButton;
		public UISprite			BonusIcon;
		public UILabel			CostText;


	}
}
