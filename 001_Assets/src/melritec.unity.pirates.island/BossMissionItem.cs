/*
 * Boss mission marker that shows exactly one of three child icons (closed, selected or finished)
 * to reflect its state. A click selects it and asks SelectMission to show boss mission info for
 * its index.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class BossMissionItem : BaseMissionItem
    {

        public GameObject ClosedIcon;
        public GameObject SelectedIcon;
        public GameObject FinishIcon;

        protected override void Awake()
        {
            base.Awake();

            this.m_SpriteBaseName = "mission_boss_";
            this.m_SelectionPosition = new Vector3(-0.9f, -70, 0);
        }

        public override void Select()
        {
            base.Select();

            this.SelectedIcon.SetActive(true);
            this.FinishIcon.SetActive(false);
            this.ClosedIcon.SetActive(false);
        }

        /// <summary>
        /// The base SetFinish is not called, since it is empty, so finishing changes only the icons
        /// and leaves the selected flag and collider as they were.
        /// </summary>
        public override void SetFinish()
        {
            this.SelectedIcon.SetActive(false);
            this.FinishIcon.SetActive(true);
            this.ClosedIcon.SetActive(false);
        }

        public override void SetClose()
        {
            base.SetClose();

            this.SelectedIcon.SetActive(false);
            this.FinishIcon.SetActive(false);
            this.ClosedIcon.SetActive(true);
        }

        public override void ShowInfo()
        {
            SelectMission.Instance.SelectBossMission(this.MissionIndex);
        }

        protected override void ClickHanldler(object sender)
        {
            this.Select();

            this.ShowInfo();
        }
    }
}
