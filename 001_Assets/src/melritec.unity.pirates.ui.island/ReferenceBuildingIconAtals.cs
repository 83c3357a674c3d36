namespace melritec.unity.pirates.ui.island
{
    [System.Serializable]
    public class ReferenceBuildingIconAtals
    {
    }
}
