// Stand-in for the Unity engine's own Java side (com.unity3d.player.UnityPlayer in the Android player): the player's
// activity and UnitySendMessage, reached through AndroidJavaClass like any Java class.
namespace UnityEngine
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    internal static class UnityPlayer
    {
        public static readonly PlayerActivity currentActivity = new PlayerActivity();

        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            AndroidJNIBridge.UnitySendMessage(gameObjectName, methodName, message);
        }
    }

    // The activity the player runs in; it is also its own application context.
    [JavaClass("com.unity3d.player.UnityPlayerActivity")]
    internal sealed class PlayerActivity
    {
        public PlayerActivity getApplicationContext() { return this; }
        public override string ToString() { return "com.unity3d.player.UnityPlayerActivity"; }
    }
}
