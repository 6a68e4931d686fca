// Stand-in for the Unity engine (UnityEngine): this file only keeps the project non-empty until the engine types land.
namespace UnityEngine
{
}
