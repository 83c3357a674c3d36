/*
 * Single-player info panel that also fills the item label after the base labels.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public class UIBonusInfo : UISinglePlayerInfo
    {
        public UILabel ItemText;

        protected override void ShowInfo()
        {
            base.ShowInfo();
            this.ItemText.text = LocalizationManager.GetText("ItemText");
        }
    }
}
