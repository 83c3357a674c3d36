namespace melritec.unity.pirates.island
{
    [System.Serializable]
    public class UnpassablePoints
    {
        public int X;
        public int Y;
    }
}
