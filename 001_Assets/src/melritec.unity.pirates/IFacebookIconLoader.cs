using UnityEngine;

namespace melritec.unity.pirates
{
    public interface IFacebookIconLoader
    {
        void LoadIcon(string playerID, int index);
        void LoadIconCallback(Texture2D texture, int index, string playerID);
        void ClearTextures();
    }
}
