// Stand-in for Stan's Assets' UnionAssets.FLE.EventDispatcher: the component form of
// EventDispatcherBase, for popups that live on a GameObject.
using UnityEngine;

namespace UnionAssets.FLE
{
    public class EventDispatcher : MonoBehaviour
    {
        readonly EventDispatcherBase dispatcher = new EventDispatcherBase();

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            dispatcher.addEventListener(eventName, handler);
        }

        public void dispatch(string eventName, object data)
        {
            dispatcher.dispatch(eventName, data);
        }
    }
}
