/*
 * Map marker that decides each round whether its unit should spawn. Start registers the point with
 * SceneManager, hides its visuals, records its map cell and resolves the optional list of watched
 * units. UpdateRespawn then applies spawnCondition to the nextSpawn countdown and returns true on
 * rounds that should spawn. UpdateStart resets that countdown and RestoreSavedState overwrites it.
 */
using UnityEngine;

namespace melritec.unity.pirates {
    public class RespawnPoint : MonoBehaviour {
        public Faction faction;
        public GameObject unitToSpawn;
        public SpawnCondition spawnCondition;
        public int startingFrom = 0;
        public int unitsToBalance = 0;
        public GameObject[] unitsToCheckAlive = null;
        public bool DefendNearestBuilding = false;

        public TextMesh Text;

        private GameObject unitSpawn;
        private int nextSpawn;
        private Unit unit;
        private Unit[] unitsToCheck;
        private Point m_MapPoint;

        [HideInInspector] public int m_RespNum = -1;
        public int RespNum
        {
            get { return m_RespNum; }
            set { m_RespNum = value; }
        }

        public Point MapPoint
        {
            get
            {
                return m_MapPoint;
            }
            set
            {
                m_MapPoint = value;
            }
        }

        /// <summary>
        /// Once is switched to Never after firing, and Damaged is switched to Never when its unit
        /// dies, so both kinds end up useless.
        /// </summary>
        public bool IsUseless
        {
            get { return spawnCondition == SpawnCondition.Never; }
        }

        public int NextSpawn
        {
            get { return nextSpawn; }
        }

        void Start() {
            SceneManager.Instance.RespawnPoints.Add(this);
            GetComponentInChildren<Renderer>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);
            unit = GetComponent<Unit>();
            nextSpawn = 0;
            MapPoint = MapManager.Instance.GetCellIndexByPosition(transform.position);
            if (unitsToCheckAlive != null) {
                if (unitsToCheckAlive.Length > 0) {
                    unitsToCheck = new Unit[unitsToCheckAlive.Length];
                    int idx = 0;
                    // Null entries are logged and skipped; idx only advances on real units, so the
                    // array's last slots stay empty.
                    foreach (GameObject gameObj in unitsToCheckAlive) {
                        if (gameObj != null) {
                            unitsToCheck[idx++] = gameObj.GetComponent<Unit>();
                        }
                        else {
                            Log.Error(string.Format("Unspecified unit in respawn point: {0}", MapPoint));
                        }
                    }
                }
            }
        }

        public void UpdateStart() {
            unit = GetComponent<Unit>();
            nextSpawn = 0;
        }

        public bool UpdateRespawn(int currentRound) {
            // The comparison is strict: with startingFrom 0, the first eligible round is 1.
            if (currentRound > startingFrom) {
                if (unitsToCheck != null && unitsToCheck.Length > 0) {
                    // When Unit.IsAnyUnitsAlive returns false for the watched units, nothing
                    // spawns this round.
                    if (!Unit.IsAnyUnitsAlive(unitsToCheck)) {
                        return false;
                    }
                }
                switch (spawnCondition) 
                {
                case SpawnCondition.Once:
                case SpawnCondition.EachRound:
                case SpawnCondition.OneRound:
                case SpawnCondition.TwoRounds:
                case SpawnCondition.ThreeRounds:
                    // Pre-decrement, so starting from 0 the first call spawns. After that
                    // nextSpawn resets to the enum's numeric value N, and the point spawns every
                    // N-th call; for N = 2 the sequence is spawn, 1 (no), 0 (spawn).
                    if (--nextSpawn <= 0) {
                        if (spawnCondition == SpawnCondition.Once) {
                            spawnCondition = SpawnCondition.Never;
                        }
                        // For Once this reads the value of Never, because the condition was just
                        // switched.
                        nextSpawn = (int)spawnCondition;
                        return true;
                    }
                    break;
                case SpawnCondition.BalanceThreeRounds:
                case SpawnCondition.BalanceTwoRounds:
                case SpawnCondition.BalanceOneRound:
                case SpawnCondition.BalanceEachRound:
                    // The countdown only moves on calls where the faction's living units are at or
                    // below unitsToBalance.
                    if (SceneManager.Instance.factions[(int)faction].AliveUnitsCount <= unitsToBalance) {
                        // Post-decrement compares before lowering, so a reset value of M spawns on
                        // every (M+1)-th qualifying call; for M = 1 the sequence is 1 (no), 0
                        // (spawn).
                        if (nextSpawn-- <= 0) {
                            // The reset is the absolute enum value minus 3, since Mathf.Abs(-3) is
                            // 3.
                            nextSpawn = Mathf.Abs((int)spawnCondition) - Mathf.Abs(-3);
                            return true;
                        }
                    }
                    break;
                case SpawnCondition.Damaged:
                    // Spawns on every call while the unit is hurt and alive; a dead unit turns the
                    // point off for good.
                    if (unit != null && unit.CurHealth < unit.health) {
                        if (!unit.IsDead) {
                            return true;
                        }
                        else {
                            spawnCondition = SpawnCondition.Never;
                        }
                    }
                    break;
                case SpawnCondition.Never:
                default:
                    break;
                }
            }

            return false;
        }
        
       public void RestoreSavedState(SpawnCondition pSpawnCondition, int pNextSpawn)
       {
            spawnCondition = pSpawnCondition;
            nextSpawn= pNextSpawn ;
       }
    }
}
