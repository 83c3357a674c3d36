/*
 * Models a destructible island structure: its health, its map placement and its death sequence.
 * Awake starts the building at full health, and Init centres it on its map cell and sets up the
 * health bar. TakeDamage either lowers health or, when the hit is at least the remaining health,
 * routes to DestroyTarget and OnDeath. OnDeath removes the building from the island map and its
 * faction, shows debris for some types, checks mission status and then destroys the object, after
 * the destroy animation when there is one. Static helpers test lists of buildings for survivors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using melritec.unity;
using melritec.unity.iTweens;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using UnityEngine;
using Random = UnityEngine.Random;

namespace melritec.unity.pirates
{
    public class Building : BaseObject
    {
        public StructureTypes BuildingType;
        public int BuildingLevel;
        public int ExperienceForDestruction; // used on building Post-Destroy event

        public List<Point> OccupiedTiles = new List<Point>();

        /// <summary>
        /// Cached in Start; it is null when the object has no IslandBuilding, and then no debris is
        /// shown.
        /// </summary>
        private IslandBuilding m_Building;

        protected override void Awake()
        {
            base.Awake();
            
            
            objType = ObjectType.Building;
            // Every building starts at its full health value.
            curHealth = health;
        }

        protected virtual void Start()
        {
            m_Building = GetComponent<IslandBuilding>();
        }

        public void Init()
        {
            InitHealthBarController();
            MapPosition = MapManager.Instance.GetCellIndexByPosition(transform.position);
            
            // Converting the position to a cell and back centres the building on that cell; the
            // height is then fixed at 0.02 whatever y the cell position had.
            transform.position = MapManager.Instance.GetPositionByCellIndex(MapPosition);
            transform.position = new Vector3(transform.position.x, 0.02f, transform.position.z);
        }

        public override void InitHealthBarController()
        {
            if (curHealth <= 0)
            {
                return;
            }

            GameObject hpBarPrefab = null;
            healthController = hpBarPrefab.GetComponent<HealthBarController>();
            healthController.InitHealthBar(this, string.Empty, hpBarPrefab);
            healthController.ShowHealthBar();
        }
        //Attacked
        public override void TakeDamage(int dmg)
        {
            // The clamp only matters in the else branch, where dmg is already below current
            // health. Example: at 30 health a hit of 50 destroys the building, while a hit of 10
            // leaves 20 and plays the hit sound. The health bar is updated in both cases.
            int dmgToPass = dmg > CurHealth ? CurHealth : dmg;

            if (dmg >= CurHealth)
            {
                DestroyTarget();
            }
            else
            {
                curHealth -= dmgToPass;
                AudioManager.Instance.Play(AudioManager.Instance.BuildingHitSound);
            }
            healthController.updateHealth();
        }
        public override void TakeDamage(int dmg, bool restore)
        {
            int dmgToPass = dmg > CurHealth ? CurHealth : dmg;

            // Same as the one-argument overload, except that the restore flag is handed on to
            // DestroyTarget.
            if (dmg >= CurHealth)
            {
                // DestroyTarget() logic
                DestroyTarget(restore);
            }
            else
            {
                curHealth -= dmgToPass;
                AudioManager.Instance.Play(AudioManager.Instance.BuildingHitSound);
            }
            healthController.updateHealth();
        }


        protected override void DestroyTarget()
        {
            AudioManager.Instance.Play(AudioManager.Instance.BuildingDestroySound);
            OnDeath();
        }
        //Destroy
        public override void OnDeath()
        {
            curHealth = 0;

            IslandMapManager.IslandInstance.RemoveObject(this);
            
            // The faction list is indexed by the building's factionId.
            SceneManager.Instance.factions[(int)factionId].Buildings.Remove(this);

            if (m_Building != null)
            {
                // Only bases, shipyards and docks leave debris.
                if (BuildingType == StructureTypes.Base || BuildingType == StructureTypes.Shipyard || BuildingType == StructureTypes.Dock)
                {
                    m_Building.ShowDebris();
                }
            }
            AudioManager.Instance.Play(AudioManager.Instance.BuildingDestroySound);
            ShowHitEffect(gameObject);

            healthController.DestroyHealthBar();
            RiseOnDeath();
            Mission.Instance.CheckMissionStatus(null);

            if (GetComponent<Animation>() != null)
            {
                // Disables the collider so the dying building can no longer be hit or picked while
                // the destroy clip plays; the object is destroyed once the clip's length has
                // passed.
                GetComponent<Collider>().enabled = false;
                GetComponent<Animation>().Play("Building destroy");
                StartCoroutine(WaitAnimation(GetComponent<Animation>()["Building destroy"].length));
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private IEnumerator WaitAnimation(float animationTime)
        {
            yield return new WaitForSeconds(animationTime);

            Destroy(gameObject);
        }

        protected override void ShowHitEffect(GameObject target)
        {
        }

        public static bool IsAnyBuildingsAlive(IList<Building> buildings)
        {
            // Null entries are skipped, and an empty list gives false.
            foreach (Building building in buildings)
            {
                if (building != null && !building.IsDead)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAllBuildingsAlive(IList<Building> buildings)
        {
            // Returns false on the first dead entry; null entries are ignored, so an empty list or
            // one holding only nulls gives true.
            foreach (Building building in buildings)
            {
                if (building != null && building.IsDead)
                {
                    return false;
                }
            }
            return true;
        }

        public void RestoreSavedState(int pHealth)
        {
            // A saved health of zero or less replays destruction with the restore flag, passing
            // the full health value as damage so that the destroy branch runs. A positive value is
            // written straight to curHealth without refreshing the health bar.
            if (pHealth <= 0)
            {
                TakeDamage(health, true);
            }
            else
            {
                curHealth = pHealth;
            }
        }

        public override float GetPopUpTextOffset()
        {
            return 4.0f;
        }

        private void MoveCamera(Vector3 pos)
        {
            // Blocks manual camera movement while panning. The camera keeps its height and stops
            // behind the target by height/1.7 on z, e.g. at height 17 it ends 10 units behind,
            // then tweens there linearly in one second.
            CameraManager.BlockMoving = true;
            pos.y = Camera.main.transform.position.y;
            pos.z -= Camera.main.transform.position.y/1.7f;
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", 1, "easetype", iTween.EaseType.linear));
        }

        private IEnumerator waitAnimationTime(float time)
        {
            yield return new WaitForSeconds(time);

            MoveCamera(transform.position);
            // Waits one second, matching the camera tween time, before unblocking the camera and
            // destroying the building.
            yield return new WaitForSeconds(1);
            CameraManager.BlockMoving = false;
            Destroy(gameObject);
        }

    }
}
