/*
 * Fills a confirmation drop-down with the caller's title, text, OK and close handlers, and an
 * optional resource icon.
 */
using Sfs2X.Entities.Data;

using TMPro;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.scenes;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui
{
    public class ConfirmScreen : DropDownWindow
    {
        public TextMeshPro Title;
        public UILabel Text;
        public UILabel ButtonOkText;

        public UIButtonClick ButtonOk;
        public UIButtonClick ButtonClose;
        public UISprite Icon;
        //SET Confirm SCREEN WITH CUSTOM TEXT AND HANDLE
        public void Set(string title, string text, string okButtonText, ResourceTypes icon, UIButtonClick.MouseUpClickHeadler okHandler, UIButtonClick.MouseUpClickHeadler closeHandler)
        {
            Title.text = title;
            Text.text = text;
            ButtonOkText.text = okButtonText;

            // Handlers are added with +=, so a second Set on the same screen leaves the earlier
            // handlers subscribed as well.
            ButtonOk.OnMouseUpClick += okHandler;
            ButtonClose.OnMouseUpClick += closeHandler;
            if (Icon != null)
            {
                // Crystals get a fixed 74x93 size after pixel-perfect sizing, gold keeps its
                // native size, and any other type clears the sprite name.
                switch (icon)
                {
                    case ResourceTypes.Crystals:
                        Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                        Icon.MakePixelPerfect();
                        Icon.SetDimensions(74, 93);
                        break;
                    case ResourceTypes.Gold:
                        Icon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Gold);
                        Icon.MakePixelPerfect();
                        break;
                    default:
                        Icon.spriteName = string.Empty;
                        break;
                }

                // The icon object is activated whenever the field is set, even when its sprite
                // name was cleared.
                if (!Icon.gameObject.activeSelf)
                {
                    Icon.gameObject.SetActive(true);
                }
            }
        }
    }
}
