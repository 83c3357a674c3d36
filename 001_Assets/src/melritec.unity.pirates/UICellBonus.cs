using UnityEngine;
using melritec.unity.pirates;
using melritec.unity.localnotifications;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates
{
    /// <summary>
    /// The Script contains all data about a bonus cell
    /// </summary>
    public class UICellBonus : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Current type of bonus
        /// </summary>
        public BonusInfoParam Type;

        /// <summary>
        /// Buy bonus button
        /// </summary>
        public UIButtonClick BuyButton;

        /// <summary>
        /// Sprite with bonus icon
        /// </summary>
        public UISprite BonusIcon;

        /// <summary>
        /// Label with bonus price
        /// </summary>
        public UILabel CostText;

        #endregion

    }
}
