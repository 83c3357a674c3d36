namespace melritec.unity.pirates
{
    [System.Serializable]
    public class RandomCell
    {
        public int X;
        public int Y;
    }
}
