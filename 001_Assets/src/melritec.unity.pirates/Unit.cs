using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Utils.Notification;

namespace melritec.unity.pirates
{
    /// <summary>
    /// The Obsolete attribute makes every use of this type raise a warning that points to Ship; it
    /// does not change behaviour.
    /// </summary>
    [Obsolete("Unit class is deprecated. Use Ship class instead")]
    public class Unit : BaseObject
    {
        #region class 
        /// <summary>
        /// Serializable so the Unity inspector can fill ShootPositions; updateRotation compares the
        /// forward vector of ShootDir against the target direction to pick which side fires.
        /// </summary>
        [Serializable]
        public class ShootingPos
        {
            public Transform ShootDir;              // Направление стрельбы
            public Transform[] Cannons;             // Пушки
        }
        #endregion

        #region field
        /// <summary>
        /// Indexes UnitsShootSounds, keys the shared muzzle-effect pools in
        /// SceneManager.MuzzlesPools, and enables the artillery rule that forbids shots at adjacent
        /// cells.
        /// </summary>
        public UnitClassType unitType;              // Тип юнита
        public GameObject CannonBallPrefab;         // Префаб снаряда (нужен для оптимизации)
        /// <summary>
        /// Replaced wholesale when a Cannons upgrade is installed in SetUpgrade; updateRotation
        /// picks one entry per shot.
        /// </summary>
        public ShootingPos[] ShootPositions;        // Список позиций стрельбы
        /// <summary>
        /// Recomputed by ApplyBonuses, overwritten by AttackRecivedHandler with the server value
        /// before each shot, and read by IsAnyTransportAlive, where 0 marks a transport.
        /// </summary>
        public int damage;                          // Урон                
        /// <summary>
        /// Base move budget per round; RestoreRoundSettings copies it into moveRadiusLeft, which is
        /// what CanMove and CurMoveRadius use.
        /// </summary>
        public int moveRadius;                      // Радиус передвижения
        /// <summary>
        /// Copied into shootRadiusLeft each round; CanAttack checks the remaining value, while
        /// CanBackShoot checks this full value.
        /// </summary>
        public int shootRadius;                     // Радиус атаки
        public float CannonBallFlyHeight = 0.5f;    // Высота полета снаряда
        /// <summary>
        /// Seconds spent per spline segment in updateMoving, so smaller is faster; with 0.01 a
        /// frame of 0.035 s advances three points and carries 0.005 s over.
        /// </summary>
        public float TimeBetweenPoints = 0.01f;     // Скорость передвижения
        public string unitName;                     // Имя юнита
        public int experience;                      // Опыт
        public float RotateSpeed = 10.0f;           // Скорость поворота при передвижении
        /// <summary>
        /// Multiplied by the y component of the cross product of heading and next direction, giving
        /// the roll that updateMoving eases toward.
        /// </summary>
        public float RotateTurnAngle = 10.0f;       // Угол дополнительного поворота при изменении траектории движения     
        /// <summary>
        /// On the first segment the ship turns in place until it is within this many degrees of the
        /// path, and only then starts moving.
        /// </summary>
        public float noMoveRotationMinAngle = 10.0f;// После мувнуть плавно поворач. не тупгим углом
        /// <summary>
        /// Shots per round; RestoreRoundSettings raises shootCountLeft to this value but never
        /// lowers it, so extra shots from AddShootCount survive the reset.
        /// </summary>
        public int shootCount = 1;                  // Кол-во выстрелов
        /// <summary>
        /// Six slots indexed by UnitInfoParams, zeroed in Awake; AddPickedBonuses and
        /// RemovePickedBonus keep it in step with originalParams.
        /// </summary>
        public int[] pickedBonus;                   // Ранее полученные бонусы
        /// <summary>
        /// When the target of a group attack has this set, the static Shoot first looks for a
        /// counter-target; GetBestTarget never picks a unit with this flag.
        /// </summary>
        public bool BackShootFirst;                 // стреляет первым при отве
        public GameObject UpgradesParent;           // объект，куда крепяться улучшения_

        /// <summary>
        /// Passed to the level scaling of damage in ApplyBonuses and to the health bar.
        /// </summary>
        public int level = 1;

        public bool isSkillOpen;
        /// <summary>
        /// IsAllUnitsAlive does not count a dead unit with this flag as a loss.
        /// </summary>
        public bool isAbduct; 
        public Faction AbductFaction;
        
        /// <summary>
        /// The bool result is ignored wherever this class raises OnMove, EndShoot or EndMove.
        /// </summary>
        public delegate bool TaskEventHandler(object sender);
        //Обработчик события начало следующего раунда
        public delegate void StartNextRoundHandler(object sender);
        /// <summary>
        /// Raised by StartNextRound before RestoreRoundSettings, so listeners still see the
        /// previous round's remaining budgets.
        /// </summary>
        public event StartNextRoundHandler OnStartNextRound;
        /// <summary>
        /// Completion callback that receives the unit that finished and whether the task was a
        /// Shoot or a Move.
        /// </summary>
        public delegate void EndOfTaskDelegate(Unit unit, TaskType tt);
        public delegate void BackShootKillHandler();

        /// <summary>
        /// Raised at the start of Move, and only for paths with at least two points.
        /// </summary>
        public event TaskEventHandler OnMove;
        /// <summary>
        /// Called by getShooting after each shot; unlike mthShootEnd it is never cleared, so it
        /// fires for every shot.
        /// </summary>
        public TaskEventHandler EndShoot;
        /// <summary>
        /// Called by EndUnitMove after the destination cell is committed and before the bomb check.
        /// </summary>
        public TaskEventHandler EndMove;
        
        /// <summary>
        /// Raised only through RiseOnBackshootKill.
        /// </summary>
        public BackShootKillHandler OnBackSootKill;

        /// <summary>
        /// Single-use: getShooting calls it after mthShootEnd and EndShoot, then sets it to null.
        /// </summary>
        public EndOfTaskDelegate mthMissShootEnd;
        /// <summary>
        /// Shoot adds handlers with +=; getShooting invokes the combined delegate once and clears
        /// it, so each handler fires for a single shot.
        /// </summary>
        public EndOfTaskDelegate mthShootEnd;
        /// <summary>
        /// Added to by Move and cleared by mthMoveEndCall; when the unit ends on a bomb it is
        /// passed to the bomb rather than called here.
        /// </summary>
        public EndOfTaskDelegate mthMoveEnd;

        /// <summary>
        /// Set by Shoot and cleared at the very end of getShooting, which is what IsShooting
        /// reports; updateRotation reads its position every frame while m_CanRotate is set.
        /// </summary>
        protected BaseObject shootTarget;               // Текущая цель атаки
        /// <summary>
        /// Holds the spline ordered from destination at index 0 back to the start; non-null only
        /// while moving, and Update drives updateMoving only then.
        /// </summary>
        protected Vector3[] movePath;                   // Точки пути передвижения
        /// <summary>
        /// Counts down: the unit travels from movePath[movePathStep + 1] toward
        /// movePath[movePathStep] until it reaches index 0.
        /// </summary>
        protected int movePathStep;                     // Текущий шаг по пути
        protected Vector3 moveDirection;                // Направление юнита
        protected int moveRadiusLeft;                   // Оставшееся расстояние для перемещения
        protected int shootRadiusLeft;                  // Оставшееся расстояние для атаки
        protected int shootCountLeft;                   // Оставшееся кол-во выстрелов
        /// <summary>
        /// Set by GetBackShoot; lets Shoot skip the shot-budget check, keeps the shot out of the
        /// group damage total, and stops the static Shoot from asking this unit to counterattack
        /// again. Only RestoreRoundSettings clears it.
        /// </summary>
        protected bool isBackShoot;                     // Ответный выстрел
        /// <summary>
        /// Set by Shoot and cleared by updateRotation once within 5 degrees of the target.
        /// </summary>
        protected bool m_CanRotate;                     // Поворот для стрельбы

