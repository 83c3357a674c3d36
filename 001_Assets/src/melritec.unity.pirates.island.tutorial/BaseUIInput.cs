/*
 * Base input dialog on a drop-down window. Init wires the OK and Close buttons before the base
 * window initializes, and Close just hides the window. Subclasses override OkHandler and
 * OnTextChange, which do nothing here.
 */
using UnityEngine;
using TMPro;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island.tutorial
{
    public class BaseUIInput : DropDownWindow
    {
        public TextMeshPro Title;
        public UILabel OKText;
        public UILabel InputLabel;

        public UIButtonClick OK;
        public UIButtonClick Close;

        public override void Init()
        {
            // Handlers are added with +=, so each Init call adds another subscription.
            OK.OnMouseUpClick += OkHandler;
            Close.OnMouseUpClick += CloseHandler;

            base.Init();
        }

        protected virtual void Start()
        {
        }

        public virtual void OnTextChange()
        {
        }

        protected virtual void OkHandler(object sender)
        {
        }

        protected virtual void CloseHandler(object sender)
        {
            Hide();
        }
    }
}
