/*
 * Implements the cannon attack for ships that shoot: a range check, turning toward the target, a
 * staggered volley of pooled cannonballs, and damage applied once the last ball lands. The
 * three-argument Shoot stores the target, the server's attack data and the completion callback.
 * The two-argument Shoot then picks the shooting position facing the target most closely and
 * rotates if needed, and ShootAfterRotate launches one ball per cannon. Each ball contact lowers
 * m_CannonShootCount, and the one that reaches zero calls EndShoot, which applies damage, invokes
 * and clears the callback, and forgets the target and data. Shots and radius left are restored
 * each round by RestoreRoundSettings and zeroed on destruction.
 */
using UnityEngine;
using System;
using System.Collections;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Ships.Cannonballs;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public abstract class ShootShip : Ship
    {
        /// <summary>
        /// Static, so the hit-sound cooldown is shared by every shooting ship: a new hit sound
        /// starts only once Time.time has passed the end of the last one played by any of them.
        /// </summary>
        protected static float m_HitSoundTime = 0;

        [Serializable]
        public class ShootingPos
        {
            public Transform ShootDir;
            public Transform[] Cannons;
        }

        public float CannonBallFlyHeight = 0.5f;
        public GameObject CannonBallPrefab;
        public ShootingPos[] ShootPositions;
        /// <summary>
        /// Targets at this cell distance or closer cannot be shot; CanShoot needs the distance to
        /// be strictly greater.
        /// </summary>
        public int ExcludeShootRadius;
        public UnitShootType ShootType;

        protected int m_CannonsLevel;
        protected int m_GunPowderLevel;

        /// <summary>
        /// Full radius for a round; m_ShootRadiusLeft is what remains this round and is reset to
        /// this value by RestoreRoundSettings.
        /// </summary>
        protected int m_ShootRadius;
        protected int m_ShootRadiusLeft;

        /// <summary>
        /// Minimum shots a ship gets back at the start of each round; m_ShootCountLeft is the
        /// number still available.
        /// </summary>
        protected int m_ShootCount = 1;
        protected int m_ShootCountLeft = 1;
        protected int m_Damage;

        protected BattleObject m_ShootTarget;
        private ShootingPos m_CurShootPos;

        /// <summary>
        /// Per-cannon delay step in seconds, varied by m_ShootDelayDispersion. With 0.25 and 0.1,
        /// cannon i waits i times a random value in 0.15..0.35, so cannon 0 fires at once and
        /// cannon 2 after 0.3..0.7 s.
        /// </summary>
        private float m_ShootDelayRange = 0.25f;
        private float m_ShootDelayDispersion = 0.1f;

        private ObjectPool<CannonBall> m_CannonBallPool;

        /// <summary>
        /// Balls of the current volley that have not yet made contact; EndShoot runs when it drops
        /// to zero.
        /// </summary>
        private int m_CannonShootCount;

        /// <summary>
        /// Server data for the shot in progress, read by GiveDamage and cleared by EndShoot.
        /// </summary>
        private Sfs2X.Entities.Data.ISFSObject m_AttackData;
        /// <summary>
        /// Completion callback for the current shot. It is copied and set to null before it is
        /// invoked, so a handler that starts another shot can register a new callback without it
        /// being wiped afterwards.
        /// </summary>
        public EndOfTaskDelegate mthShootEnd;

        #region Properties
        public int Damage { get { return m_Damage; } }
        public int ShootRadius { get { return m_ShootRadius; } }
        public int ShootRadiusLeft { get { return m_ShootRadiusLeft; } }
        public int ShootCountLeft { get { return m_ShootCountLeft; } }

        public int CannonsLevel { get { return m_CannonsLevel; } }
        public int GunPowderLevel { get { return m_GunPowderLevel; } }
        #endregion
        /// <summary>
        /// Runs the base ship Init, records weapon stats and applies the GunPowder and Cannons
        /// upgrade visuals. The Cannons upgrade object must carry a ShipCannonPlacement, whose
        /// placements replace ShootPositions. m_ShootRadiusLeft is not set here and stays 0 until
        /// SetShootRadius or RestoreRoundSettings runs.
        /// </summary>
        public void Init(int id, ObjectTypes objectType, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq,
            string shipName, ShipTypes shipType, int exp, int bodyLevel, int sailLevel, int moveRadius, int cannonsLevel, int gunPowderLevel,
            int shootRadius, int damage, int sailColor, int sailDecal, int sailDecalColor)
        {
            Init(id, objectType, mapPos, level, health, currentHealth, expForDestroy, objectiveReq, shipName, shipType, exp, bodyLevel,
                sailLevel, moveRadius, sailColor, sailDecal, sailDecalColor);
            m_CannonsLevel = cannonsLevel;
            m_GunPowderLevel = gunPowderLevel;
            m_Damage = damage;
            m_ShootRadius = shootRadius;
            SetUpgrade(UpgradeTypes.GunPowder, gunPowderLevel);
            GameObject cannons = SetUpgrade(UpgradeTypes.Cannons, cannonsLevel);
            ShootPositions = cannons.GetComponent<ShipCannonPlacement>().CannonPlacements;
        }

        /// <summary>
        /// Sets both the full radius and the radius remaining this round.
        /// </summary>
        public void SetShootRadius(int radius)
        {
            m_ShootRadius = radius;
            m_ShootRadiusLeft = radius;
        }

        public void SetShootRadiusLeft(int radius)
        {
            m_ShootRadiusLeft = radius;
        }

        public void SetShootCountLeft(int val)
        {
            m_ShootCountLeft = val;
        }

        /// <summary>
        /// Requires both objects to be alive, the target to be attackable and a shot left. The
        /// distance must lie in the band ExcludeShootRadius &lt; dist &lt;= ShootRadiusLeft: with
        /// an exclusion of 1 and 3 left, distance 1 fails and distances 2 and 3 pass.
        /// </summary>
        public bool CanShoot(BattleObject target)
        {
            if (!IsDestroyed() && !target.IsDestroyed() && target.CanAttack() && ShootCountLeft > 0)
            {
                int dist = MapManager.Instance.CellsDistance(MapPosition, target.MapPosition);
                if (dist <= ShootRadiusLeft && dist > ExcludeShootRadius)
                {
                    return true;
                }
                else if (target.ObjectType == ObjectTypes.Structure)
                {
                    Structure str = (Structure)target;
                    Point[] pts = str.GetDeltaPoints();
                    foreach (Point pt in pts)
                    {
                        dist = MapManager.Instance.CellsDistance(MapPosition, pt);
                        if (dist <= ShootRadiusLeft && dist > ExcludeShootRadius)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The callback is added to mthShootEnd, and the two-argument overload does not use its
        /// shootEnd argument, so the callback runs only through mthShootEnd when the shot finishes.
        /// </summary>
        public void Shoot(BattleObject target, EndOfTaskDelegate shootEnd, Sfs2X.Entities.Data.ISFSObject attackData)
        {
            m_AttackData = attackData;
            mthShootEnd += shootEnd;
            m_ShootTarget = target;
            Shoot(target, shootEnd);
            
        }

        /// <summary>
        /// Chooses the shooting position with the smallest absolute angle between its ShootDir and
        /// the direction to the target. If that angle reaches NoMoveRotationMinAngle the ship turns
        /// first and fires from the rotation callback; otherwise it fires at once.
        /// </summary>
        public virtual void Shoot(BattleObject target, EndOfTaskDelegate shootEnd)
        {
            Vector3 forward = target.transform.position - transform.position;
            // Both vectors are flattened to the horizontal plane so height differences do not
            // change the chosen side or the turn angle.
            forward.y = 0;

            float angle = float.MaxValue;
            for (int i = 0; i < ShootPositions.Length; i++)
            {
                Vector3 shootFwd = ShootPositions[i].ShootDir.forward;
                shootFwd.y = 0;
                float a = Utils.Angle(shootFwd, forward);
                if (Mathf.Abs(a) < Mathf.Abs(angle))
                {
                    angle = a;
                    m_CurShootPos = ShootPositions[i];
                }
            }
            if (m_CurShootPos != null)
            {
                if (Mathf.Abs(angle) >= NoMoveRotationMinAngle)
                {
                    Rotate(angle, ShootAfterRotate);
                }
                else
                {
                    ShootAfterRotate(this);
                }
            }
            else
            {
                Debug.LogError("Shoot position is null");
            }
        }

        /// <summary>
        /// Destroyed ships are skipped, so their zeroed shot count and radius stay zero. Max keeps
        /// bonus shots: with m_ShootCount 1, a ship with 2 shots left keeps 2 and one with 0 gets
        /// back 1.
        /// </summary>
        public override void RestoreRoundSettings()
        {
            if (!IsDestroyed())
            {
                base.RestoreRoundSettings();
                m_ShootCountLeft = Mathf.Max(m_ShootCount, m_ShootCountLeft);
                m_ShootRadiusLeft = m_ShootRadius;
            }
        }

        /// <summary>
        /// With a stored target, it fires unless the target is already destroyed; in that case
        /// EndShoot still applies the attack data and runs the callback. Without a target it only
        /// invokes the callback.
        /// </summary>
        protected void ShootAfterRotate(Ship ship)
        {
            if (m_ShootTarget != null)
            {
                if (!m_ShootTarget.IsDestroyed())
                {
                    CannonsShoot(m_ShootTarget, m_CurShootPos);
                }
                else
                {
                    EndShoot();
                }
            }

            else if (mthShootEnd != null)
            {
                EndOfTaskDelegate func = mthShootEnd;
                mthShootEnd = null;
                func(this);
            }
        }

        /// <summary>
        /// Gets or creates the pool shared by all ships that use the same cannonball prefab name.
        /// The target's mesh length (bounds z) is split into one segment per cannon, and the balls
        /// are aimed at successive segment centres. For a length of 6 and 3 cannons, each segment
        /// is 2 long and the aim points are at -2, 0 and +2 along fwd from the target's centre.
        /// </summary>
        public void CannonsShoot(BattleObject target, ShootingPos shootPos)
        {
            // Set before any ball is launched, so contacts from this volley count down from the
            // full number of cannons.
            m_CannonShootCount = m_CurShootPos.Cannons.Length;
           
            if (m_CannonBallPool == null)
            {
                if (!PoolController.Instance.HaveCannonBallPool(CannonBallPrefab.name))
                {
                    m_CannonBallPool = PoolController.Instance.CreateCannonBallPool(CannonBallPrefab.name);
                }
                else
                {
                    m_CannonBallPool = PoolController.Instance.GetCannonBallPool(CannonBallPrefab.name);
                }
            }
            Vector3 targetSize = target.UsingMesh.bounds.size;
            float targetElemSize = targetSize.z / shootPos.Cannons.Length;
            Vector3 targetElemCenter = new Vector3(targetSize.x, targetSize.y, targetElemSize);
            // The sign of the cross product selects which end of the target the sweep starts from,
            // depending on which side of the target the shooter lies.
            Vector3 fwd = Vector3.Cross(transform.forward, target.transform.right).y > 0 ? -target.transform.forward : target.transform.forward;
            Vector3 targetCorner = target.transform.position + -fwd * (targetSize.z / 2);
            targetCorner = targetCorner + fwd * targetElemSize / 2;
            for (int i = 0; i < shootPos.Cannons.Length; i++)
            {
                ObjectPool<CannonBall>.Node node = m_CannonBallPool.GetFreeNode();
                // When the pool is empty, a new ball is created off-screen, parented under the
                // pool and added to it. CannonballContact is subscribed only at creation, so
                // reused balls keep their original subscription.
                if (node == null)
                {
                    GameObject ball = Instantiate<GameObject>(CannonBallPrefab, Constants.sEndOfWorldPos, Quaternion.identity);
                    CannonBall ballScript = ball.GetComponent<CannonBall>();
                    ballScript.OnContact += CannonballContact;
                    node = new ObjectPool<CannonBall>.Node(ballScript, false);
                    m_CannonBallPool.AddNode(node);
                    ball.transform.parent = m_CannonBallPool.Parent.transform;
                }
                node.SetBusy();
                CannonBall script = node.Obj;
                script.Node = node;
                // With several cannons, each ball gets a random offset inside a sphere of a
                // quarter of the segment length, raised by a quarter of the target's height. A
                // single cannon aims at the target's centre.
                if (shootPos.Cannons.Length > 1)
                {
                    Vector3 spread = UnityEngine.Random.insideUnitSphere * (targetElemCenter.z / 4);
                    spread.y += targetElemCenter.y / 4;
                    script.Init(shootPos.Cannons[i].position, targetCorner + spread, shootPos.ShootDir.forward, CannonBallFlyHeight);
                }
                else
                {
                    script.Init(shootPos.Cannons[i].position, target.transform.position, shootPos.ShootDir.forward, CannonBallFlyHeight);
                }
                float shootDelay = UnityEngine.Random.Range(m_ShootDelayRange - m_ShootDelayDispersion, m_ShootDelayRange + m_ShootDelayDispersion) * i;
                StartCoroutine(CannonShoot(target, shootPos.Cannons[i], script, shootPos.Cannons.Length, shootDelay));
                // Moves the aim point forward by one segment for the next cannon.
                targetCorner = targetCorner + fwd * targetElemSize;
            }
        }

        

        /// <summary>
        /// Runs once per cannon after its delay. BattleObject is a Unity component, so a target
        /// that was destroyed during the wait compares equal to null, and the ball is released back
        /// to the pool instead of fired.
        /// </summary>
        private IEnumerator CannonShoot(BattleObject target, Transform cannon, CannonBall ball, int cannonCount, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (target != null)
            {
                // The ball is placed at the muzzle's position at firing time, because the ship may
                // have moved since Init used the position at the start of the volley.
                ball.transform.position = cannon.position;
                ball.Shoot(this, target);
                GetShootAnimManager().Shoot(target.transform.position - transform.position);
                cannon.GetComponent<Animation>().Play(PlayMode.StopAll);
                PlayShootSound();
            }
            else
            {
                ball.Release();
            }
        }

        protected virtual void PlayShootSound()
        {
            // The sound is chosen by casting ShipType to an index, so the order of
            // UnitsShootSounds must match the ShipTypes values.
            AudioManager.Instance.Play(AudioManager.Instance.UnitsShootSounds[(int)ShipType]);
        }

        /// <summary>
        /// Uses the shooter argument rather than this, because the handler belongs to the ship that
        /// created the ball and pooled balls can be fired by any ship that shares the pool. The
        /// counter is clamped at zero and only the contact that reaches zero ends the shot. Damage
        /// is applied before the hit effect, so the last ball shows no effect if it destroys the
        /// target.
        /// </summary>
        private void CannonballContact(ShootShip shooter, BattleObject target, CannonBall ball)
        {
            shooter.m_CannonShootCount -= 1;
            if (shooter.m_CannonShootCount <= 0)
            {
                shooter.m_CannonShootCount = 0;
                shooter.EndShoot();
            }
             
            if (target != null && !target.IsDestroyed())
            {
                shooter.ShowHitEffect(target, ball.transform.position);
            }  
        }

        protected virtual void ShowHitEffect(BattleObject target, Vector3 hitPos)
        {
            GetShootAnimManager().BulletHit(hitPos);
            target.GetAnimationManager().Hit(this.transform.position);
            // Throttles the hit sound: later hits that land while the clip is still playing show
            // visuals only.
            if (Time.time >= m_HitSoundTime)
            {
                m_HitSoundTime = Time.time + AudioManager.Instance.UnitHitSound.Clip.length;
                AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);
            }
        }

        /// <summary>
        /// Damage is applied before the callback, so the callback sees the target's state after the
        /// hit. The stored data and target are cleared afterwards.
        /// </summary>
        protected void EndShoot()
        {
            GiveDamage(m_ShootTarget, m_AttackData);
            if (mthShootEnd != null)
            {
                EndOfTaskDelegate func = mthShootEnd;
                mthShootEnd = null;
                func(this);
            }
            m_AttackData = null;
            m_ShootTarget = null;
        }

        /// <summary>
        /// attackData must be non-null whenever target is. The achievement condition is evaluated
        /// before damage: local player, not a replay, and a live ship target. Progress is added
        /// only if this attack destroys it. Entries under "actions" run before "damageData" is
        /// applied to the target.
        /// </summary>
        protected virtual void GiveDamage(BattleObject target, Sfs2X.Entities.Data.ISFSObject attackData)
        {
            if (target != null)
            {
                bool haveAchivement = GetPlayer().ItsMe() && !GetPlayer().PlayerBattle.IsReplay &&
                    target.ObjectType == ObjectTypes.Ship && !target.IsDestroyed();

                if (attackData.ContainsKey("actions"))
                {
                    Sfs2X.Entities.Data.ISFSArray actions = attackData.GetSFSArray("actions");
                    foreach (Sfs2X.Entities.Data.SFSObject action in actions)
                    {
                        DoAction(action);
                    }
                }

                Sfs2X.Entities.Data.ISFSObject damageData = attackData.GetSFSObject("damageData");
                target.TakeDamage(damageData);
                if (haveAchivement && target.IsDestroyed())
                {
                    AchivementData.AddProgressToAchivement(AchivementTypes.StormSeas);
                }
            }
        }
        /// <summary>
        /// Zeroing the shot count and radius stops a destroyed ship from passing CanShoot, and
        /// RestoreRoundSettings never restores them.
        /// </summary>
        protected override void DestroyTarget()
        {
            base.DestroyTarget();
            m_ShootCountLeft = 0;
            m_ShootRadiusLeft = 0;
        }

        /// <summary>
        /// Shooting ships expose their shooting animation manager as their general ship animation
        /// manager.
        /// </summary>
        public override ShipAnimationManager GetShipAnimManager()
        {
            return GetShootAnimManager();
        }

        /// <summary>
        /// Each concrete shooting ship supplies the manager that plays muzzle and hit effects.
        /// </summary>
        public abstract ShootShipAnimationManager GetShootAnimManager();
    }
}
