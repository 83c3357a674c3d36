/*
 * Extends the unit info screen with bonus buttons, bonus texts and the player's crystal balance.
 * Start and Localize run the base versions first and then fill the extra labels, and ShowInfo
 * fills the base rows before wiring the bonus buttons. UseBonusRecived applies a server response:
 * it stores the new crystal total, resolves the bonus type and target unit, and hands them to
 * BonusManager before hiding the window.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island.infoParams;

namespace melritec.unity.pirates.ui
{
    public class UnitsInfoScreenWithBonuses : UnitsInfoScreen
    {
        //bonus buttons
        public UICellBonus[] BonusButtons;
        public UILabel BonusTitle;
        public UILabel BonusDescription;
        public UILabel Crystals;

        protected override void Start()
        {
            base.Start();
            Crystals.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();
        }

        protected override void Localize()
        {
            base.Localize();
            BonusTitle.text = LocalizationManager.GetText("BonusInfoTitle");
            BonusDescription.text = LocalizationManager.GetText("BonusInfoDescription");
        }

        private void BuyButton_OnMouseUpClick(object sender)
        {
        }

        private void UseBonusRecived(SFSObject data)
        {
            // Computed before the balance is overwritten below. For example, 120 held and 100
            // returned gives 20.
            int liCrystal = GameSettings.Instance.Player.PlayerResources.CrystalMoney - data.GetInt("crystals");
            // Enum.Parse throws ArgumentException if the string is not a BonusInfoParam member
            // name.
            BonusInfoParam loBonusType = (BonusInfoParam)System.Enum.Parse(typeof(BonusInfoParam), data.GetUtfString("bonusType"));
            // The as cast yields null when the object is not a Unit.
            Unit loTargetUnit = SceneManager.Instance.GetObjectById(data.GetInt("targetID")) as Unit;
            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
            int liParam = 0;

            // Only DoubleDamage reads an extra value ("damage"); every other bonus passes 0.
            switch (loBonusType)
            {              
                case BonusInfoParam.DoubleDamage:
                    {
                        liParam = data.GetInt("damage");
                        break;
                    }
            }

            BonusManager.Instance.GetBonus(loBonusType, loTargetUnit, liParam);
            Hide();
        }

        private void SetupBonuses(Unit u)
        {
            PlayerData loPlayer = GameSettings.Instance.Player;

            for (int i = 0; i < BonusButtons.Length; i++)
            {
                // The handler is added again on every ShowInfo call, so after n calls one click
                // runs it n times.
                BonusButtons[i].BuyButton.OnMouseUpClick += BuyButton_OnMouseUpClick;
            }
        }

        public override BaseParamInfo ShowInfo(Unit u)
        {
            BaseParamInfo loReturn = base.ShowInfo(u);

            SetupBonuses(u);

            return loReturn;
        }
    }
}
