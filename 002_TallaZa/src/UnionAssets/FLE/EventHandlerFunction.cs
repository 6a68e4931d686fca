/*
 * Callback type for event handlers that take no arguments.
 */
namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();
}
