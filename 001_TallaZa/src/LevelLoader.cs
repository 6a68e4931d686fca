/*
 * Loads the scene at levelIndex, either synchronously or asynchronously, when Load is called or on
 * Start, optionally after a delay in seconds.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour {
	public int levelIndex;
	public bool loadAsync;
	public bool loadOnStart;
	public float delay;


	// Use this for initialization
	void Start ()
	{
		if (loadOnStart)
		{
			// A zero or negative delay loads immediately. Otherwise Invoke finds Load by its name.
			if (delay <= 0)
			{
				Load();
			}
			else
			{
				Invoke("Load", delay);
			}
		}
	}
	
	public void Load()
	{
		if (loadAsync)
		{
			Application.LoadLevelAsync(levelIndex);
		}
		else
		{
			Application.LoadLevel(levelIndex);
		}
	}
}
