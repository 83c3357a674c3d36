/*
 * Holds a battle object's level, maximum and current health and objective flag, plus a table of
 * effects keyed by integer type. Server payloads drive it: TakeDamage and StartNextRound pass each
 * entry of an "actions" array to DoAction, which hands it to the registered effect named by
 * "actionID". Damage clamps health at zero and then calls DestroyTarget, which by default raises
 * OnDestroy. Healing clamps at the maximum. Effects must be registered through AddEffect before an
 * "effect" action names them.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Animations;
using melritec.unity.pirates.Battle.BattleObjects.Effects;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public abstract class BattleObject : BaseObject
    {
        public delegate void ObjectHandler(BattleObject sender);

        public event ObjectHandler OnDestroy;

        private int m_Level;
        public int Level { get { return m_Level; } }

        private int m_Health;
        public int Health { get { return m_Health; } }

        private int m_CurrentHealth;
        public int CurrentHealth { get { return m_CurrentHealth; } }

        private int m_ExpForDestroy;

        private bool m_ObjectiveRequired;
        public bool ObjectiveRequired { get { return m_ObjectiveRequired; } }
        
        private Mesh m_Mesh;
        public Mesh UsingMesh
        {
            get 
            {
                // Caches the mesh of the first MeshFilter found among the children on first
                // access; if none exists, the search repeats on every call.
                if (m_Mesh == null)
                {
                    MeshFilter filter = GetComponentInChildren<MeshFilter>();
                    if (filter != null)
                        m_Mesh = filter.mesh;
                }
                return m_Mesh;
            }
        }

        /// <summary>
        /// Base identity and position are set first; currentHealth is stored as given, without
        /// clamping to health.
        /// </summary>
        public void Init(int id, ObjectTypes objectType, Point mapPt, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq)
        {
            Init(id, objectType, mapPt);
            m_Level = level;
            m_Health = health;
            m_CurrentHealth = currentHealth;
            m_ExpForDestroy = expForDestroy;
            m_ObjectiveRequired = objectiveReq;
        }
        
        public bool IsDestroyed()
        {
            return m_CurrentHealth <= 0;
        }

        public virtual bool CanAttack()
        {
            return true;
        }

        public abstract AnimationManager GetAnimationManager();
        
        public virtual void TakeDamage(ISFSObject damageData)
        {
            // Actions run before damage is read, so their effects apply first; if health is then
            // zero or below, the "damage" key is neither read nor applied.
            if (damageData.ContainsKey("actions"))
            {
                ISFSArray actionList = damageData.GetSFSArray("actions");

                foreach (SFSObject effect in actionList)
                {
                    DoAction(effect);
                }
            }

            if(!IsDestroyed())
            {
                int damage = damageData.GetInt("damage");
                TakeDamage(damage);
            }
        }
        
        protected virtual void TakeDamage(int damage)
        {
            // Example: 30 health and 50 damage leaves 0, while the popup still shows "-50", the
            // raw figure rather than the amount lost.
            m_CurrentHealth = System.Math.Max(m_CurrentHealth - damage, 0);
            
            PopUpTextManager.Instance.Show(
                this.transform.position + Vector3.up * 2.5f,
                this.transform.position + Vector3.up * 8f,
                Vector3.one * 0.5f,
                Vector3.one, "-" + damage, Color.red
            );

            // This check has no guard against repeats, so another call while health is at zero
            // calls DestroyTarget again.
            if (m_CurrentHealth <= 0)
            {
                DestroyTarget();
            }
        }
        public void RestoreHP(int restoreCount)
        {
            // Example: 80 of 100 with 50 restored gives 100.
            m_CurrentHealth = System.Math.Min(m_CurrentHealth + restoreCount, m_Health);
        }

        public virtual void RestoreHP(ISFSObject restoreData)
        {   
            int restorCount = restoreData.GetInt("restoredHP");
            RestoreHP(restorCount);
        }

        public virtual void RestoreRoundSettings(){ }

        public virtual void StartNextRound(ISFSObject data)
        {
            if (data.ContainsKey("actions"))
            {
                ISFSArray actionList = data.GetSFSArray("actions");

                foreach (SFSObject actionObject in actionList)
                {
                    DoAction(actionObject);
                }
            }
        }

        public void AddEffect(int effectType, IObjectEffect effect)
        {
            // Dictionary.Add throws on a duplicate key, so an effect type must be removed before
            // it is added again.
            m_Effects.Add(effectType, effect);
        }

        public IObjectEffect GetEffect(int effectType)
        {
            return m_Effects[effectType];
        }

        public bool HasEffect(int effectType)
        {
            return m_Effects.ContainsKey(effectType);
        }

        /// <summary>
        /// The enum is converted to its integer value, so the enum and int overloads share the same
        /// keys.
        /// </summary>
        public void AddEffect(System.Enum effectType, IObjectEffect effect) { AddEffect(System.Convert.ToInt32(effectType), effect); }

        public bool HasEffect(System.Enum effectType) { return HasEffect(System.Convert.ToInt32(effectType)); }

        public void RemoveEffect(int effectType)
        {
            m_Effects.Remove(effectType);
        }
        
        public virtual void DoEvent(string eventType, ISFSObject data)
        {
            
        }

        protected virtual void DestroyTarget()
        {
            if(OnDestroy!=null)
                OnDestroy(this);
        }

        private Dictionary<int, IObjectEffect> m_Effects = new Dictionary<int,IObjectEffect>();

        /// <summary>
        /// "actionID" is read for every action type, so the payload must contain it even for types
        /// that the switch ignores.
        /// </summary>
        public void DoAction(ISFSObject data)
        {
            string action = data.GetUtfString("actionType");
            int effectType = data.GetInt("actionID");

            switch (action)
            {
                case "effect":
                    {
                        // Unlike "effectEnd", this case does no HasEffect check, so an
                        // unregistered id throws KeyNotFoundException.
                        IObjectEffect effect = GetEffect(effectType);
                        effect.DoAction(this, data);
                    }
                    break;
                case "effectEnd":
                    {
                        if(HasEffect(effectType))
                        {
                            IObjectEffect effect = GetEffect(effectType);
                            // The effect undoes itself first, and only then is it dropped from the
                            // table; unknown ids are skipped silently.
                            effect.RemoveEffect(this, data);
                            RemoveEffect(effectType);
                        }
                    }
                    break;
            }
        }
    }
}
