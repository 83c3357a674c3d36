/*
 * Abstract inbox item with an OK title, a confirm icon and an OK button. ConfirmMessage shows or
 * hides the icon, and ButtonOKHandler is an empty hook that subclasses may override.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    public abstract class IslandInboxAprovedItem : IslandInboxItem
    {
        #region Public Properties

        public UILabel OKTitle;
        public UISprite ConfirmIcon;
        public UIButtonClick ButtokOK;

        #endregion

        #region Public methods

        public virtual void ConfirmMessage(bool state)
        { 
            // A null icon is skipped.
            if(ConfirmIcon != null)
                ConfirmIcon.gameObject.SetActive(state);
        }

        public virtual void ButtonOKHandler(object sender)
        {
        }
        #endregion
    }
}
