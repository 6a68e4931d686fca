// Stand-in for the Java side of the LINE LAN SDK plug-in (com.lantezo.lanunityplugin.LGLANUnityPlugin), reached by
// LGLANUnityController: one plug-in object per application context, initialised with the game, the user and the phase.
// The notice/help boards are web pages the SDK shows; here there is no screen, so showing one only logs its category.
using UnityEngine;

namespace JavaSide
{
    [JavaClass("com.lantezo.lanunityplugin.LGLANUnityPlugin")]
    public sealed class LGLANUnityPlugin
    {
        static LGLANUnityPlugin plugin;

        public static LGLANUnityPlugin instance(object applicationContext)
        {
            return plugin ?? (plugin = new LGLANUnityPlugin());
        }

        public void init_native(string appId, string userId, string phase)
        {
            Debug.Log("LAN SDK: initialised for user " + userId + " (" + phase + ")");
        }

        public void showBoard_native(string category)
        {
            Debug.Log("LAN SDK: board " + category + " (no screen here)");
        }

        public void showBoardWithTermsId_native(string category, string termsId, string title)
        {
            Debug.Log("LAN SDK: board " + category + " terms " + termsId + " (no screen here)");
        }
    }
}
