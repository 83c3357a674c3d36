// Stand-in for NGUI's UIInput (Tasharen NGUI): keeps the typed value, shows it on its label and raises onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public string defaultText;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string m_Value = "";

    public string value
    {
        get { return m_Value; }
        set
        {
            value = value ?? "";
            if (value == m_Value) return;
            m_Value = value;
            if (label != null) label.text = value;
            EventDelegate.Execute(onChange);
        }
    }
}