        /// <summary>
        /// Chosen when null and reset to null after alignment, so each shot chooses its firing side
        /// again.
        /// </summary>
        private ShootingPos m_CurShootPos;              // текущая позиция для стрельбы
        /// <summary>
        /// Signed yaw rate in degrees per second: the whole angle to turn is applied scaled by
        /// deltaTime, so a turn takes about a second whatever its size.
        /// </summary>
        private float m_RotateAngle = 0.0f;             // Угол поворота в текущий момент
        /// <summary>
        /// Seconds accumulated within the current spline segment; updateMoving keeps the remainder
        /// when it steps points.
        /// </summary>
        private float m_Time;                           // Переменная для передвижения по точкам
        /// <summary>
        /// Smoothed roll angle from the last frame, which updateMoving eases toward the target
        /// tilt.
        /// </summary>
        private float m_OldRotate;                      // Предыдущий момент поворота 
        /// <summary>
        /// Fetched lazily in getShooting from a pool shared by every unit of the same unitType.
        /// </summary>
        private ObjectPool<ParticleSystem> m_MuzzlesPool;       // Пул эффектов выстрелов      

        /// <summary>
        /// Base stats captured by Init in the order health, damage, shootRadius, moveRadius,
        /// shootCount, 0; ApplyBonuses reads it by UnitInfoParams index, so this order must match
        /// that enum.
        /// </summary>
        protected int[] originalParams;                 // Начальные данные о параметрах
        /// <summary>
        /// Flat additions per stat, summed by AddParamBonuses and added to originalParams before
        /// the multiplier.
        /// </summary>
        protected int[] bonusParams;                    // Бонусные параметры
        /// <summary>
        /// Multipliers that start at 1.0 in Awake and grow additively, e.g. health 100 with flat 20
        /// and multiplier 1.2 gives (int)(1.2 × 120) = 144 before correctParamValue.
        /// </summary>
        protected float[] percentBonuses;               // Процентный бонус параметров
        
        /// <summary>
        /// Destroyed by RespawnEffect when present.
        /// </summary>
        private GameObject m_Debris;                    //Debris pivot
        /// <summary>
        /// Pooled looping move sound started in Move; EndUnitMove stops it, turns looping off and
        /// returns it to the pool.
        /// </summary>
        private ObjectPool<AudioSource>.Node m_MoveSoundNode;   

        /// <summary>
        /// End handler of the current group attack; AttackRecivedHandler passes it to each unit's
        /// Shoot.
        /// </summary>
        private static EndOfTaskDelegate m_ShootEndHandler = null;
        /// <summary>
        /// Faction of the first attacker; it chooses the pop-up style and which faction's turn may
        /// end.
        /// </summary>
        private static Faction m_GroupFaction;
        /// <summary>
        /// Saved when the target counterattacks first; OnEndBackShoot reuses it to restart the
        /// group attack or calls it when no attacker is left.
        /// </summary>
        private static EndOfTaskDelegate m_BackShootEnd;

        #endregion

        private float m_ShootDelayRange = 0.25f;
        private float m_ShootDelayDispersion = 0.1f;

        #region properties
        /// <summary>
        /// Zero or negative health both count as dead.
        /// </summary>
        public override bool IsDead
        {
            get { return curHealth <= 0; }
        }
        public Faction FactionId
        {
            get { return factionId; }
            set { factionId = value; }
        }
        // Двигается ли сейчас
        public bool IsMoving
        {
            get { return movePath != null; }
        }
        // Сейчас ли Атакует
        public bool IsShooting
        {
            get { return shootTarget != null; }
        }

        // Оставшееся расстояние для перемещения
        public int CurMoveRadius
        {
            get { return moveRadiusLeft; }
            set { moveRadiusLeft = value; }
        }
        // Оставшееся расстояние для атаки
        public int CurShootRadius
        {
            get { return shootRadiusLeft; }
            set { shootRadiusLeft = value; }
        }
        // Направление юнита
        public Vector3 MoveDirection
        {
            get { return moveDirection; }
        }
        /// <summary>
        /// Keeps the stored direction and the transform facing in step; RestoreSavedState uses it
        /// to restore heading.
        /// </summary>
        public void SetMoveDirection(Vector3 dir)
        {
            moveDirection = dir;
            transform.rotation = Quaternion.LookRotation(dir);
        }
        // Юнит защищающийся
        public bool isDefender { get; set; }

        // Группа атакует
        public static bool GroupIsShooting
        {
            // True from the static Shoot until OnEndShoot sets m_Target to null.
            get { return m_Target != null; }
        }
        // Информация о юните с сервера
        public melritec.unity.pirates.playerData.UnitData UnitData_ { get; set; }
        // Используемый бонус
        public BonusInfo UsedBonusAnim { get; set; }
        // Может атаковать
        public bool CanShoot
        {
            // Depends only on the remaining shot count, not on range or on being alive.
            get { return shootCountLeft > 0; }
        }
        // Может двигаться
        public bool CanMove
        {
            get { return moveRadiusLeft > 0 && !IsDead; }
        }
        //Объект траектори корабля при передвижении
        public ParticleSystem ShipTrailObj { get; set; }

        #endregion

        protected virtual void Start()
        {
        }

        /// <summary>
        /// base.Awake runs first; the remaining steps allocate per-unit arrays that Init and
        /// ApplyBonuses rely on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            GameObject shipTrailObject = null;
            shipTrailObject.transform.parent = this.transform;
            ShipTrailObj = shipTrailObject.GetComponent<ParticleSystem>();

            objType = ObjectType.Unit;
            movePath = null;
            moveDirection = Constants.sUpDirection;
            // Five upgrade slots, indexed by UpgradeTypes in SetUpgrade and GetUpgrade.
            m_UpgradesInst = new ShipUpgrade();
            m_UpgradesInst.Upgrades = new GameObject[5];
            // Six slots per array, one per UnitInfoParams index; pickedBonus starts at zero and
            // percentBonuses at the neutral multiplier 1.0.
            bonusParams = new int[6];
            pickedBonus = new int[6];
            percentBonuses = new float[6];
            for (int i = 0; i < 6; i++)
            {
                percentBonuses[i] = 1.0f;
                pickedBonus[i] = 0;
            }
        }
        /// <summary>
        /// Movement and rotation advance only while their state is active, and both can run in the
        /// same frame.
        /// </summary>
        protected virtual void Update()
        {
            if (movePath != null)
                updateMoving();
            if (m_CanRotate)
                updateRotation();
        }

        /// <summary>
        /// Snapshots the base stats, derives the effective stats, then refills the round budgets
        /// from them; RestoreRoundSettings must follow ApplyBonuses because it reads the values
        /// ApplyBonuses writes.
        /// </summary>
        public virtual void Init()
        {
            originalParams = new int[] { health, damage, shootRadius, moveRadius, shootCount, 0 };
            ApplyBonuses();
            RestoreRoundSettings();
            InitHealthBarController();
        }

        /// <summary>
        /// Атака юнита
        /// </summary>
        /// <param name="target">Цель атаки</param>
        /// <param name="shootEnd">Окончание выполнения задачи</param>
        /// <param name="cameraFocus">Направлять камеру</param>
        protected void Shoot(BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus)
        {
            // The camera moves to this unit's own cell, not the target's, and only after the shot
            // has been started or refused.
            Shoot(target, shootEnd);

            if (cameraFocus)
                CameraManager.Instance.MoveCameraToPosition(MapManager.Instance.GetPositionByCellIndex(MapPosition));
        }

        /// <summary>
        /// Атака юнита
        /// </summary>
        /// <param name="target">Цель атаки</param>
        /// <param name="shootEnd">Окончание выполнения задачи</param>
        protected virtual void Shoot(BaseObject target, EndOfTaskDelegate shootEnd)
        {
            // A back shot ignores the shot budget; otherwise, with no shots left, the handler is
            // called at once with TaskType.Shoot and nothing else happens.
            if (!isBackShoot && shootCountLeft <= 0) {
                if (shootEnd != null)
                    shootEnd(this, TaskType.Shoot);
                
                return;
            }

            // Handlers accumulate, so two Shoot calls before getShooting ends both fire when that
            // shot finishes.
            mthShootEnd += shootEnd;
            shootTarget = target;
            // Firing is deferred: Update runs updateRotation, which starts getShooting once the
            // unit is aligned.
            m_CanRotate = true;

            //включить "след корабля(пены)", играть звук
            ShipTrailObj.Play();
            AudioManager.Instance.Play(AudioManager.Instance.TurningSound);
        }

