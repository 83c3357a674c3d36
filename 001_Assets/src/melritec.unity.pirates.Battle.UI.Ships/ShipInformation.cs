/*
 * Shows a dropdown window with a ship's stats. SetParams adds a ship info child, then each
 * AddParam call fills the next free slot in ParamPositions with a parameter row. Subclasses call
 * the base SetParams first and then append their own rows, so a shoot ship gets four rows and a
 * support ship three. Closing the window turns map movement input back on and hides it.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.UI;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.battleWindows;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using melritec.unity.utils;

namespace melritec.unity.pirates.Battle.UI.Ships
{
	public class UIShipParam : MonoBehaviour
	{
		public UISprite Icon;
		public UILabel	Name;
		public UILabel	Value;
		public UILabel	UpgradeValue;
	}

	public class UIShipParamsInfoScreen : DropDownWindow
	{
		public UIButtonClick	CloseButton;
		public UILabel 			TitleText;
		public UILabel 			ShipTitleText;

		public GameObject		ShipInfoPosition;
		public GameObject		ShipInfoPrefab;
		public GameObject		ParamPrefab;
		public GameObject[]		ParamPositions;

		/// <summary>
		/// Index of the next free slot in ParamPositions. AddParam advances it, so ParamPositions
		/// needs one slot for each row added.
		/// </summary>
		private int m_ParamsCount;
		
		protected void Start()
		{
			Init();
			Show();
			
			TitleText.text		= LocalizationManager.GetText("UnitInfoTitle");

			CloseButton.OnMouseUpClick += CloseButton_OnMouseUpClick;
		}

		public virtual void SetParams(Ship ship)
		{
			GameObject	infoObj = NGUITools.AddChild(ShipInfoPosition, ShipInfoPrefab);
			UIShipInfo	shipInfo = infoObj.GetComponent<UIShipInfo>();
			shipInfo.SetShip(ship);

			// Nitro's bonus value is shown beside the move radius. With no Nitro effect it stays 0
			// and no suffix appears.
			int bonusValue = 0;
			if(ship.HasBonusEffect(BonusTypes.Nitro))
			{
				BonusEffect effect = ship.GetBonusEffect(BonusTypes.Nitro);
				bonusValue = effect.BonusValue;
			}

			// Body shows current over maximum health, for example 35/50.
			AddParam(UpgradeTypes.Body, ship.CurrentHealth.ToString() + "/" + ship.Health.ToString(), 0);
			AddParam(UpgradeTypes.Sail, ship.MoveRadius.ToString(), bonusValue);

			ShipTitleText.text = string.Format("{0} {1}", LocalizationManager.GetText(ship.ShipType.ToString()), LocalizationManager.GetText(ship.ShipName));
		}

		protected void AddParam( UpgradeTypes paramType, string value, int upgradeVal )
		{
			GameObject paramObj = NGUITools.AddChild(ParamPositions[m_ParamsCount++], ParamPrefab);
			UIShipParam param = paramObj.GetComponent<UIShipParam>();
			param.Icon.spriteName = paramType.ToString();
			param.Name.text = LocalizationManager.GetText(paramType + "ParamText");
			param.Value.text = value;
			// Only positive bonuses are shown: 3 gives "(+3)", while zero or a negative value
			// leaves the label empty.
			param.UpgradeValue.text = upgradeVal > 0 ? "(+" + upgradeVal.ToString() + ")" : string.Empty;
		}

		private void CloseButton_OnMouseUpClick(object sender)
		{
			InputManager.Instance.EnableMovingInput = true;
			
			Hide();
		}
	}

	public class UIShootShipParamsInfoScreen : UIShipParamsInfoScreen
	{
		public override void SetParams(Ship ship)
		{
			base.SetParams(ship);

			int bonusValue = 0;
			if(ship.HasBonusEffect(BonusTypes.DoubleDamage))
			{
				BonusEffect effect = ship.GetBonusEffect(BonusTypes.DoubleDamage);
				bonusValue = effect.BonusValue;
			}

			// ship must be a ShootShip here, or the cast throws InvalidCastException.
			ShootShip shootShip = (ShootShip)ship;

			AddParam(UpgradeTypes.GunPowder, shootShip.ShootRadius.ToString(), 0);
			AddParam(UpgradeTypes.Cannons, shootShip.Damage.ToString(), bonusValue);

		}
	}

	public class UISupportParamsInfoScreen : UIShipParamsInfoScreen
	{
		public override void SetParams(Ship ship)
		{
			base.SetParams(ship);

			// ship must be a Support here, or the cast throws InvalidCastException.
			Support supportShip = (Support)ship;

			AddParam(UpgradeTypes.HealPower, supportShip.RestoreHPAmount.ToString(), 0);
		}
	}
}
