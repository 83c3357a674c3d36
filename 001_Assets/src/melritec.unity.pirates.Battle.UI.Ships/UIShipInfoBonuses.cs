/*
 * Extends the ship info panel with bonus buy buttons. SetShip records the ship ID and refreshes
 * each button's state from the owner's crystals. A click opens a confirm window and blocks
 * movement input, and confirming sends a use request for the stored bonus and ship. Input is
 * released again on cancel, or once the bonus reports its use, which also refreshes the panel.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.UI;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects.Bonuses;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.Ships
{
	public class UIShipInfoBonuses : UIShipInfo
	{
		public UIBattleBonus[]	BonusButtons;
		public UIAnchor 		BonusButtonsAnchor;

		private BaseWindow		m_ShowedConfirmWnd;

		/// <summary>
		/// Max and -1 mean that no bonus has been chosen and no ship has been set yet.
		/// </summary>
		private BonusTypes		m_SelectedBonus = BonusTypes.Max;
		private int				m_SelectedShipID = -1;


		private void Awake()
		{
			for(int i = 0; i < BonusButtons.Length; ++i)
			{
				BonusButtons[i].CostText.text = BonusManager.GetBonusCost(BonusButtons[i].BonusType).ToString();
				BonusButtons[i].BuyButton.OnMouseUpClick += BuyButton_OnMouseUpClick;
			}

		}
			
		public override void SetShip( Ship ship )
		{
			base.SetShip( ship );

			m_SelectedShipID = ship.ID;

			UpdateBonusesStatus(ship);
		}

		public void UpdateBonusesStatus( Ship ship )
		{
			BattlePlayer player = ship.GetPlayer();

			for(int i = 0; i < BonusButtons.Length; ++i)
			{
				UIBattleBonus	UIbonus = BonusButtons[i];
				BattleBonus		bonus = BonusManager.Instance.GetBonus(UIbonus.BonusType);

				if(bonus.CanUse(player, ship))
				{
					int cost = BonusManager.GetBonusCost(UIbonus.BonusType);

					// For example, a cost of 5 with 3 crystals leaves the button disabled and the
					// cost shown in red.
					UIbonus.BuyButton.enabled	= player.Crystals >= cost;
					UIbonus.CostText.color		= player.Crystals >= cost ? Color.black : Color.red;
					UIbonus.BonusIcon.spriteName = UIbonus.BonusType.ToString();
				}
				else
				{
					UIbonus.BonusIcon.spriteName	= string.Format("{0}_inactive", UIbonus.BonusType.ToString());
					UIbonus.BuyButton.enabled		= false;
				}
			}

			BonusButtonsAnchor.enabled = true;
		}
			
		void BuyButton_OnMouseUpClick (object sender)
		{
			// Moving input doubles as a busy flag, so a second click while a dialog or request is
			// pending does nothing.
			if(InputManager.Instance.EnableMovingInput)
			{
				InputManager.Instance.EnableMovingInput = false;

				UIButtonClick UIButton = (UIButtonClick)sender;
				UIBattleBonus UIBonus = UIButton.GetComponent<UIBattleBonus>();

				m_SelectedBonus = UIBonus.BonusType;

				m_ShowedConfirmWnd = BattleWindowsManager.Instance.ShowWindowCurrencyButton( LocalizationManager.GetText("CrystalTitle"),
																				  string.Format( "{0}\n{1}", string.Format( LocalizationManager.GetText("ConfirmBuyBonus"), LocalizationManager.GetText(UIBonus.BonusType + "Bonus") ), LocalizationManager.GetText(UIBonus.BonusType + "Desc") ),
																				  BonusManager.GetBonusCost(UIBonus.BonusType).ToString(),
																				  ConfirmBuyClick,
																				  CencelBuyClick,
																				  ResourceTypes.Crystals);
			}
		}

		private void ConfirmBuyClick(object sender)
		{
			if( m_ShowedConfirmWnd != null )
			{
				m_ShowedConfirmWnd.Hide();
			}

			BattleBonus bonus = BonusManager.Instance.GetBonus(m_SelectedBonus);
			// The handler is subscribed for each confirmation and removed in bonus_OnBonusUse, so
			// each request gets one callback. Input stays blocked until that callback runs.
			bonus.OnBonusUse += bonus_OnBonusUse;

			GameSettings.Instance.Player.RequestUseBonus(m_SelectedBonus.ToString(), m_SelectedShipID);
		}

		private void CencelBuyClick(object sender)
		{
			if( m_ShowedConfirmWnd != null )
			{
				m_ShowedConfirmWnd.Hide();
			}

			InputManager.Instance.EnableMovingInput = true;
		}


		private void bonus_OnBonusUse(BattleBonus sender, Ship target)
		{
			// Unsubscribing first means later uses of the same bonus do not run this handler
			// again.
			sender.OnBonusUse -= bonus_OnBonusUse;

			SetShip(target);

			InputManager.Instance.EnableMovingInput = true;
		}
	}
}
