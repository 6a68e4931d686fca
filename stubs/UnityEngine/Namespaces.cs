// Stand-in for the Unity engine: the engine namespaces that the game names in `using` directives without using any of
// their types (UnityEngine.UI, .Events, .Assertions, .SocialPlatforms). Each holds one internal marker so that it exists.
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
