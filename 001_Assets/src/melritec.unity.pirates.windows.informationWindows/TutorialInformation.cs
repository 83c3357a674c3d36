/*
 * Shows a full-screen tutorial hint with a banner image and text, and it closes on the next left
 * mouse press. Show detaches the window, resets its transform, stores the close callback and loads
 * the banner from Resources. Update invokes that callback once on a click. Hide releases the
 * loaded texture before running the base hide.
 */
using melritec.unity.pirates.windows;
using UnityEngine;
using UnityEngine.UI;

namespace melritec.unity.pirates.windows.informationWindows
{
    //##############################################################################################################################################################
    //##############################################################################################################################################################
    public class TutorialInformation : BaseWindow
    {
        public RawImage Image;
        public Text Text;

        private UIButtonClick.MouseDownClickHeadler m_CloseHandler;

        private const string m_TEXTURE_TEXTURE_RPATH = "Textures/Island/UI/Tutorial_title";

        //==========================================================================================================================================================
        private void Update()
        {
            // The handler is cleared after it is called, so later clicks do nothing until Show
            // supplies a new one. It receives null as its sender.
            if (Input.GetMouseButtonDown(0) && m_CloseHandler != null)
            {
                m_CloseHandler(null);
                m_CloseHandler = null;
            }
        }

        //==========================================================================================================================================================
        public void Show(string text, UIButtonClick.MouseDownClickHeadler closeHandler)
        {
            // After detaching, the position, rotation and scale set below are world values: the
            // origin, no rotation and unit scale.
            transform.parent = null;
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            m_CloseHandler = closeHandler;
            Image.texture = Resources.Load(m_TEXTURE_TEXTURE_RPATH) as Texture;
            Text.text = text;
        }

        //==========================================================================================================================================================
        public override void Hide()
        {
            Resources.UnloadAsset(this.Image.texture);
            base.Hide();
        }
    }
}
