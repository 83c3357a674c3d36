/*
 * Bundles one upgrade button's background sprite, click handler and the upgrade type it stands
 * for.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.ui.island
{
    public class UIUpgradeButton : MonoBehaviour
    {
        public UISprite BGIcon;
        public UIButtonClick ClickHandler;

        public UpgradeTypes TypeOfUpgrade;
    }
}
