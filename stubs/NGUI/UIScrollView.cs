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
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // Lays the active children out in rows of maxPerLine (one row when 0), left to right, top to bottom.
    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                y++;
            }
        }
    }
}
