/*
 * Concealed bomb on the island map that blows up when an enemy object stands on one of its tiles.
 * Awake registers it in the scene's bomb list and Init records its tiles. A bomb of faction 0 is
 * placed on the map; any other faction starts hidden and off the map. DetectedUnitsCount shows or
 * hides it as that count leaves or returns to zero. DestroyBomb either destroys it at once or
 * stores the caller's state and sets the pending flag. BlowBombReciveHandler later uses that
 * stored state to apply damage, report back to the unit and destroy the bomb.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates
{
    public class Bomb : BaseObject
    {
        /// <summary>
        /// True from a deferred DestroyBomb until BlowBombReciveHandler has finished.
        /// </summary>
        public bool RequestSended
        {
            get
            {
                return m_ReuestSended;
            }
        }

        public List<Point> OccupiedTiles
        {
            get
            {
                return m_OccupiedTiles;
            }
        }

        public int DetectedUnitsCount
        {
            get
            {
                return m_DetectedUnitsCount;
            }
            // Only the edges act: 0→1 shows the bomb and 1→0 hides it. Moves such as 1→2 or 2→1
            // only store the new count.
            set
            {
                if (m_DetectedUnitsCount == 0 && value > 0)
                {
                    ShowBomb();
                }
                else if (m_DetectedUnitsCount > 0 && value == 0)
                {
                    HideBomb();
                }
                m_DetectedUnitsCount = value;
            }
        }

        protected override void Awake()
        {
            // Registered before base.Awake; DestroyTarget takes it out of the list again.
            SceneManager.Instance.BombsOnScene.Add(this);
            objType = ObjectType.Bomb;
            base.Awake();
        }

        public static Bomb Instantiate(Vector3 pos, Quaternion rotation)
        {
            GameObject bombObject = new GameObject();
            bombObject.transform.position = pos;
            bombObject.transform.rotation = rotation;
            // Unity runs Awake as soon as the component is added, so the new bomb is registered
            // immediately.
            return bombObject.AddComponent<Bomb>();
        }

        /// <summary>
        /// Tiles are appended, not replaced. Hidden bombs are not added to the map; ShowBomb adds
        /// them later.
        /// </summary>
        public void Init(List<Point> pts)
        {
            curHealth = health;
            foreach (Point pt in pts)
            {
                m_OccupiedTiles.Add(pt);
            }
            if (factionId != 0)
            {
                HideBombObj();
            }
            else
            {
                foreach (Point pt in pts)
                {
                    IslandMapManager.IslandInstance.AddObject(this, pt);
                }
            }
        }

        public void Init(Point mapPt)
        {
            curHealth = health;
            m_OccupiedTiles.Add(mapPt);
            if (factionId != 0)
            {
                HideBombObj();
            }
            else
            {
                IslandMapManager.IslandInstance.AddObject(this, mapPt);
            }
        }

        public override void TakeDamage(int dmg)
        {
            // The damage is capped at current health. With health 5, a hit of 8 becomes 5 and
            // destroys the bomb. A hit of 3 leaves 2.
            int _dmg = dmg > CurHealth ? CurHealth : dmg;
            if (IsDead)
                return;
            if (_dmg >= CurHealth)
            {
                DestroyTarget();
            }
            else
            {
                curHealth -= _dmg;
                AudioManager.Instance.Play(AudioManager.Instance.BuildingHitSound);
            }
        }

        public override float GetPopUpTextOffset()
        {
            return 2.5f;
        }

        public override void ShowPossibleDmg(List<BaseObject> attackers)
        {
        }

        public override void ClearPossibleDmg()
        {
        }

        public void ShowBomb()
        {
            // A renderer on the root means the whole object toggles; otherwise only the first
            // child is turned on.
            if (gameObject.GetComponent<Renderer>() != null)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.transform.GetChild(0).gameObject.SetActive(true);
            }

            gameObject.GetComponent<Collider>().enabled = true;
            foreach (Point occ in OccupiedTiles)
            {
                // Visible bombs occupy their map cells, so GetTargetInRadius and splash queries
                // can find them.
                IslandMapManager.IslandInstance.AddObject(this, occ);
            }
        }

        public void HideBomb()
        {
            HideBombObj();
            foreach (Point occ in OccupiedTiles)
            {
                IslandMapManager.IslandInstance.RemoveObject(this, occ);
            }
        }

        /// <summary>
        /// State is stored first so a later BlowBombReciveHandler can call endDestroyHandler. On
        /// the immediate path this handler is not called.
        /// </summary>
        public virtual void DestroyBomb(Unit.EndOfTaskDelegate endDestroyHandler, Unit unit, TaskType tt)
        {
            m_EndDestroyHandler = endDestroyHandler;
            m_TaskType = tt;
            m_Unit = unit;
            BaseObject unitInRadius = GetTargetInRadius();
            if (unitInRadius != null)
            {
                m_ReuestSended = true;
            }
            else
            {
                DestroyTarget();
            }
        }

        protected override void DestroyTarget()
        {
            ShowHitEffect(gameObject);
            curHealth = 0;
            AudioManager.Instance.Play(AudioManager.Instance.BuildingDestroySound);
            SceneManager.Instance.BombsOnScene.Remove(this);

            ShowPopUpText("Boooooom!", Color.red, 4f);

            // Освободим тайлы, которые были под бомбой
            foreach (Point index in OccupiedTiles)
            {
                BaseObject bscObject = IslandMapManager.IslandInstance.GetObjectByCellIndex(index);
                if (bscObject == null || bscObject.objType == ObjectType.Bomb)
                {
                    MapManager.Instance.SetCellObstacleType(index, ObstacleType.None);
                }
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Mirrors ShowBomb: the root is turned off if it has a renderer, otherwise the first child
        /// renderer found. The collider is disabled in both cases.
        /// </summary>
        private void HideBombObj()
        {
            if (gameObject.GetComponent<Renderer>() != null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                GetComponentInChildren<Renderer>().gameObject.SetActive(false);
            }

            gameObject.GetComponent<Collider>().enabled = false;
        }

        protected override void ShowHitEffect(GameObject target)
        {
        }

        protected virtual void TakeBombDamage(BaseObject target, int damage)
        {
            target.ShowPopUpText(string.Format("-{0}", damage), Color.red);
            target.TakeDamage(damage);
        }

        /// <summary>
        /// Scans only the bomb's own tiles and returns the first object that is neither a bomb nor
        /// of this faction. Any other find resets target to null, so a non-matching last tile
        /// cannot leak through.
        /// </summary>
        protected BaseObject GetTargetInRadius()
        {
            BaseObject target = null;
            foreach (Point index in OccupiedTiles)
            {
                target = IslandMapManager.IslandInstance.GetObjectByCellIndex(index);
                if (target != null)
                {
                    if (target.objType != ObjectType.Bomb && target.factionId != factionId)
                        break;
                    target = null;
                }
                else
                    target = null;
            }
            return target;
        }

        /// <summary>
        /// The targetID/damage pair is optional. The order matters: damage lands first, then the
        /// unit's end-of-task callback runs, then the task type resets and the bomb is destroyed.
        /// The pending flag is cleared last.
        /// </summary>
        protected virtual void BlowBombReciveHandler(SFSObject data)
        {

            if (data.ContainsKey("targetID"))
            {
                int target = data.GetInt("targetID");
                int damage = data.GetInt("damage");
                BaseObject battleObject = SceneManager.Instance.GetObjectById(target);
                TakeBombDamage(battleObject, damage);
            }

            if (m_EndDestroyHandler != null)
            {
                m_EndDestroyHandler(m_Unit, m_TaskType);
            }
            m_TaskType = TaskType.None;
            DestroyTarget();
            m_ReuestSended = false;
        }

        /// <summary>
        /// Handler, task type and unit saved by DestroyBomb and consumed in BlowBombReciveHandler.
        /// </summary>
        protected Unit.EndOfTaskDelegate m_EndDestroyHandler;
        protected TaskType m_TaskType;
        protected Unit m_Unit;
        protected bool m_ReuestSended = false;

        private List<Point> m_OccupiedTiles = new List<Point>();
        private int m_DetectedUnitsCount;
    }
}
