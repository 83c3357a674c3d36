// Stand-in for Sfs2X.Core.BaseEvent (SmartFoxServer 2X client): an event's type and parameters.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args;
        }

        public string Type { get; }
        public IDictionary Params { get; }
    }
}
