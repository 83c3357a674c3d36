using UnityEngine;

namespace melritec.unity.pirates
{
    public static class Constants
    {
        public static readonly Vector3 sOutOfScreen = new Vector3(-10000f, -10000f, -10000f);
        public static readonly Vector3 sEndOfWorldPos = new Vector3(10000f, 10000f, 10000f);
        public static readonly Vector3 sUpDirection = Vector3.forward;
    }
}
