/*
 * ObjectInfo subclass that only holds references to a button and its label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace melritec.unity.pirates
{
    public class PlayerInfoButton : ObjectInfo
    {
        #region Public Properties
        public UIButtonClick Button;
        public UILabel ButtonLabel;
        #endregion
    }
}
