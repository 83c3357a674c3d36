namespace TalriNix.SDK.UnitySDK
{
    public class BannerUnityRegion
    {
        public string id;
        public string link;
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
