/*
 * Component form of an effect on a battle object, with a prefab to show. By default, CanUse
 * rejects destroyed targets.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public abstract class BaseEffect : MonoBehaviour
    {
        public GameObject EffectPrefab;

        public abstract void Use(BattleObject target, ISFSObject data);

        public abstract void ShowEffect(BattleObject target, ISFSObject data);

        public virtual bool CanUse( BattlePlayer sender, BattleObject target)
        {
            return !target.IsDestroyed();
        }
    }
}
