/*
 * Holds references to an info window's title, description and close button.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui
{
    public class InfoWindow : MonoBehaviour
    {
        #region Fields
        public UILabel TitleText;
        public UILabel DescriptionText;
        public UIButtonClick CloseButton;
        #endregion
    }
}
