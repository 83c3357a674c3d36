// Stand-in for NGUI's UILabel (Tasharen NGUI): keeps its text and text settings; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public int fontSize = 16;
    public Effect effectStyle;
    public Vector2 effectDistance = Vector2.one;
    public Overflow overflowMethod;
    string m_Text = "";

    public string text
    {
        get { return m_Text; }
        set { m_Text = value ?? ""; }
    }
}
