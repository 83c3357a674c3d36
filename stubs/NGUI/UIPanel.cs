// Stand-in for NGUI's UIPanel, UIDrawCall, UIRoot, UIAnchor and UICamera (Tasharen NGUI): keep what is set; nothing is drawn.
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public int renderQueue = 3000;
}

public class UIPanel : UIRect
{
    float m_Alpha = 1f;
    public int depth;
    public UIDrawCall.Clipping clipping;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    public override float alpha
    {
        get { return m_Alpha; }
        set { m_Alpha = value; }
    }

    public Vector4 clipRange
    {
        get { return baseClipRegion; }
        set { baseClipRegion = value; }
    }

    public Vector4 finalClipRegion =>
        new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);

    // Nothing is drawn, so a frame has no geometry to rebuild.
    public void Update() { }

    public Vector2 GetViewSize()
    {
        if (clipping != UIDrawCall.Clipping.None) return new Vector2(baseClipRegion.z, baseClipRegion.w);
        return new Vector2(Screen.width, Screen.height);
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;

    // Nothing is drawn, so there is no screen side to stick to.
    public void Awake() { }
    public void Start() { }
    public void Update() { }
}

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;

    void Awake()
    {
        currentCamera = GetComponent<Camera>();
    }
}
