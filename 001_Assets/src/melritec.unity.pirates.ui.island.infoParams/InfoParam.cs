/*
 * Holds the inspector-assigned icon, name, value and upgrade-value widgets of one info row.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island.infoParams {

    public class InfoParam : MonoBehaviour {
        public UISprite Icon;
        public UILabel Name;
        public UILabel Value;
        public UILabel UpgradeValue;
    }
}
