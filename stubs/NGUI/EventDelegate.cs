// Stand-in for NGUI's EventDelegate (Tasharen NGUI): a callback kept in a list and raised by Execute.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_Callback;

    public EventDelegate(Callback call)
    {
        m_Callback = call;
    }

    public void Execute()
    {
        if (m_Callback != null) m_Callback();
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (!list.Exists(d => d.m_Callback == callback)) list.Add(new EventDelegate(callback));
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}
