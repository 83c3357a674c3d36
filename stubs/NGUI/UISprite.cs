// Stand-in for NGUI's UISprite, UITexture and UIAtlas (Tasharen NGUI): keep what is set; nothing is drawn.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    // An atlas here holds no sprite sizes, so the widget keeps its dimensions.
    public void MakePixelPerfect()
    {
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}
