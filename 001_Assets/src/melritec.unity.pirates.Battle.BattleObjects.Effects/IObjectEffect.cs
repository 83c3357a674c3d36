using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
    public interface IObjectEffect
    {
        void DoAction(BattleObject target, ISFSObject data);
        void RemoveEffect(BattleObject target, ISFSObject data);
    }
}
