/*
 * Tutorial mission info panel that sets a localized title when shown and slides out when hidden.
 */
using UnityEngine;
using melritec.unity.animation;
using melritec.unity.iTweens;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public class UITutorialInfo : BaseUIInfo 
    {
        public Vector3 WindowSlideOffset;

        protected override void ShowInfo()
        {
            base.ShowInfo();
            TitleText.text = LocalizationManager.GetText("SinglePlayerTitle");
        }
       
        public override void HideUIInfo()
        {
            // A fresh controller is added on every hide, which animates by WindowSlideOffset.
            UIWindowController UIWindowAnim = gameObject.AddComponent<UIWindowController>();
            UIWindowAnim.HideWindow(WindowSlideOffset, iTween.EaseType.linear);  
        }
    }
}
