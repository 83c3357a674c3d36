using System;

namespace melritec.unity.advertising.Video
{
    public abstract class VideoAdvertiser : Advertiser, IVideoAdvertiser
    {
        protected VideoAdvertiser(string id) : base(id)
        {
        }

        public abstract event Action DidComplete;

        public abstract Action GetDidComplete { get; }
    }
}
