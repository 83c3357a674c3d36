/*
 * Serializable record pairing a structure type with its Count and CurCount.
 */
namespace melritec.unity.pirates.island
{
    [System.Serializable]
    public class StructureCount
    {
        public StructureTypes BuildingType;
        public int Count;
        public int CurCount;
    }
}
