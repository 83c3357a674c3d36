// Stand-in for NGUI's UIRect and UIWidget (Tasharen NGUI): keep alpha, colour, size, depth, pivot and anchors; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public struct AnchorPoint
    {
        public Transform target;
    }

    public AnchorPoint rightAnchor;
    public AnchorPoint bottomAnchor;
    public AnchorPoint topAnchor;

    public abstract float alpha { get; set; }

    public UIRoot root => GetComponentInParent<UIRoot>();

    // The camera that would draw this rect: the one above it in the UI hierarchy, else the main one.
    public Camera anchorCamera
    {
        get
        {
            Camera cam = GetComponentInParent<Camera>();
            return cam != null ? cam : Camera.main;
        }
    }

    public void SetAnchor(Transform t)
    {
        rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
    }

    // Nothing is laid out against the anchors here, so there is nothing to recompute.
    public void ResetAnchors() { }
    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;
    public int width = 100;
    public int height = 100;
    UIDrawCall m_DrawCall;

    public override float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public Vector2 localSize => new Vector2(width, height);

    // Nothing is drawn, so a widget has its draw call as soon as it is asked for.
    public UIDrawCall drawCall => m_DrawCall ?? (m_DrawCall = new UIDrawCall());

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
}
