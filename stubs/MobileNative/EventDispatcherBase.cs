// Stand-in for Stan's Assets' UnionAssets.FLE.EventDispatcherBase: a plain (non-component)
// dispatcher that keeps listeners by event name and calls them with a CEvent on dispatch.
using System.Collections.Generic;

namespace UnionAssets.FLE
{
    public class EventDispatcherBase
    {
        readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            List<DataEventHandlerFunction> list;
            if (!listeners.TryGetValue(eventName, out list))
                listeners[eventName] = list = new List<DataEventHandlerFunction>();
            list.Add(handler);
        }

        public void dispatch(string eventName, object data)
        {
            List<DataEventHandlerFunction> list;
            if (!listeners.TryGetValue(eventName, out list))
                return;
            var e = new CEvent(data);
            foreach (var handler in list.ToArray())
                handler(e);
        }
    }
}
