/*
 * Empty abstract MonoBehaviour base that info components such as PlayerInfoButton derive from.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ConstructionItems;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates
{
    public abstract class ObjectInfo : MonoBehaviour 
    {
    }
}