        /// <summary>
        /// Групповая атака на цель
        /// </summary>
        /// <param name="attackers">Юниты</param>
        /// <param name="target">Цель</param>
        /// <param name="shootEnd">Окончание атаки</param>
        /// <param name="cameraFocus">Направлять камеру</param>
        public static void Shoot(List<Unit> attackers, BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus)
        {
            // attackers must not be empty; the first unit's faction stands for the whole group.
            m_GroupFaction = attackers[0].factionId;
            m_GroupShootUnits = attackers;
            m_Target = target;
            m_ShootEndHandler = shootEnd;

            // If the target fires first and can reach an attacker, only the end handler is saved
            // and the attack stops here. The back shot comes through AttackRecivedHandler and a
            // backShoot entry, and OnEndBackShoot then restarts this attack; by then the target's
            // isBackShoot is true, so this branch is skipped.
            var unit = target as Unit;
            if (unit != null && unit.BackShootFirst && !unit.isBackShoot)
            {
                var bestTarget = unit.GetBestTarget(attackers);

                if (bestTarget != null)
                {
                    m_BackShootEnd = shootEnd;
                    return;
                }
            }

            // m_ShootUnitCount counts down as shots land, while m_GroupUnitsCount serves both as
            // the alignment barrier in getShooting and as the group size for the kill rating.
            m_GroupDmg = 0;
            m_ShootUnitCount = attackers.Count;
            m_GroupUnitsCount = attackers.Count;
            m_isGroupShooting = true;
            m_GroupReadyToAttackCount = 0;

            if (!target.MissAttack())
            {
                int[] units = new int[attackers.Count];

                ISFSObject dataObj = null;
                for (int i = 0; i < attackers.Count; i++)
                {
                    units[i] = attackers[i].Id;
                    if (attackers[i].unitType == UnitClassType.Artillery ||
                       attackers[i].unitType == UnitClassType.Heavy)
                    {

                        if (attackers[i].isSkillOpen)
                        {

                        }
                    }
                }
            }
            else
            {
                // The IsMiss flag makes getShooting skip per-shot damage pop-ups; OnGroupEndShoot
                // shows the miss text and clears it. The attackers get no handler of their own.
                target.IsMiss = true;
                for (int i = 0; i < attackers.Count; i++)
                {
                    attackers[i].Shoot(target, null);
                }
            }
        }

        /// <summary>
        /// Обработка ответал от сервера с информацией о результатах атаки
        /// </summary>
        /// <param name="data"></param>
        protected static void AttackRecivedHandler(SFSObject data)
        {
            // Each top-level key is an attacking unit id as a decimal string; its object holds
            // targets keyed by target id, plus optional splashData and backShoot entries.
            // int.Parse throws FormatException on a key that is not numeric.
            foreach (string key in data.GetKeys())
            {
                ISFSObject targetsData = data.GetSFSObject(key);
                int unitId = int.Parse(key);
                Unit unit = SceneManager.Instance.GetObjectById(unitId) as Unit;

                ISFSObject targets = targetsData.GetSFSObject("targets");
                string[] keys = targets.GetKeys();

                // Splash damage is summed per target id across all attackers, e.g. 5 and 3 on
                // target 7 become one entry of 8; GiveDamage applies it and clears the dictionary.
                if (targetsData.ContainsKey("splashData"))
                {
                    var splashData = targetsData.GetSFSObject("splashData");
                    foreach (string splashKey in splashData.GetKeys())
                    {
                        int targetId = int.Parse(splashKey);
                        var targetObject = splashData.GetSFSObject(splashKey);
                        var target = SceneManager.Instance.GetObjectById(targetId);

                        if (m_SpashData.ContainsKey(targetId))
                        {
                            m_SpashData[targetId].Damage += targetObject.GetInt("damage");
                        }
                        else
                        {
                            m_SpashData.Add(targetId, new SplashData(target, targetObject.GetInt("damage")));
                        }
                    }
                }

                for (int i = 0; i < keys.Length; i++)
                {
                    string key1 = keys[i];
                    ISFSObject target = targets.GetSFSObject(key1);

                    int targetId = int.Parse(key1);
                    BaseObject targetObj = SceneManager.Instance.GetObjectById(targetId);

                    // The server damage replaces this unit's damage field, which getShooting then
                    // uses for the pop-up and the group total.
                    unit.damage = target.GetInt("damage");

                    // A backShoot entry sends every target of this unit through GetBackShoot,
                    // which ends in OnEndBackShoot instead of the group end handler.
                    if (targetsData.ContainsKey("backShoot"))
                    {
                        unit.GetBackShoot(targetObj);
                    }
                    else
                    {
                        unit.Shoot(targetObj, m_ShootEndHandler);
                    }
                }
            }
        }

        /// <summary>
        /// Обновление поворота
        /// </summary>
        protected void updateRotation()
        {
            // Only the horizontal plane counts, so height differences do not change the angle.
            Vector3 toDir = (shootTarget.transform.position - transform.position);
            toDir.y = 0;

            // Picks the ShootingPos needing the smallest turn by absolute value; the signed angle
            // from Utils.Angle becomes the turn rate, so its sign sets the turning direction.
            if (m_CurShootPos == null)
            {
                m_RotateAngle = float.MaxValue;

                for (int i = 0; i < ShootPositions.Length; i++)
                {
                    Vector3 curDir = ShootPositions[i].ShootDir.transform.forward;
                    curDir.y = 0;
                    float angle = Utils.Angle(curDir, toDir);

                    if (Mathf.Abs(angle) < Mathf.Abs(m_RotateAngle))
                    {
                        m_RotateAngle = angle;
                        m_CurShootPos = ShootPositions[i];
                    }
                }
            }

            Vector3 currentDir = m_CurShootPos.ShootDir.transform.forward;
            currentDir.y = 0;

            float curAngle = Vector3.Angle(toDir, currentDir);
            // Within 5 degrees counts as aligned: turning stops, firing starts in a coroutine, and
            // in a group attack the ready count rises so the barrier in getShooting can open.
            if (curAngle < 5)
            {
                m_CanRotate = false;

                // Выключить след корабля
                ShipTrailObj.Stop();
                StartCoroutine(getShooting(m_CurShootPos));
                // The new heading becomes the stored move direction.
                moveDirection = transform.forward;
                m_CurShootPos = null;
                m_RotateAngle = 0.0f;

                if (m_isGroupShooting)
                    m_GroupReadyToAttackCount++;
            }
            else
            {
                // Turns at m_RotateAngle degrees per second, e.g. a 90 degree turn at 60 frames
                // per second adds 1.5 degrees per frame until within 5 degrees.
                transform.rotation *= Quaternion.Euler(0, m_RotateAngle * Time.deltaTime, 0);
            }
        }

        /// <summary>
        /// Стрельба
        /// </summary>
        /// <param name="shootPos">Позиция для стрельбы</param>
        /// <returns></returns>
        protected virtual IEnumerator getShooting(ShootingPos shootPos)
        {
            // Group barrier: each unit polls every 0.1 s until all m_GroupUnitsCount units are
            // aligned, so the whole group fires together.
            while (m_isGroupShooting && m_GroupReadyToAttackCount < m_GroupUnitsCount)
                yield return new WaitForSeconds(0.1f);

            // The first unit of a type to fire creates that type's pool and registers it; later
            // units reuse it.
            if (m_MuzzlesPool == null)
            {
                if (!SceneManager.Instance.MuzzlesPools.ContainsKey(unitType))
                {
                    m_MuzzlesPool = new ObjectPool<ParticleSystem>();
                    m_MuzzlesPool.Parent = new GameObject("MuzzlePool_" + unitType);
                    SceneManager.Instance.MuzzlesPools.Add(unitType, m_MuzzlesPool);
                }
                else
                {
                    m_MuzzlesPool = SceneManager.Instance.MuzzlesPools[unitType];
                }
            }

            // A regular group shot only adds its damage to the shared total, and the shot that
            // brings the counter to zero triggers the combined pop-up. Back shots and solo shots
            // show their own damage unless the target is marked missed.
            if (!isBackShoot && m_isGroupShooting)
            {
                m_GroupDmg += damage;
                m_ShootUnitCount--;

                if (m_ShootUnitCount <= 0)
                {
                    OnGroupEndShoot();
                }
            }
            else if (!shootTarget.IsMiss)
            {
                shootTarget.ShowPopUpText(string.Format("-{0}", damage), Color.red);
            }
            // Callbacks run in a fixed order: mthShootEnd, then EndShoot, then mthMissShootEnd;
            // the two single-use ones are cleared after they run.
            if (mthShootEnd != null)
            {
                mthShootEnd(this, TaskType.Shoot);
                mthShootEnd = null;
            }
            if (EndShoot != null)
                EndShoot(this);

            if (mthMissShootEnd != null)
            {
                mthMissShootEnd(this, TaskType.Shoot);
                mthMissShootEnd = null;
            }
            // Cleared last, so callbacks still see IsShooting as true.
            shootTarget = null;
        }

