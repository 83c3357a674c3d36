/*
 * Keeps a player-owned bomb on the battle map that is hidden by default. The bomb is shown to its
 * owner, or to other players while at least one observer watches it. Showing or hiding it switches
 * its root object, its collider and its map registration together. A "bomb" event from the server
 * makes it damage a target by ID and then destroy itself with a popup, a sound and a move off
 * screen.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public abstract class Bomb : BattleObject
    {
        public GameObject RootObj;

        /// <summary>
        /// Extra cells, besides MapPosition, that the map registers for this bomb each time it
        /// becomes visible.
        /// </summary>
        private List<Point> m_DeltaPoints = new List<Point>();

        private StructureTypes m_BombType;

        /// <summary>
        /// Number of observers. The bomb is shown when the count steps from 0 to 1 and hidden
        /// whenever it falls to 0 or below.
        /// </summary>
        private int m_ObserversCount;
        private bool m_IsVisible;

        public bool IsVisible
        {
            get { return m_IsVisible; }
        }

        public void Init(int id, StructureTypes structureType, Point mapPt, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq)
        {
            base.Init(id, ObjectTypes.Bomb, mapPt, level, health, currentHealth, expForDestroy, false);
            m_BombType = structureType;
        }

        public void AddDeltaPoint(Point pt)
        {
            m_DeltaPoints.Add(pt);
        }

        public Point[] GetDeltaPoints()
        {
            return m_DeltaPoints.ToArray();
        }

        public override void SetPlayer(BattlePlayer player)
        {
            base.SetPlayer(player);
            // Skipped for destroyed bombs and for a null owner. The owner's own bombs become
            // visible and anyone else's are hidden.
            if ((!IsDestroyed()) && (player != null))
                SetVisible(player.ItsMe());
        }

        public void AddObserver()
        {
            ++m_ObserversCount;
            if (m_ObserversCount == 1)
                SetVisible(true);
        }

        public void RemoveObserver()
        {
            --m_ObserversCount;
            if (m_ObserversCount <= 0)
                SetVisible(false);
        }

        public virtual void SetVisible(bool state)
        {
            m_IsVisible = state;
            RootObj.SetActive(state);
            this.GetComponent<Collider>().enabled = state;
            if (state)
                BattleMapManager.BattleInstance.AddObject(this, MapPosition, GetDeltaPoints());
            else
            {
                // Removal only runs when the map reports some object in that cell.
                if (BattleMapManager.BattleInstance.GetObjectByCellIndex(MapPosition) != null)
                    BattleMapManager.BattleInstance.RemoveObject(this, MapPosition);
            }
        }

        public virtual void Blow(ISFSObject data)
        {
            int targetID = data.GetInt("enemyID");

            ISFSObject objData = data.GetSFSObject("damageData");

            BattleObject target = GetPlayer().PlayerBattle.GetBattleObject(targetID);

            target.TakeDamage(objData);

            // Re-initialises the bomb with current health 0 and no experience reward before
            // DestroyTarget runs.
            base.Init(ID, ObjectTypes.Bomb, MapPosition, Level, Health, 0, 0, false);

            DestroyTarget();
        }

        public override void DoEvent(string eventType, ISFSObject data)
        {
            switch (eventType)
            {
                case "bomb":
                    Blow(data);
                    break;
                default:
                    base.DoEvent(eventType, data);
                    break;
            }
        }

        public override bool CanAttack()
        {
            // A hidden bomb can never be attacked, whatever the base rule allows.
            return base.CanAttack() && IsVisible;
        }

        protected override void DestroyTarget()
        {
            PopUpTextManager.Instance.Show(transform.position + Vector3.up * 2.5f, transform.position + Vector3.up * 8f, Vector3.one * 0.5f, Vector3.one, "Boooom!", Color.red);
            base.DestroyTarget();
            // Hidden bombs were already taken off the map by SetVisible(false), so only a visible
            // one is removed here.
            if (IsVisible)
                BattleMapManager.BattleInstance.RemoveObject(this, MapPosition);
            transform.position = Constants.sOutOfScreen;
            AudioManager.Instance.Play(AudioManager.Instance.BuildingDestroySound);
        }
    }
}
