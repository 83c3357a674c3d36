/*
 * Bonus mission marker that swaps its sprite between the "open" and "closed" variants of its base
 * name. A click selects it and asks SelectMission to show bonus mission info for its index.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class BonusMissionItem : BaseMissionItem
    {

        public BaseMissionItem MissionOpens;

        private bool m_IsOpen;

        public bool IsOpen { get { return this.m_IsOpen; } }

        protected override void Awake()
        {
            base.Awake();

            this.m_SpriteBaseName = "mission_bonus_";
            this.m_SelectionPosition = new Vector3(0, -12.5f, 0);
        }

        public override void SetOpen()
        {
            base.SetOpen();

            this.m_Sprite.spriteName = this.m_SpriteBaseName + "open";

            // IsOpen is only ever set to true in this class; SetClose changes the sprite but
            // leaves the flag as it was.
            this.m_IsOpen = true;
        }

        public override void SetClose()
        {
            base.SetClose();

            this.m_Sprite.spriteName = this.m_SpriteBaseName + "closed";
        }

        public override void ShowInfo()
        {
            SelectMission.Instance.SelectBonusMission(this.MissionIndex);
        }

        protected override void ClickHanldler(object sender)
        {
            this.Select();

            this.ShowInfo();
        }
    }
}
