/*
 * Rune info popup. On Start it resets its scale, places itself far above view, and slides to the
 * centre with an ease-out-back tween. Closing slides it far to the right with an ease-in-back
 * tween and, after the same move time, destroys the object. Both moves play the open-window sound.
 */
using UnityEngine;
using System.Collections;
using melritec.unity.iTweens;

namespace melritec.unity.pirates
{
    /// <summary>
    /// Script contains all data about  rune info
    /// </summary>
    public class RuneInfo : MonoBehaviour
    {
        public UIButtonClick Close;
        public UISprite RuneIcon;
        public UILabel Title;
        public UILabel Info;
        bool m_click = false;

        float m_moveTime = 0.5f;

        void Start()
        {
            this.transform.localScale = new Vector3(1f, 1f, 1f);
            // The y of 110000 puts the popup far off-screen, and the entry tween keeps this z.
            this.transform.localPosition = new Vector3(0f, 110000f, 4360f);

            this.Close.AddCallback(this.OnClose);
            this.Title.text = LocalizationManager.GetText("RuneInfoTitle");

            this.MoveTo(new Vector3(0f, 0f, this.transform.localPosition.z), iTween.EaseType.easeOutBack);
        }

        void MoveTo(Vector3 pos, iTween.EaseType easeType)
        {
            AudioManager.Instance.Play(AudioManager.Instance.OpenWindowSound);
            iTween.MoveTo(this.gameObject, iTween.Hash("position", pos, "time", m_moveTime, "islocal", true, "easetype", easeType));
        }

        /// <summary>
        /// Waits the move time so the object is destroyed once the exit tween ends.
        /// </summary>
        IEnumerator waitMove()
        {
            yield return new WaitForSeconds(m_moveTime);
            this.OnCloseClick();
        }

        void OnClose(object sender)
        {
            if (!m_click)
            {
                m_click = true;
            }

            this.MoveTo(new Vector3(200000f, 0f, this.transform.localPosition.z), iTween.EaseType.easeInBack);
            StartCoroutine(this.waitMove());
        }

        void OnCloseClick()
        {
            Destroy(this.gameObject);
        }
    }
}
