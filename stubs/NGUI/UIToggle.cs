// Stand-in for NGUI's UIToggle (Tasharen NGUI): keeps its state, switches off the others of its group, raises onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> s_Enabled = new List<UIToggle>();

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool m_Value;

    public bool value
    {
        get { return m_Value; }
        set
        {
            if (value == m_Value) return;
            if (value && group != 0)
                foreach (UIToggle t in s_Enabled.ToArray())
                    if (t != this && t.group == group) t.value = false;
            m_Value = value;
            EventDelegate.Execute(onChange);
        }
    }

    void OnEnable() { s_Enabled.Add(this); }
    void OnDisable() { s_Enabled.Remove(this); }
}
