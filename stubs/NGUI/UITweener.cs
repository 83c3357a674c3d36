// Stand-in for NGUI's UITweener, TweenAlpha, TweenScale and TweenColor (Tasharen NGUI): run over time in Update, raise onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop }

    public Style style;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    protected float m_Factor;
    float m_Direction = 1f;

    protected abstract void OnUpdate(float factor);

    public void PlayForward() { Play(1f); }
    public void PlayReverse() { Play(-1f); }

    void Play(float direction)
    {
        m_Direction = direction;
        enabled = true;
    }

    protected void Update()
    {
        m_Factor += (duration > 0f ? Time.deltaTime / duration : 1f) * m_Direction;
        if (style == Style.Loop)
        {
            m_Factor -= Mathf.Floor(m_Factor);
            OnUpdate(m_Factor);
            return;
        }
        m_Factor = Mathf.Clamp01(m_Factor);
        OnUpdate(m_Factor);
        if (m_Factor == (m_Direction > 0f ? 1f : 0f))
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIRect rect = GetComponentInChildren<UIRect>();
        if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha t = go.GetComponent<TweenAlpha>();
        if (t == null) t = go.AddComponent<TweenAlpha>();
        UIRect rect = go.GetComponentInChildren<UIRect>();
        t.from = rect != null ? rect.alpha : alpha;
        t.to = alpha;
        t.duration = duration;
        t.style = Style.Once;
        t.m_Factor = 0f;
        t.PlayForward();
        if (duration <= 0f) t.Update();
        return t;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }
}
