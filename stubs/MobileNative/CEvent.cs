// Stand-in for Stan's Assets' UnionAssets.FLE.CEvent: the event a dispatcher hands to its
// listeners, carrying the dispatched data.
namespace UnionAssets.FLE
{
    public class CEvent
    {
        public readonly object data;

        public CEvent(object data)
        {
            this.data = data;
        }
    }
}
