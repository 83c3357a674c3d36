// Stand-in for NGUI's NGUITools and NGUIText (Tasharen NGUI): child creation and a plain text measure.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}

public static class NGUIText
{
    public static int fontSize = 16;

    // Every glyph is taken as half the font size wide.
    public static Vector2 CalculatePrintedSize(string text)
    {
        return new Vector2((text ?? "").Length * fontSize * 0.5f, fontSize);
    }
}
