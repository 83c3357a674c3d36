// Stand-in for NGUI's UIScrollView, UIDragScrollView, UICenterOnChild and UIGrid (Tasharen NGUI): plain layout, no dragging.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    // Nothing drags the content here, so it is always at its start.
    public void ResetPosition()
    {
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
    // Moves the panel above so that the target sits in the middle of its clip region.
    public void CenterOn(Transform target)
    {
        UIPanel panel = GetComponentInParent<UIPanel>();
        if (panel == null || target == null) return;
        Vector4 r = panel.finalClipRegion;
        Vector3 d = panel.transform.InverseTransformPoint(target.position) - new Vector3(r.x, r.y, 0f);
        d.z = 0f;
        panel.transform.localPosition -= d;
        panel.clipOffset += new Vector2(d.x, d.y);
    }
}

public class UIGrid : MonoBehaviour
{
    // Nothing is drawn, so there is nothing to lay out.
    public void Reposition() { }
}
