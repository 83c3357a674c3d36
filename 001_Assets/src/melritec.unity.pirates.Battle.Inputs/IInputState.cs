using melritec.unity.pirates.Battle.BattleObjects;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Inputs
{
    public interface IInputState
    {
        void SelectObject(BattleObject obj);
        void UnselectObject();
        void ClickDown(Vector3 point);
        void ClickUp(Vector3 point);
    }
}
