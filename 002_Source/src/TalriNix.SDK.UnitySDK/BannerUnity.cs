using System.Collections.Generic;

namespace TalriNix.SDK.UnitySDK
{
    public class BannerUnity
    {
        public string timestamp;
        public string src;
        public string link;
        public string game_id;
        public string baner_id;
        public List<BannerUnityRegion> Regions = new List<BannerUnityRegion>();
    }
}
