/*
 * A healer ship that applies and shows healing described by server data. Heals arrive in three
 * ways: "selfHeal" and "healedTargets" at round start, "healedTargets" at the end of a move, and a
 * "heal" event. Each "healedTargets" list goes through the private Heal, which restores HP from
 * each entry and then calls the public Heal for effects. The public Heal shows a popup, plays an
 * animation and a sound, and does not change HP itself.
 */
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using UnityEngine;
using melritec.unity.pirates.tools;
using melritec.unity.pirates.Bonuses;
using sfs = Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public class Support : Ship
    {
        public SupportAnimationManager AnimManager;

        protected int m_HealPowerLevel;

        protected int m_AddHP;
        /// <summary>
        /// Pool node of the heal sound currently being tracked, used to check whether that sound is
        /// still playing.
        /// </summary>
        private ObjectPool<AudioSource>.Node m_HealSoundNode;

        public int HealPowerLevel { get { return m_HealPowerLevel; } }
        public int RestoreHPAmount { get { return m_AddHP; } }

        public void Init(int id, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq,
            string shipName, ShipTypes shipType, int exp, int bodyLevel, int sailLevel, int moveRadius, int healPowerLevel, int addHp, int sailColor, int sailDecal, int sailDecalColor)
        {
            Init(id, ObjectTypes.Ship, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, exp, bodyLevel,
                sailLevel, moveRadius, sailColor, sailDecal, sailDecalColor);
            m_HealPowerLevel = healPowerLevel;
            m_AddHP = addHp;
            SetUpgrade(UpgradeTypes.HealPower, healPowerLevel);
        }

        /// <summary>
        /// For "selfHeal" only the public Heal is called, so the value is shown as a popup and
        /// sound without a RestoreHP call here.
        /// </summary>
        public override void StartNextRound(Sfs2X.Entities.Data.ISFSObject data)
        {
            base.StartNextRound(data);
            if (data.ContainsKey("selfHeal"))
            {
                Heal(this, data.GetInt("selfHeal"));
            }
            if (data.ContainsKey("healedTargets"))
            {
                Heal(data);
            }
        }

        /// <summary>
        /// Heals carried by the move result are applied before the base move handling finishes.
        /// </summary>
        protected override void EndMove(Sfs2X.Entities.Data.ISFSObject data)
        {
            if (data.ContainsKey("healedTargets"))
            {
                Heal(data);
            }
            base.EndMove(data);
        }

        /// <summary>
        /// The popup rises from 2.5 to 8 units above the target and grows from half size to full
        /// size. A heal sound plays in both branches; the tracked node is replaced only when none
        /// is tracked or the tracked one has finished.
        /// </summary>
        public void Heal(BattleObject target, int restoredHP)
        {
            AnimManager.GetHeal(target);
            PopUpTextManager.Instance.Show(target.transform.position + Vector3.up * 2.5f, target.transform.position + Vector3.up * 8.0f,
                Vector3.one * 0.5f, Vector3.one, "+" + restoredHP, Color.green);
            if (m_HealSoundNode == null || !m_HealSoundNode.isBusy)
            {
                m_HealSoundNode = AudioManager.Instance.Play(AudioManager.Instance.HealSound);
            }
            else if (m_HealSoundNode != null)
            {
                AudioManager.Instance.Play(AudioManager.Instance.HealSound);
            }
        }

        /// <summary>
        /// Each entry needs "targetID" and a "restoreData" object containing "restoredHP". The
        /// target is looked up through the player's battle, its HP is restored from that data, and
        /// the same amount is shown.
        /// </summary>
        private void Heal(Sfs2X.Entities.Data.ISFSObject data)
        {
            Sfs2X.Entities.Data.ISFSArray healedTargetsData = data.GetSFSArray("healedTargets");
            foreach (Sfs2X.Entities.Data.SFSObject targetData in healedTargetsData)
            {
                int targetID = targetData.GetInt("targetID");
                Sfs2X.Entities.Data.ISFSObject restoreData = targetData.GetSFSObject("restoreData");
                BattleObject healedTarget = GetPlayer().PlayerBattle.GetBattleObject(targetID);
                healedTarget.RestoreHP(restoreData);
                int restoredHP = restoreData.GetInt("restoredHP");
                Heal(healedTarget, restoredHP);
            }
        }

        /// <summary>
        /// Only the "heal" event is handled here; every other event type goes to the base ship.
        /// </summary>
        public override void DoEvent(string eventType, Sfs2X.Entities.Data.ISFSObject data)
        {
            if (eventType == "heal")
            {
                Heal(data);
            }
            else
            {
                base.DoEvent(eventType, data);
            }
        }

        public override ShipAnimationManager GetShipAnimManager()
        {
            return AnimManager;
        }
    }
}