        private static void OnGroupEndShoot()
        {

            // Bombs get no pop-up; the faction notice and turn handling below still run.
            if (m_Target != null && m_Target.objType != ObjectType.Bomb)
            {
                if (!m_Target.IsMiss)
                {
                    if (m_GroupFaction == Faction.User)
                    {
                        var killRating = string.Empty;
                        // Only the player's group gets a rating title chosen by size, with 2 to 5
                        // units mapped to four localized texts; 1 unit or more than 5 give the
                        // plain line, e.g. three units of 12 damage show the Ruthless text above
                        // -36.
                        switch (m_GroupUnitsCount)
                        {
                            case 2: killRating = LocalizationManager.GetText("DoubleHit"); break;
                            case 3: killRating = LocalizationManager.GetText("Ruthless"); break;
                            case 4: killRating = LocalizationManager.GetText("Destroyer"); break;
                            case 5: killRating = LocalizationManager.GetText("MadKill"); break;
                        }

                        if (killRating != string.Empty)
                            m_Target.ShowPopUpText(string.Format("{0}\n-{1}", killRating, m_GroupDmg), Color.red);
                        else
                            m_Target.ShowPopUpText(string.Format("-{0}", m_GroupDmg), Color.red);
                    }
                    else
                    {
                        m_Target.ShowPopUpText(string.Format("-{0}", m_GroupDmg), Color.red);
                    }

                }
                else
                {
                    // The miss flag is cleared here so the next attack on this target starts
                    // fresh.
                    m_Target.ShowPopUpText(LocalizationManager.GetText("MissHit"), Color.green);
                    m_Target.IsMiss = false;
                }
            }
            // The attacking faction is told its units have fired, before the group state is reset.
            SceneManager.Instance.factions[(int)m_GroupFaction].FactionUnitsShoot();

            OnEndShoot(m_GroupFaction);
        }

        /// <summary>
        /// Resets every group field, so GroupIsShooting turns false.
        /// </summary>
        private static void OnEndShoot(Faction fact)
        {
            m_GroupDmg = 0;
            m_GroupUnitsCount = 0;
            m_Target = null;
            m_isGroupShooting = false;

            // For any faction other than AI, the turn ends only when no unit of the group's
            // faction can still hit something; AI turns are not ended here.
            if (fact != Faction.AI && !TryShowAttackMarkers(m_GroupFaction))
            {
                SceneManager.Instance.EndOfCurrnetTurn();
            }
        }

        /// <summary>
        /// Можно ли атаковать цель
        /// </summary>
        /// <param name="target">Цель</param>
        /// <returns>Да/Нет</returns>
        public bool CanAttack(BaseObject target)
        {
            // Distance in hex cells between the two MapPositions.
            int dist = MapManager.Instance.CellsDistance(MapPosition, target.MapPosition);

            // Артиллерия не может атаковать юнитов на соседних клетках
            if (unitType == UnitClassType.Artillery && dist <= 1)
                return false;

            // A target of the same faction, a dead target or a dead attacker rules the attack out
            // before range is checked.
            bool canAttack = target.factionId != factionId && !target.IsDead && !IsDead;

            if (canAttack)
            {
                // Uses the remaining radius CurShootRadius, which AddBonusEffect can raise for
                // this round.
                canAttack &= (dist <= CurShootRadius);

                // Если в радиус попадают не все гексы занятые зданием, то даем возможность атаковать
                if (!canAttack && target.objType == ObjectType.Building)
                {
                    foreach (var pt in (target as Building).OccupiedTiles)
                    {
                        if (MapManager.Instance.CellsDistance(pt, MapPosition) <= CurShootRadius)
                        {
                            canAttack = true;
                            break;
                        }
                    }
                }
                else if (!canAttack && target.objType == ObjectType.Bomb)
                {
                    foreach (var pt in (target as Bomb).OccupiedTiles)
                    {
                        if (MapManager.Instance.CellsDistance(pt, MapPosition) <= CurShootRadius)
                        {
                            canAttack = true;
                            break;
                        }
                    }
                }
            }

            return canAttack;
        }

