/*
 * Base for one-shot bonuses applied to a ship with server data. Subclasses show their effect and
 * then call base.Use, so OnBonusUse fires after the effect is in place. By default, CanUse rejects
 * destroyed targets.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.BattleObjects.Bonuses
{
    public abstract class BattleBonus
    {
        public delegate void UseBonusHandler(BattleBonus sender,Ship target);
        public event UseBonusHandler OnBonusUse;

        public virtual bool CanUse(BattlePlayer sender, Ship target)
        {
            return !target.IsDestroyed();
        }

        public virtual void Use(Ship target, ISFSObject data)
        {
            if (OnBonusUse != null)
                OnBonusUse(this,target);
        }
        public abstract void ShowEffect(Ship target, ISFSObject data);
    }
}
