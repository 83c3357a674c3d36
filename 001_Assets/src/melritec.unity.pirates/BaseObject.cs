using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates {
    /// <summary>
    /// Base for map objects. It caches its components in Awake and holds health, the round damage
    /// effect and the death event.
    /// </summary>
    public abstract class BaseObject : MonoBehaviour {
        public delegate void DeathDelegate(BaseObject obj);

        // event
        public event DeathDelegate onDeath;

        // object id
        public int Id;
        // object type
        public ObjectType objType;
        // faction
        public Faction factionId = Faction.AI;

        public Point MapPosition;
        public UnitMoveType MoveType;
        public UnitShootType ShootType;

        public ObstacleType ObstacleKind;

        // health
        public int health = 200;

        // current health
        protected int curHealth;

        //a round damage object for calculating visual effect and etc. placed in here.
        //most of objects :)
        protected RoundDamage m_DamagingObj;

        // transform of the object
        protected Transform m_Transform;

        // object renderer
        protected Renderer m_Renderer;

        // object mesh
        protected Mesh m_Mesh;

        protected HealthBarController healthController;

        protected bool m_IsMiss = false;

        /// <summary>
        /// Display attack effect
        /// </summary>
        /// <param name="target">target to place effect</param>
        protected abstract void ShowHitEffect(GameObject target);


        /// <summary>
        /// Gets the transform.
        /// </summary>
        public new Transform transform {
            get {
                return m_Transform;
            }
        }

        /// <summary>
        /// Gets the renderer.
        /// </summary>
        public new Renderer renderer {
            get {
                return m_Renderer;
            }
        }

        /// <summary>
        /// Gets the mesh.
        /// </summary>
        public Mesh mesh {
            get {
                return m_Mesh;
            }
        }

        /// <summary>
        /// Get currentHealth
        /// </summary>
        public int CurHealth {
            get {
                return curHealth;
            }
        }

        /// <summary>
        /// try to find a round damage object
        /// if does not exist return null
        /// </summary>
        public RoundDamage DamagingObject {
            get {
                return m_DamagingObj;
            }
        }

        // health bar controller
        public HealthBarController HealthBarCntr {
            get {
                return healthController;
            }
        }

        public bool IsMiss {
            get {
                return m_IsMiss;
            }
            set {
                m_IsMiss = value;
            }
        }

        //before awake
        protected virtual void Awake() {
            m_Transform = gameObject.transform;
            m_Renderer = gameObject.GetComponent<Renderer>();
            MeshFilter mF = GetComponentInChildren<MeshFilter>();

            if (mF != null) {
                m_Mesh = mF.mesh;
            }
        }

        /// <summary>
        /// Raises the event once and then drops every subscriber, so later calls do nothing.
        /// </summary>
        public void RiseOnDeath() {
            if (onDeath != null) {
                onDeath(this);
                onDeath = null;
            }
        }

        //on death
        public virtual void OnDeath() {
        }

        public void ShowPopUpText(string text, Color color) {
            ShowPopUpText(text, color, 0);
        }

        public void ShowPopUpText(string text, Color color, float height) {
            // Guards against being called before Awake has cached the transform.
            if (transform != null) {
                Vector3 pos = transform.position;
                pos.y += height + GetPopUpTextOffset();

                PopUpText.Show(pos, text, color);
            }
        }

        public virtual float GetPopUpTextOffset() {
            return 0;
        }

        /// <summary>
        /// Unlike ShowPopUpText, this skips the null check and GetPopUpTextOffset.
        /// </summary>
        public virtual void ShowGroupAttackedPopUp(string text, Color color, float height) {
            Vector3 pos = transform.position;
            pos.y += height;

            PopUpText.Show(pos, text, color);
        }

        /// <summary>
        /// when detected touch or click
        /// </summary>
        /// <param name="state"> state.</param>
        public virtual void Select(bool state) {
            //implement in other class
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseObject"/> lock unit.
        /// Base property is false. But derived classes change this state.
        /// </summary>
        /// <value><c>true</c> if lock unit; otherwise, <c>false</c>.</value>
        public virtual bool LockUnit {
            get {
                return false;
            }
            set { }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enemy for local unit.
        /// </summary>
        /// <value><c>true</c> if this instance is enemy; otherwise, <c>false</c>.</value>
        public bool IsEnemy {
            // Every faction other than User counts as enemy, including the default AI.
            get {
                return factionId != Faction.User;
            }
        }



        /// <summary>
        /// Gets a value indicating whether this instance is dead.
        /// </summary>
        /// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
        public virtual bool IsDead {
            get {
                // Zero or negative health both count as dead.
                return curHealth <= 0;
            }
        }
        
        /// <summary>
        /// Implement taking damage action.
        /// </summary>
        /// <param name="damage">Damage.</param>
        public virtual void TakeDamage(int damage) {
        }

        public virtual void TakeDamage(int damage, bool restore) { }
        
        public virtual bool MissAttack() {
            return false;
        }

        /// <summary>
        /// healthController must be assigned by a derived class before this is called.
        /// </summary>
        public void RestoreHP() {
            curHealth = health;
            healthController.updateHealth();
        }

        public void RestoreHP(int curHealthState) {
            curHealth = curHealthState;
            healthController.updateHealth();
        }

        public bool HaveRoundDamage {
            get {
                return m_DamagingObj != null;
            }
        }

        public bool HaveRoundDamageType(RoundDamage.DamageType damageType) {
            return m_DamagingObj != null && m_DamagingObj.DamageObjType == damageType ;
        }
        
        public void SetRoundDamage(GameObject prefab) {
            SetRoundDamage(prefab, false);
        }
        
        /// <summary>
        /// Only one round damage effect exists at a time, and a call is ignored while one is
        /// present. The prefab must carry a RoundDamage component. Parenting the effect to this
        /// transform makes it follow the object.
        /// </summary>
        public void SetRoundDamage(GameObject prefab, bool silent) {
            if (!HaveRoundDamage) {
                GameObject objIns = Instantiate(prefab, transform.position, prefab.transform.rotation) as GameObject;
                m_DamagingObj = objIns.GetComponent<RoundDamage>();
                m_DamagingObj.transform.parent = transform;
                //don't play the sound
                if (!silent) {
                    m_DamagingObj.AssignObject();
                }
            }
        }
        
        //remove round damage effect and release it
        public void RemoveRoundDamage() {
            if (m_DamagingObj != null) {
                //stop sound
                m_DamagingObj.StopDamageSound();
                
                m_DamagingObj.GetComponent<ParticleSystem>().Stop();

                // Emission stops first, and destruction waits startLifetime, so particles already
                // emitted finish before the effect is removed.
                Destroy(m_DamagingObj.gameObject, m_DamagingObj.GetComponent<ParticleSystem>().startLifetime);

                m_DamagingObj = null;
            }
        }

        /// <summary>
        /// The base does nothing. Derived classes reset their per-round state here.
        /// </summary>
        public virtual void StartNextRound() { }

        public virtual void ShowPossibleDmg(List<BaseObject> attackers) {
            int dmg = 0;
            foreach (BaseObject attacker in attackers) {
                Unit unit = attacker as Unit;
            }
            HealthBarCntr.ShowPossibleDemage(dmg, CurHealth);
        }

        public virtual void ClearPossibleDmg() {
            healthController.HidePossibleDmg();
        }

    }
}
