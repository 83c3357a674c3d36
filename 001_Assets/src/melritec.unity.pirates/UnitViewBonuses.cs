/*
 * Unit info panel with crystal-bought bonus buttons. Awake fills in the cost labels, hooks each
 * buy button and marks every bonus type as enabled. A buy click disables all the buttons and opens
 * a crystal confirmation window. Confirm only hides the window and raises a pending-request flag,
 * Cancel hides it and restores the buttons, and UseBonusRecived applies the server's reply.
 * Buttons stay disabled until UpdateBonusesStatus runs again.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.ui.inGame;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates {
    public class UnitViewBonuses : UnitView {
        public UICellBonus[] BonusButtons;
        public UIAnchor BonusButtonsAnchor;

        private bool                        m_RequestSended;
        private bool[]                      m_BonusEnableState;

        private BaseWindow                  m_ShowedConfirmWnd;

        private void Awake() {
            m_BonusEnableState = new bool[BonusButtons.Length];    //Для отключения бонусов в некоторых случаях

            for ( int i = 0; i < BonusButtons.Length; i++ ) {
                BonusButtons[i].CostText.text = BonusManager.GetBonusCost(BonusButtons[i].Type).ToString();
                BonusButtons[i].BuyButton.OnMouseUpClick += BuyButton_OnMouseUpClick;
                // Indexing by the enum value requires each button's Type cast to int to be below
                // BonusButtons.Length, otherwise Awake throws IndexOutOfRangeException.
                m_BonusEnableState[(int)BonusButtons[i].Type] = true;
            }
        }

        public override void SetUnit(Ship unit) {
            base.SetUnit(unit);

            UpdateBonusesStatus(unit);
            BonusButtonsAnchor.enabled = true;
        }

        private void BuyButton_OnMouseUpClick(object sender) {
            // All buy buttons are turned off first so no second dialog can open; CancelBuyClick or
            // UseBonusRecived turn them back on through UpdateBonusesStatus.
            DisableBonusesClick();
            var uibuttonclick = (UIButtonClick)sender;
            var cellbonus = uibuttonclick.GetComponent<UICellBonus>();

            // The message is the localized confirm text with the bonus name from key Type+"Bonus"
            // filled in, then a newline and the description from key Type+"Desc".
            m_ShowedConfirmWnd = InGameWindowsManager.Instance.ShowWindowCurrencyButton(
                LocalizationManager.GetText("CrystalTitle"),
                string.Format("{0}\n{1}", string.Format(LocalizationManager.GetText("ConfirmBuyBonus"), LocalizationManager.GetText(cellbonus.Type + "Bonus")), LocalizationManager.GetText(cellbonus.Type + "Desc")),
                BonusManager.GetBonusCost(cellbonus.Type).ToString(), ConfirmBuyClick, CancelBuyClick, ResourceTypes.Crystals);
        }

        private void ConfirmBuyClick(object sender) {
            // A second confirm while a request is pending is ignored; UseBonusRecived clears the
            // flag.
            if(m_RequestSended) {
                return;
            }
            if(m_ShowedConfirmWnd != null) {
                m_ShowedConfirmWnd.Hide();
            }
            m_RequestSended = true;
        }

        private void CancelBuyClick(object sender) {
            if(m_ShowedConfirmWnd != null) {
                m_ShowedConfirmWnd.Hide();
            }
            // Re-enables the buttons that DisableBonusesClick turned off, checked against the
            // current crystal balance.
            UpdateBonusesStatus(CurUnit);
        }
        
        /// <summary>
        /// Server reply: "crystals" is the new balance, "bonusType" a BonusInfoParam name,
        /// "targetID" the object the bonus applies to.
        /// </summary>
        private void UseBonusRecived(SFSObject data) {
            m_RequestSended = false;
            var oldCrystalVal = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
            var boughtCrystal = oldCrystalVal - data.GetInt("crystals");
            // Enum.Parse throws ArgumentException if the name matches no BonusInfoParam member.
            var bonusType = (BonusInfoParam) System.Enum.Parse(typeof(BonusInfoParam), data.GetUtfString("bonusType"));
            var objectID = data.GetInt("targetID");
            // The as-cast leaves target null when the object is not a Unit.
            var target = SceneManager.Instance.GetObjectById(objectID) as Unit;
            // The balance is stored before the UpdateBonusesStatus call below, so affordability is
            // judged on the new amount.
            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
            var value = 0;

            // DoubleDamage passes the server's damage value, Nitro passes 1, and shield and repair
            // keep 0.
            switch(bonusType) {
            case BonusInfoParam.DoubleDamage:
                value = data.GetInt("damage");
                break;
            case BonusInfoParam.Nitro:
                value = 1;
                break;
            case BonusInfoParam.MakeShield:
            case BonusInfoParam.UnitRepair:
                break;
            }
            BonusManager.Instance.GetBonus(bonusType, target, value);
            UpdateBonusesStatus(CurUnit);
            UIInfoBar.Instance.UpdateResources();
        }

        private void DisableBonusesClick() {
            for(int i = 0; i < BonusButtons.Length; i++) {
                BonusButtons[i].BuyButton.enabled = false;
            }
        }
    
        public void SetBonusEnableState(BonusInfoParam bonusType, bool state) {
            // Only records the flag; the button changes on the next UpdateBonusesStatus call.
            if ( m_BonusEnableState[(int)bonusType] != state ) {
                m_BonusEnableState[(int)bonusType] = state;
            }
        }
    
        /// <summary>
        /// Checked in order for each button: unavailable or switched off gives the "_inactive"
        /// sprite; too few crystals (for example cost 50 with balance 30) disables it and paints
        /// the cost red without touching the icon; otherwise it is enabled with the normal sprite
        /// and black cost.
        /// </summary>
        public void UpdateBonusesStatus(Ship u) {
            var player = GameSettings.Instance.Player;
            for(int i = 0; i < BonusButtons.Length; i++) {
                var bonusCost = BonusManager.GetBonusCost(BonusButtons[i].Type);
                BonusButtons[i].CostText.text = bonusCost.ToString();
                if(!BonusManager.isAvailable(BonusButtons[i].Type, u) || !m_BonusEnableState[(int)BonusButtons[i].Type]) {
                    BonusButtons[i].BuyButton.enabled = false;
                    BonusButtons[i].BonusIcon.spriteName = string.Format("{0}_inactive", BonusButtons[i].Type);
                } else if(player.PlayerResources.CrystalMoney < bonusCost) {
                    BonusButtons[i].BuyButton.enabled = false;
                    BonusButtons[i].CostText.color = Color.red;
                } else {
                    BonusButtons[i].BuyButton.enabled = true;
                    BonusButtons[i].BonusIcon.spriteName = BonusButtons[i].Type.ToString();
                    BonusButtons[i].CostText.color = Color.black;
                }
            }
        }
        public override void DisableInput ( bool state )
        {
            base.DisableInput ( state );
            foreach ( UICellBonus bonus in BonusButtons )
            {
                // Colliders are toggled opposite to state, so the cells ignore clicks while input
                // is disabled.
                bonus.GetComponent<Collider>().enabled = !state;
            }
        }
    }
}
