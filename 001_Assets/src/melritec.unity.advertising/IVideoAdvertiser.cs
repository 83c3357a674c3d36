using System;

namespace melritec.unity.advertising
{
    public interface IVideoAdvertiser : IAdvertiser
    {
        event Action DidComplete;

        Action GetDidComplete { get; }
    }
}
