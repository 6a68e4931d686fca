/*
 * Generic lazy singleton for API components. The first Instance read reuses any T already in the
 * scene. Otherwise it adds T to a shared GameObject named by APIUtil.GAME_OBJECT_NAME, creating
 * that object if it is absent.
 */
using UnityEngine;
using EVVEVEX;
using EVVEVEX.Promise;

public class APISingletonModel<T> : ParentAPI where T : ParentAPI
{
	private static T mInstance;
	
	public static T Instance
	{
		get
		{
			if (APISingletonModel<T>.mInstance == null)
				APISingletonModel<T>.mInstance = FindObjectOfType(typeof(T)) as T;

			if (APISingletonModel<T>.mInstance == null)
			{
				GameObject singleton = GameObject.Find(APIUtil.GAME_OBJECT_NAME);
				if (singleton == null)
				{
					singleton = new GameObject(APIUtil.GAME_OBJECT_NAME);
				}
				APISingletonModel<T>.mInstance = singleton.AddComponent<T>();
			}
			return APISingletonModel<T>.mInstance;
		}
	}
	
	void OnApplicationQuit () {
		Destroy(mInstance);	
	}
}
