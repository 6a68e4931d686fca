/*
 * Wraps an Android Java plugin for Unity code. A lazily created, lock-guarded singleton gets the
 * current activity and its application context from the Unity player, then obtains the plugin
 * object from the plugin class's static instance method. Each public call is forwarded to the Java
 * method with the matching name.
 */
using UnityEngine;

namespace LGLANUnity {
	public class LGLANUnityController {

		public AndroidJavaClass mPlayer;
		public AndroidJavaObject mCurrentActivity;
		public AndroidJavaObject mApplicationContext;
		public AndroidJavaClass mLanUnityPluginClass;
		public AndroidJavaObject mLanUnityPlugin;

		private LGLANUnityController () {
		}

		private static LGLANUnityController instance = null;
		private static readonly object padlock = new object ();

		/// <summary>
		/// The lock makes creation and the first initialize call run once, even when several
		/// threads read Instance together, so callers get an object whose plugin fields are already
		/// set.
		/// </summary>
		public static LGLANUnityController Instance {
			get {
				lock (padlock) {
					if (instance == null) {
						instance = new LGLANUnityController () ;
						instance.initialize ();
					}
					return instance;
				}
			}
		}

		public void initialize (){
			// Runs only while both fields are still null, so later calls, such as the one from the
			// behaviour's Awake, do nothing.
			if (mPlayer == null && mCurrentActivity == null) {
				mPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				mCurrentActivity = mPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

				Debug.Log ("initialize mCurrentActivity() called!!!!!!!!!!!!");
				mApplicationContext = mCurrentActivity.Call<AndroidJavaObject>("getApplicationContext");
				mLanUnityPluginClass = new AndroidJavaClass ("com.lantezo.lanunityplugin.LGLANUnityPlugin");
				// The plugin's static instance method receives the application context, not the
				// activity.
				mLanUnityPlugin = mLanUnityPluginClass.CallStatic<AndroidJavaObject>("instance",mApplicationContext);

				Debug.Log ("initialize mLanUnityPlugin() called!!!!!!!!!!!!");
			}
		}

		public void cleanObject () {
		}

		public void init(string appId, string userId, string phase){
			init_native (appId, userId, phase);
		}

		public void showBoard (string category) {
			showBoard_native (category);
		}

		public void showBoardWithTermsId (string category, string termsId, string title) {
			showBoardWithTermsId_native (category, termsId, title);
		}

		public void init_native(string appId, string userId, string phase){
			// The Java method is found by this name string at run time, so the name and argument
			// list must match the plugin exactly.
			mLanUnityPlugin.Call("init_native", appId, userId, phase);
		}

		public void showBoard_native (string category) {
			mLanUnityPlugin.Call("showBoard_native", category);
		}

		public void showBoardWithTermsId_native(string category, string termsId, string title){
			mLanUnityPlugin.Call("showBoardWithTermsId_native", category, termsId, title);
		}
	}
}