        /// <summary>
        /// Расчет возможных целей для юнитов.
        /// </summary>
        /// <param name="attackFaction">Фракция юнитов для которой расчитываются возможные цели атак</param>
        /// <returns>Флаг наличия целей, в которые юниты могут атаковать</returns>
        public static bool TryShowAttackMarkers(Faction attackFaction)
        {
            // Checks only whether the faction's units with shots left can hit at least one enemy
            // unit or building; the target list is built only to test that it is not empty.
            var curUnits = SceneManager.Instance.factions[(int)attackFaction].GetUnitsCanShoot();

            if (curUnits.Count > 0)
            {
                var targets = GetTargetsInRangeForUnits(curUnits);

                if (targets.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Можно ли ответить
        /// </summary>
        /// <param name="target">цель</param>
        /// <returns></returns>
        private bool CanBackShoot(Unit target)
        {
            if (IsDead || target.IsDead)
                return false;

            if (unitType == UnitClassType.Artillery && MapManager.Instance.CellsDistance(MapPosition, target.MapPosition) <= 1)
                return false;

            // Uses the full shootRadius rather than the remaining budget, and also needs line of
            // sight for this unit's ShootType.
            return MapManager.Instance.CellsDistance(target.MapPosition, MapPosition) <= shootRadius
                && MapManager.Instance.CheckLOS(target.MapPosition, MapPosition, ShootType);
        }

        private void CannonballContact(GameObject target, Battle.BattleObjects.Ships.Cannonballs.CannonBall ball)
        {
            if (target == null)
                return;

            // While m_MissEffectCount is positive, each contact uses up one count instead of
            // showing a hit effect.
            if (m_MissEffectCount <= 0)
                ShowHitEffect(target);
            else
                m_MissEffectCount--;
        }

        private IEnumerator CannonShoot(GameObject target, Transform cannon, Battle.BattleObjects.Ships.Cannonballs.CannonBall ball, int cannonCount, float delay)
        {
            // After the delay, a destroyed target releases the ball; otherwise the ball goes to
            // the muzzle and the cannon animation and type-indexed shot sound play.
            yield return new WaitForSeconds(delay);
            if (target == null)
            {
                ball.Release();
                yield break;
            }
            ball.transform.position = cannon.position;
            cannon.GetComponent<Animation>().Play(PlayMode.StopAll);
            AudioManager.Instance.Play(AudioManager.Instance.UnitsShootSounds[(int)unitType]);
        }

        /// <summary>
        /// Добавление жизни
        /// </summary>
        /// <param name="hp">Значение жизни</param>
        public void AddHP(int hp)
        {
            // Clamped to the maximum, e.g. health 100, curHealth 90 and AddHP(25) give 100; the
            // on-screen health view refreshes only for the player's faction.
            curHealth += hp;
            if (curHealth > health)
                curHealth = health;

            healthController.updateHealth();
            if (factionId == Faction.User)
                UnitViewController.Instance.UpdateGUIHealth();
        }

        /// <summary>
        /// Добавление доп. атак.
        /// </summary>
        /// <param name="count">Кол-во атак</param>
        public void AddShootCount(int count)
        {
            shootCountLeft += count;
        }

        /// <summary>
        /// Уменьшить атаки
        /// </summary>
        public void DecreaseShoot()
        {
            // CanShoot becomes false once this reaches zero.
            shootCountLeft--;
        }

        /// <summary>
        /// Переопределить состояние юнита
        /// </summary>
        /// <param name="pHealth">Значение жизни</param>
        /// <param name="isDefender">Защищающийся</param>
        /// <param name="isOnFire">В огне</param>
        /// <param name="pMoveDirection">Направление</param>
        public void RestoreSavedState(int pHealth, int isDefender, int isOnFire, Vector3 pMoveDirection)
        {
            curHealth = pHealth;
            // Any value of 1 or more means defender.
            this.isDefender = isDefender >= 1 ? true : false;
            SetMoveDirection(pMoveDirection);
            // A dead saved state runs OnDeath without the sinking effect or destroy sound of
            // DestroyTarget.
            if (IsDead)
            {
                OnDeath();
            }
        }

        /// <summary>
        /// Сигнал о начале следующего раунда
        /// </summary>
        public override void StartNextRound()
        {
            base.StartNextRound();

            // Listeners run before the budgets are refilled.
            if (OnStartNextRound != null)
                OnStartNextRound(this);
            RestoreRoundSettings();
        }


        /// <summary>
        /// Получение урона
        /// </summary>
        public override void TakeDamage(int dmg)
        {
            // Clamps damage to current health, e.g. CurHealth 30 and dmg 50 give 30, which meets
            // CurHealth and destroys the unit.
            int targetDmg = dmg > CurHealth ? CurHealth : dmg;
            if (IsDead)
                return;

            if (targetDmg >= CurHealth)
                DestroyTarget();
            else
            {
                curHealth -= targetDmg;
                // The hit sound is throttled through a static flag shared by all units and
                // released after the clip's length.
                if (!HitSoundIsPlaying)
                {
                    AudioManager.Instance.Play(AudioManager.Instance.UnitHitSound);
                    StartCoroutine(ReleaseHitSound(AudioManager.Instance.UnitHitSound.Clip.length));
                    HitSoundIsPlaying = true;
                }
            }


            // The on-screen health view refreshes for every faction here, unlike AddHP.
            UnitViewController.Instance.UpdateGUIHealth();
            healthController.updateHealth();
        }

        protected virtual void GiveDamage(BaseObject target, int damage)
        {
            // Pending splash damage is applied after the main hit.
            target.TakeDamage(damage);
            if (m_SpashData.Count > 0)
            {
                TakeSplashDamage();
            }
        }

        private static void TakeSplashDamage()
        {
            foreach (var splash in m_SpashData.Values)
            {
                // Splash is clamped to the target's current health before the pop-up and damage;
                // clearing afterwards makes sure each entry is applied once.
                var dmg = Mathf.Min(splash.Damage, splash.Target.CurHealth);
                splash.Target.ShowPopUpText(string.Format("-{0}", dmg), Color.red);
                splash.Target.TakeDamage(dmg);
            }
            m_SpashData.Clear();
        }

        //Получить смещение PopUp сообщения.
        public override float GetPopUpTextOffset()
        {
            return 2.5f;
        }

        /// <summary>
        /// Эффект появления юнита
        /// </summary>
        public void RespawnEffect()
        {
            // Removes leftover debris, returns the ship to its cell centre with neutral rotation,
            // and plays the respawn sound.
            if (m_Debris != null)
                Destroy(m_Debris);

            transform.position = MapManager.Instance.GetPositionByCellIndex(MapPosition);
            transform.rotation = Quaternion.identity;
            AudioManager.Instance.Play(AudioManager.Instance.UnitRespawnSound);
        }

        /// <summary>
        /// Уничтожить цель
        /// </summary>
        protected override void DestroyTarget()
        {
            // Health is zeroed before the mission check so it sees this unit as dead; death
            // handling, the sinking effect and the sound follow.
            curHealth = 0;

            Mission.Instance.CheckMissionStatus(null);
            OnDeath();
            DeathEffect();
            AudioManager.Instance.Play(AudioManager.Instance.ShipDestroySound);
        }

        /// <summary>
        /// Передвижение юнита
        /// </summary>
        /// <param name="path">Массив точек</param>
        /// <param name="moveEnd">Обработчик события конца задачи</param>
        public void Move(Vector3[] path, EndOfTaskDelegate moveEnd)
        {
            // Shorter paths are ignored and moveEnd is never called.
            if (path.Length < 2)
                return;

            if (OnMove != null)
                OnMove(this);

            // Smooths the path into a spline; walking starts at the second-to-last point and heads
            // toward index 0, the destination.
            Waypoint.CatmullRom(path, out movePath, 20);
            movePathStep = movePath.Length - 2;
            mthMoveEnd += moveEnd;

            // Остановка всех юнитов
            foreach (Unit unit in SceneManager.Instance.factions[(int)factionId].Units)
            {
                unit.moveRadiusLeft = 0;
            }

            // AI moves bring the camera to the starting cell.
            if (factionId == Faction.AI)
                CameraManager.Instance.MoveCameraToPosition(MapManager.Instance.GetPositionByCellIndex(MapPosition));

            ShipTrailObj.Play();
            var pos = movePath[movePathStep] - transform.position;
            var curDir = transform.forward;
            pos.y = curDir.y = 0;
            // Initial signed turn toward the first segment, used by the in-place turn in
            // updateMoving.
            m_RotateAngle = Utils.Angle(curDir, pos);
            m_MoveSoundNode = AudioManager.Instance.PlayLoopSound(AudioManager.Instance.MoveSound);
        }

        /// <summary>
        /// Обновление информации о передвижении
        /// </summary>
        protected void updateMoving()
        {
            // While the camera blocks movement, the whole step pauses, including the health bar
            // update.
            if (CameraManager.BlockMoving)
            {
                return;
            }

            var pos = movePath[movePathStep] - transform.position;
            var curDir = transform.forward;
            pos.y = curDir.y = 0;
            // On the first segment the ship only turns, until within noMoveRotationMinAngle
            // degrees; after that it turns and moves together.
            if ((movePathStep == movePath.Length - 2)
                && (Vector3.Angle(pos, curDir) > noMoveRotationMinAngle))
            {
                transform.rotation *= Quaternion.Euler(0, m_RotateAngle * Time.deltaTime, 0);
            }
            else
            {
                m_RotateAngle = 0;
                // Interpolates from the farther point to the nearer one by the fraction of
                // TimeBetweenPoints elapsed.
                transform.position = Vector3.Lerp(movePath[movePathStep + 1], movePath[movePathStep], m_Time / TimeBetweenPoints);
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(pos), Time.deltaTime * RotateSpeed);

                // Tilt the ship based on how much it's turning
                Vector3 cross = Vector3.Cross(curDir, pos.normalized);
                // Eases the roll toward the turn-based tilt and keeps it for the next frame.
                float newAngle = m_OldRotate = Mathf.Lerp(m_OldRotate, cross.y * RotateTurnAngle, Time.deltaTime * RotateSpeed);
                transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, newAngle);

                m_Time += Time.deltaTime;
                if (m_Time >= TimeBetweenPoints)
                {
                    // A slow frame can skip several points, e.g. m_Time 0.035 with 0.01 spacing
                    // gives stepCount 3 and keeps 0.005.
                    int stepCount = (int)(m_Time / TimeBetweenPoints);
                    m_Time = m_Time - TimeBetweenPoints * stepCount;

                    // When fewer points remain than steps, the unit snaps to the destination
                    // movePath[0] and the move ends.
                    if (movePathStep >= stepCount)
                        movePathStep -= stepCount;
                    else
                    {
                        transform.position = movePath[0];

                        // Вызываем окончание задачи передвижения
                        EndUnitMove();
                        ShipTrailObj.Stop();
                        m_Time = 0; // Сбрасываем время следующей итерации
                    }
                }
            }
            healthController.UpdateHealthBarPos();
        }

        public override void InitHealthBarController()
        {
            if (healthController == null)
            {
                // Icon name is the unit type name, with _red appended for any faction but the
                // user's.
                string iconName = string.Format("{0}{1}", unitType.ToString(), factionId == Faction.User ? string.Empty : "_red");
                GameObject healthBarObj = null;
                healthController = healthBarObj.GetComponent<HealthBarController>();
                InitHealthBar(this, iconName, healthBarObj, level);
            }
            else
                healthController.ShowHealthBar();
        }
        protected virtual void InitHealthBar(BaseObject obj, string iconName, GameObject healthBarObj, int level)
        {
            healthController.InitHealthBar(obj, iconName, healthBarObj, level);
        }

        /// <summary>
        /// Обработчик события гибели юнита
        /// </summary>
        public override void OnDeath()
        {
            // Removes round damage and clears the path so Update stops moving the unit.
            RemoveRoundDamage();

            movePathStep = 0;
            movePath = null;
            curHealth = 0;

            if (healthController != null)
                healthController.DestroyHealthBar();

            // Enemies are removed from the island map; own units leave a UnitDead obstacle in
            // their cell and refresh the health view. RiseOnDeath runs last.
            if (IsEnemy)
                IslandMapManager.IslandInstance.RemoveObject(this);
            else
            {
                MapManager.Instance.SetCellObstacleType(MapPosition, ObstacleType.UnitDead);
                UnitViewController.Instance.UpdateGUIHealth();
            }
            RiseOnDeath();
        }

        protected void DeathEffect()
        {
            // Attaches a sinking component; its elapsed event hands control to
            // ShipDrowned_OnTimeElapsed.
            var shipDestroy = gameObject.AddComponent<ShipDestroy>();
            shipDestroy.Init(0.35f);
            shipDestroy.OnTimeElapsed += ShipDrowned_OnTimeElapsed;
        }

        private void ShipDrowned_OnTimeElapsed(ShipDestroy sender)
        {
            // Removes the sinking component, shows debris only for non-enemy units, then parks the
            // ship off screen.
            Destroy(sender);
            if (!IsEnemy)
            {
                ShowDebris(true);
            }
            SetShipOutOfScreen();
        }

        public void ShowDebris(bool showApearAnim)
        {
            Vector3 pos = MapManager.Instance.GetPositionByCellIndex(MapPosition);
            m_Debris = null;
            if (showApearAnim)
                m_Debris.GetComponent<Animation>().CrossFadeQueued("Debris_idle");
            else
                m_Debris.GetComponent<Animation>().Play("Debris_idle");
        }

        public void SetShipOutOfScreen()
        {
            // Hides the ship by moving it to a far-off fixed position rather than deactivating it;
            // the health bar is moved to follow.
            transform.position = Constants.sEndOfWorldPos;
            transform.rotation = Quaternion.identity;
            // Перемещаем бар здоровья
            if (HealthBarCntr != null)
                HealthBarCntr.UpdateHealthBarPos();
        }

        /// <summary>
        /// Получить лучшую цель
        /// </summary>
        /// <param name="targets">Список целей</param>
        /// <returns></returns>
        public Unit GetBestTarget(List<Unit> targets)
        {
            int shortestDist = Int32.MaxValue;
            Unit target = null;
            foreach (Unit unit in targets)
            {
                int dist = MapManager.Instance.CellsDistance(MapPosition, unit.MapPosition);
                // Picks the nearest unit that can be hit back and does not fire first, and breaks
                // ties by lower current health, e.g. two units at distance 2 with 50 and 30 health
                // give the second. Returns null when none qualifies.
                if (dist < shortestDist && !unit.BackShootFirst && CanBackShoot(unit))
                {
                    target = unit;
                    shortestDist = dist;
                }
                else if (dist == shortestDist && target != null)
                    target = unit.CurHealth < target.CurHealth ? unit : target;
            }
            return target;
        }

        /// <summary>
        /// Добавить бонусный эффект
        /// </summary>
        /// <param name="bonusType">Тип бонуса</param>
        /// <param name="bonus">Значение бонуса</param>
        public void AddBonusEffect(UnitInfoParams bonusType, int bonus)
        {
            // Changes only the current round's budgets; other bonus types fall through with no
            // effect.
            switch (bonusType)
            {
                case UnitInfoParams.AddShot:
                    AddShootCount(bonus);
                    break;
                case UnitInfoParams.AttackRange:
                    shootRadiusLeft += bonus;
                    break;
                case UnitInfoParams.MoveRange:
                    moveRadiusLeft += bonus;
                    break;
            }
        }

        /// <summary>
        /// Добавить полученый бонус
        /// </summary>
        /// <param name="bonusType">Тип бонуса</param>
        /// <param name="bonus">Значение бонуса</param>
        public void AddPickedBonuses(UnitInfoParams bonusType, int bonus)
        {
            // Recorded in pickedBonus and folded into originalParams so ApplyBonuses keeps it,
            // then added to this round's budget; RemovePickedBonus undoes the first two but not
            // the round budget.
            pickedBonus[(int)(bonusType)] += bonus;
            originalParams[(int)(bonusType)] += bonus;
            ApplyBonuses();
            AddBonusEffect(bonusType, bonus);
        }

        /// <summary>
        /// Убрать бонус
        /// </summary>
        /// <param name="bonusType">тип бонуса</param>
        /// <param name="val">Значение бонуса</param>
        public void RemovePickedBonus(UnitInfoParams bonusType, int val)
        {
            originalParams[(int)bonusType] -= val;
            pickedBonus[(int)bonusType] -= val;
            ApplyBonuses();
        }

        /// <summary>
        /// Убрать бонус
        /// </summary>
        /// <param name="bonusType">тип бонуса</param>
        public void RemovePickedBonus(UnitInfoParams bonusType)
        {
            // Removes the whole accumulated amount, leaving that pickedBonus slot at zero.
            RemovePickedBonus(bonusType, pickedBonus[(int)bonusType]);
        }

        /// <summary>
        /// Возвращает значение бонуса
        /// </summary>
        /// <param name="bonusType">тип бонуса</param>
        /// <returns></returns>
        public int GetPickedBonusValue(UnitInfoParams bonusType)
        {
            return pickedBonus[(int)bonusType];
        }

        /// <summary>
        /// Добавить бонус каждого параметра
        /// </summary>
        /// <param name="pBonuses"></param>
        public void AddParamBonuses(int[] pBonuses)
        {
            // pBonuses must hold at least six values in UnitInfoParams order; they add to the
            // existing bonuses and take effect at the next ApplyBonuses.
            for (int i = 0; i < 6; i++)
            {
                bonusParams[i] += pBonuses[i];
            }
        }
        /// <summary>
        /// Returns the live array, so changes made by the caller change this unit's bonuses.
        /// </summary>
        public int[] GetParamBonuses() { return bonusParams; }

        /// <summary>
        /// Добавить процентный бонус для каждого параметра
        /// </summary>
        /// <param name="pPercentBonuses"></param>
        public void AddPercentParamBonuses(float[] pPercentBonuses)
        {
            // Multipliers add rather than compound: two bonuses of 0.1 give 1.2, not 1.21.
            for (int i = 0; i < 6; i++)
            {
                percentBonuses[i] += pPercentBonuses[i];
            }
        }

        /// <summary>
        /// Применить бонусы для всех юнитов
        /// </summary>
        public void ApplyBonuses()
        {
            for (int type = 0; type < 6; type++)
            {
                // Health, attack range, move range and shot count use (int)(multiplier × (original
                // + flat)), so fractions are truncated, e.g. 1.25 × 3 = 3.75 becomes 3, and then
                // pass through correctParamValue; damage ignores the multiplier and gets level
                // scaling instead. An index with no matching case is skipped.
                switch ((UnitInfoParams)type)
                {
                    case UnitInfoParams.Health:
                        health = correctParamValue((int)(percentBonuses[type] * (originalParams[type] + bonusParams[type])), UnitInfoParams.Health);
                        break;
                    case UnitInfoParams.Damage:
                        damage = SceneManager.GetUnitParamWithLevelBonus(UnitInfoParams.Damage, (originalParams[type] + bonusParams[type]), level);
                        break;
                    case UnitInfoParams.AttackRange:
                        shootRadius = correctParamValue((int)(percentBonuses[type] * (originalParams[type] + bonusParams[type])), UnitInfoParams.AttackRange);
                        break;
                    case UnitInfoParams.MoveRange:
                        moveRadius = correctParamValue((int)(percentBonuses[type] * (originalParams[type] + bonusParams[type])), UnitInfoParams.MoveRange);
                        break;
                    case UnitInfoParams.AddShot:
                        shootCount = correctParamValue((int)(percentBonuses[type] * (originalParams[type] + bonusParams[type])), UnitInfoParams.AddShot);
                        break;
                }
            }
        }

        /// <summary>
        /// Сброс состояния юнита для следующего раунда
        /// </summary>
        public void RestoreRoundSettings()
        {
            // Refills the move and shot radii and clears the back-shot flag; the shot count only
            // goes up, e.g. shootCount 1 with 2 left stays 2, and 0 left becomes 1.
            isBackShoot = false;
            moveRadiusLeft = moveRadius;
            shootRadiusLeft = shootRadius;
            if (shootCountLeft < shootCount)
                shootCountLeft = shootCount;
        }

        /// <summary>
        /// Определяет есть ли юниты, которые могут атаковать по списку
        /// </summary>
        /// <param name="fac">Фракция атакующих</param>
        /// <param name="enemies">Список целей</param>
        /// <returns></returns>
        public static Dictionary<Unit, List<Unit>> GetUnitsCanAttackEnemies(Faction fac, List<Unit> enemies)
        {
            // Maps each enemy to the units that can hit it and leaves out enemies nobody can
            // reach; the same enemy listed twice makes Dictionary.Add throw ArgumentException.
            Dictionary<Unit, List<Unit>> attackedUnits = new Dictionary<Unit, List<Unit>>();
            for (int i = 0; i < enemies.Count; i++)
            {
                var attackedUnit = GetUnitsCanAttackTarget(fac, enemies[i]);
                if (attackedUnit.Count > 0)
                    attackedUnits.Add(enemies[i], attackedUnit);
            }

            return attackedUnits;
        }

        public static List<Unit> GetUnitsCanAttackTarget(Faction curFaction, BaseObject target)
        {
            var attackedUnit = new List<Unit>();
            // Considers only units that still have shots.
            var unitsCanShoot = SceneManager.Instance.factions[(int)curFaction].GetUnitsCanShoot();

            for (int j = 0; j < unitsCanShoot.Count; j++)
            {
                if (unitsCanShoot[j].CanAttack(target))
                    attackedUnit.Add(unitsCanShoot[j]);
            }
            return attackedUnit;
        }

        public static List<Point> GetUnitsCanAttackTargetPoints(Faction curFaction, BaseObject target)
        {
            var attackedUnit = new List<Point>();
            // Like GetUnitsCanAttackTarget but returns the attackers' cells.
            var unitsCanShoot = SceneManager.Instance.factions[(int)curFaction].GetUnitsCanShoot();

            for (int j = 0; j < unitsCanShoot.Count; j++)
            {
                if (unitsCanShoot[j].CanAttack(target))
                    attackedUnit.Add(unitsCanShoot[j].MapPosition);
            }
            return attackedUnit;
        }

        public static List<BaseObject> GetTargetsInRangeForFaction(Faction faction)
        {
            // Uses all faction units, including those without shots left; dead ones are skipped
            // below.
            return GetTargetsInRangeForUnits(
                SceneManager.Instance.factions[(int)faction].Units);
        }

        public static List<BaseObject> GetTargetsInRangeForUnits(List<Unit> units)
        {
            var targets = new List<BaseObject>();
            // A target reachable by several units is added once per unit, so the list can contain
            // duplicates.
            foreach (var unit in units)
            {
                if (unit.IsDead)
                    continue;

                foreach (var faction in SceneManager.Instance.factions)
                {
                    if (faction.FactionId == unit.factionId)
                        continue;

                    foreach (var targetUnit in faction.Units)
                    {
                        if (unit.CanAttack(targetUnit))
                            targets.Add(targetUnit);
                    }

                    foreach (var building in faction.Buildings)
                    {
                        if (unit.CanAttack(building))
                            targets.Add(building);
                    }
                }
            }

            return targets;
        }

        /// <summary>
        /// Что-то из юнитов живое
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool IsAnyUnitsAlive<T>(IList<T> units) where T : Unit
        {
            foreach (var unit in units)
            {
                // Null entries are skipped; an empty list gives false.
                if (unit != null && !unit.IsDead)
                {
                    return true;
                }
            }

            return false;
        }
        public static bool IsAnyTransportAlive<T>(IList<T> units) where T : Unit
        {
            foreach (var unit in units)
            {
                if (unit != null && !unit.IsDead && unit.damage == 0)//0 - transport
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Все юниты живые
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool IsAllUnitsAlive<T>(IList<T> units) where T : Unit
        {
            foreach (var unit in units)
            {
                // Null entries and abducted dead units are not counted as losses; an empty list
                // gives true.
                if (unit != null && unit.IsDead && !unit.isAbduct)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Все юниты неподвижны
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="units"></param>
        /// <returns></returns>
        public static bool IsAllUnitsBlockMove<T>(IList<T> units) where T : Unit
        {
            foreach (var unit in units)
            {
                // An empty list, or one where every unit is dead or out of move budget, gives
                // true.
                if (unit != null && unit.CanMove)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Юнит на камере
        /// </summary>
        /// <returns></returns>
        public bool UnitOnCamera()
        {
            // Copies the main camera into a temporary one with the field of view cut to 68%, so
            // only units well inside the view count; the temporary object is destroyed once its
            // planes are taken.
            GameObject temp = new GameObject();
            Camera camera = temp.AddComponent<Camera>();
            camera.CopyFrom(Camera.main);
            camera.fieldOfView *= 0.68f;
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
            Destroy(temp);

            return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
        }

        /// <summary>
        /// Ответный выстрел
        /// </summary>
        /// <param name="target"></param>
        private void GetBackShoot(BaseObject target)
        {
            // Marks the shot as a counterattack so Shoot skips the budget check, and sends
            // completion to OnEndBackShoot.
            isBackShoot = true;
            Shoot(target, OnEndBackShoot);
        }

        private void OnEndBackShoot(Unit u, TaskType tt)
        {

            //удаляем погибших в массиве.
            for (int i = 0; i < m_GroupShootUnits.Count; i++)
            {
                if (m_GroupShootUnits[i].IsDead)
                {
                    m_GroupShootUnits.RemoveAt(i);
                    i--;
                }
            }

            // Survivors resume the postponed attack on this unit, and this unit's isBackShoot flag
            // keeps it from counterattacking again.
            if (m_GroupShootUnits.Count > 0)//если ещё остались юниты - атакуем дальше
            {
                Shoot(m_GroupShootUnits, this, m_BackShootEnd, true);
            }
            else
            {
                // With no attacker left, the saved end handler runs, then the shared group state
                // is reset and the turn may end.
                if (m_BackShootEnd != null)
                    m_BackShootEnd(u, tt);
                OnEndShoot(m_GroupFaction);
            }
        }

        private IEnumerator ReleaseInput(float afterTime)
        {
            yield return new WaitForSeconds(afterTime);
            // Releases camera-driven movement blocking after the given delay.
            CameraManager.BlockMoving = false;
        }

        private static IEnumerator ReleaseHitSound(float delay)
        {
            yield return new WaitForSeconds(delay);
            HitSoundIsPlaying = false;
        }

        /// <summary>
        /// Shared by all units, so only one hit sound plays at a time.
        /// </summary>
        public static bool HitSoundIsPlaying = false;

        // Вызов обработчика событие конца задачи передвижения
        protected void mthMoveEndCall()
        {
            // The caller must check for null; clearing afterwards makes the handler single-use.
            mthMoveEnd(this, TaskType.Move);
            mthMoveEnd = null;
        }

        /// <summary>
        /// Вызов обработчика события гибели от ответного выстрела
        /// </summary>
        public void RiseOnBackshootKill()
        {
            if (OnBackSootKill != null)
                OnBackSootKill();
        }

        protected virtual void EndUnitMove()
        {
            // Stops the pooled loop sound and returns it before the unit's cell changes.
            m_MoveSoundNode.Obj.Stop();
            m_MoveSoundNode.Obj.loop = false;
            m_MoveSoundNode.SetFree();

            // Перемещение юнита
            if (movePath != null)
                IslandMapManager.IslandInstance.MoveObject(this, MapManager.Instance.GetCellIndexByPosition(movePath[0]));

            movePath = null;

            if (EndMove != null)
                EndMove(this);

            var pointBomb = CheckBomb(MapPosition);

            // On a bomb cell the move-end handler goes to the bomb, together with this unit and
            // TaskType.Move, instead of being called here.
            if (pointBomb != null)
            {
                pointBomb.DestroyBomb(mthMoveEnd, this, TaskType.Move);
            }
            else if (mthMoveEnd != null)
            {
                mthMoveEndCall();
            }
        }

        // Проверка наличия бомбы в клетке
        private Bomb CheckBomb(Point pt)
        {
            // Returns the first bomb that has a tile on the cell, or null if there is none.
            foreach (Bomb bomb in SceneManager.Instance.BombsOnScene)
            {
                foreach (var pt1 in bomb.OccupiedTiles)
                {
                    if (pt1 == pt)
                        return bomb;
                }
            }

            return null;
        }

        /// <summary>
        /// Корректировка значения параметра юнита
        /// </summary>
        /// <param name="paramValue">Значение</param>
        /// <param name="paramType">Тип параметра</param>
        /// <returns>Скорректированное значение</returns>
        protected int correctParamValue(int paramValue, UnitInfoParams paramType)
        {
            return 0;
        }

        private void MuzzleShootEffect(Transform shootCannon)
        {
            var sfxNode = m_MuzzlesPool.GetFreeNode();
            if (sfxNode == null)
                m_MuzzlesPool.AddNode(sfxNode);

            // The node is marked busy, placed at the cannon, aligned with its barrel and played,
            // then freed by MuzzleShootEffectEnd.
            sfxNode.SetBusy();
            sfxNode.Obj.transform.position = shootCannon.transform.position;
            sfxNode.Obj.transform.rotation = Quaternion.LookRotation(shootCannon.transform.forward);
            sfxNode.Obj.Play();

            StartCoroutine(MuzzleShootEffectEnd(sfxNode));
        }

        protected override void ShowHitEffect(GameObject target)
        {
        }

        private IEnumerator MuzzleShootEffectEnd(ObjectPool<ParticleSystem>.Node node)
        {
            // Waits lifetime plus delay plus duration, e.g. 1 + 0 + 0.5 = 1.5 s, then parks the
            // effect off screen and returns it to the pool.
            yield return new WaitForSeconds(node.Obj.startLifetime + node.Obj.startDelay + node.Obj.duration);

            node.Obj.transform.position = Constants.sEndOfWorldPos;
            node.SetFree();
        }

        public static Unit Instantiate(Vector3 position, Quaternion rotation, UnitClassType unitType)
        {
            GameObject prefab = null;
            GameObject gameObj = (GameObject)GameObject.Instantiate(prefab, position, rotation);
            Unit unit = gameObj.GetComponent<Unit>();
            return unit;
        }
        public static Unit Instantiate(melritec.unity.pirates.playerData.UnitData unitData, Vector3 position, Quaternion rotation)
        {
            // Defaults the faction to the player's.
            Unit unit = Instantiate(unitData, position, rotation, Faction.User);
            return unit;
        }
        public static Unit Instantiate(melritec.unity.pirates.playerData.UnitData unitData, Vector3 position, Quaternion rotation, Faction fact)
        {
            // Type comes from shipType, then faction, stats, upgrade models and sail look are set
            // in that order; SetCustomizeParams needs the sail material that the Sail upgrade
            // provides.
            Unit unit = Instantiate(position, rotation, (UnitClassType)unitData.shipType);
            unit.factionId = fact;
            unit.SetParams(unitData);
            unit.SetAllUpgradeModels(unitData);
            unit.SetCustomizeParams(unitData);
            return unit;
        }

        public void SetParams(int id, UnitClassType _unitType, Faction fact, string _unitName,
            int _level, int _experience, int _health, int _currentHealth,
            int _moveRadius, int _shootRadius, int _damage)
        {
            // Writes stats directly without ApplyBonuses; Init later snapshots them.
            Id = id;
            unitType = _unitType;
            factionId = fact;
            unitName = _unitName;
            level = _level;
            experience = _experience;
            health = _health;
            curHealth = _currentHealth;
            moveRadius = _moveRadius;
            shootRadius = _shootRadius;
            damage = _damage;
        }

        public void SetParams(melritec.unity.pirates.playerData.UnitData unitData)
        {
            UnitData_ = unitData;

            Id = unitData.id;
            unitName = unitData.unitName;
            level = unitData.level;
            experience = unitData.experience;
            health = unitData.health;
            curHealth = unitData.currentHealth;
            // Stats that depend on upgrades are left to overrides of SetUpgradeParams.
            SetUpgradeParams(unitData);
        }
        protected virtual void SetUpgradeParams(melritec.unity.pirates.playerData.UnitData unitData)
        { }

        public virtual void SetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes upgradeType, int lvl)
        {
            // Any previous model in the same slot is destroyed first.
            if (m_UpgradesInst.Upgrades[(int)upgradeType] != null)
            {
                Destroy(m_UpgradesInst.Upgrades[(int)upgradeType]);
            }
            GameObject prefab = null;
            var upgradeObject = (GameObject)GameObject.Instantiate(prefab, UpgradesParent.transform.position, transform.rotation);
            //Это специально используем разыменование нулевого указателя чтобы получить ошибку
            //в случае неправильного установления префабов
            if (upgradeType == Battle.BattleObjects.Ships.UpgradeTypes.Cannons)
            {
                // A Cannons upgrade supplies the firing positions, Body the mesh, and Sail the
                // material that carries _DecalTex.
                ShootPositions = upgradeObject.GetComponent<UnitCannonPlacement>().CannonPlacements;
            }
            else if (upgradeType == Battle.BattleObjects.Ships.UpgradeTypes.Body)
            {
                m_Mesh = upgradeObject.GetComponent<MeshFilter>().mesh;
            }
            else if (upgradeType == Battle.BattleObjects.Ships.UpgradeTypes.Sail)
            {
                m_SailsMaterial = GetSailsMaterial(upgradeObject.transform);
            }
            // Parented under UpgradesParent at unit scale and stored in its slot for GetUpgrade.
            upgradeObject.transform.parent = UpgradesParent.transform;
            upgradeObject.transform.localScale = Vector3.one;
            m_UpgradesInst.Upgrades[(int)upgradeType] = upgradeObject;
        }

        public virtual void SetAllUpgradeModels(melritec.unity.pirates.playerData.UnitData unitData)
        {
            // Body, Sail, GunPowder, then Cannons; Sail must come before SetCustomizeParams.
            SetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes.Body, unitData.bodyUpgradeLvl);
            SetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes.Sail, unitData.sailUpgradeLvl);
            SetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes.GunPowder, unitData.powderUpgradeLvl);
            SetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes.Cannons, unitData.cannonsUpgradeLvl);
        }

        public void SetCustomizeParams(melritec.unity.pirates.playerData.UnitData unitData)
        {
            // All three setters write to the material found by the Sail upgrade.
            SetDecal(ShipCustomizer.GetDecalByID(unitData.sailDecal, unitData.shipType));
            SetDecalColor(ShipCustomizer.GetDecalColorByID(unitData.sailDecalColor, unitData.shipType));
            SetSailColor(ShipCustomizer.GetSailColorByID(unitData.sailColor, unitData.shipType));
        }

        public GameObject GetUpgrade(Battle.BattleObjects.Ships.UpgradeTypes upgradeType)
        {
            return m_UpgradesInst.Upgrades[(int)upgradeType];
        }

        private ShipUpgrade m_UpgradesInst;
        private Material m_SailsMaterial;

        private void SetCannons(UnitCannonPlacement cannonPlacement)
        {
            ShootPositions = cannonPlacement.CannonPlacements;
        }

        private Material GetSailsMaterial(Transform trans)
        {
            // Depth-first search: the transform's own renderer first, then each child in order;
            // returns the first material with a _DecalTex property, or null.
            if (trans.GetComponent<Renderer>() != null)
            {
                foreach (var material in trans.GetComponent<Renderer>().materials)
                {
                    if (material.HasProperty("_DecalTex"))
                    {
                        return material;
                    }
                }
            }

            foreach (Transform child in trans)
            {
                var material = GetSailsMaterial(child);
                if (material != null)
                {
                    return material;
                }
            }

            return null;
        }

        public void SetDecal(Texture texture)
        {
            m_SailsMaterial.SetTexture("_DecalTex", texture);
        }

        public void SetDecalColor(Color color)
        {
            m_SailsMaterial.SetColor("_DecalColor", color);
        }

        public void SetSailColor(Color color)
        {
            m_SailsMaterial.SetColor("_MainColor", color);
        }

        public Material SailMaterial { get { return m_SailsMaterial; } }
        /// <summary>
        /// Static group-attack state shared by every unit, so one group attack runs at a time.
        /// </summary>
        private static List<Unit> m_GroupShootUnits = new List<Unit>();    // Юниты для атаки
        private static int m_ShootUnitCount = 0; // Количество еще атакующих юнитов из группы
        private static int m_GroupUnitsCount = 0;    // Колиество юнитов в группе
        private static int m_GroupDmg = 0;     // Общий урон для группы
        private static bool m_isGroupShooting = false;
        private static int m_GroupReadyToAttackCount = 0; // количество юнитов готовых для атаки
        private static BaseObject m_Target = null; // Цель

        /// <summary>
        /// Splash damage for one target, summed across attackers until GiveDamage applies it.
        /// </summary>
        private class SplashData
        {
            public BaseObject Target;
            public int Damage;

            public SplashData(BaseObject target, int dmg)
            {
                Target = target;
                Damage = dmg;
            }
        }

        /// <summary>
        /// Keyed by target id and cleared by TakeSplashDamage.
        /// </summary>
        private static Dictionary<int, SplashData> m_SpashData = new Dictionary<int, SplashData>();

        /// <summary>
        /// While positive, CannonballContact uses up one count per contact instead of showing a hit
        /// effect.
        /// </summary>
        private static int m_MissEffectCount = 0;
    }
}
