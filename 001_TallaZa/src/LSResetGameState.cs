/*
 * Start coroutine that resets UI, API posting and injected resources. It then waits for downloads
 * to abort and data writes to finish before loading the level.
 */
using TallaZa.Data;
using EVVEVEX;
using System.Collections;
using UnityEngine;

public class LSResetGameState : MonoBehaviour
{
	public LevelLoader levelLoader;

	private IEnumerator Start()
	{
		SE9Singleton<LaunchTimeReporter>.Instance.StartNewSequence();
		SE9UIManager.Reset();
		LSAPIPostLooper.Instance.RequestStop();
		LSInjectableResources.Reset();
		yield return SE9AssetBundleManager.AbortDownloads();
		yield return base.StartCoroutine(SyncDataWriter.WaitFinish().Wait());
		this.levelLoader.Load();
		yield break;
	}
}
