/*
 * Singleton that keeps the list of registered time-zone changers and refreshes all of them. In
 * Start it fades every changer to the clock's current zone and subscribes to
 * LSClock.TimeZoneHasChanged. After that, each zone change starts one RefreshGradually coroutine
 * per changer on this object. Changers that register after Start are switched at once instead.
 * Resuming from pause schedules a refresh 0.1 s later, and OnDestroy removes the clock
 * subscription.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageChangerManagerByTimeZone : SE9Singleton<ImageChangerManagerByTimeZone>
{
	private LSClock clock;

	private bool initialized = false;

	// アクティブな全ての要素のリスト
	private List<ImageChangerByTimeZoneBase> changers = new List<ImageChangerByTimeZoneBase>();

	//--------------------------------------------------------------------------
	// UNITY_MESSAGE
	//--------------------------------------------------------------------------
	private void Start()
	{
		clock = SE9Singleton<LSClock>.Instance;

		initialized = true;

		// refresh images first
		Refresh();
		clock.TimeZoneHasChanged += Refresh;
	}

	//--------------------------------------------------------------------------
	// PUBLIC
	//--------------------------------------------------------------------------
	public void RegisterImageChanger(ImageChangerByTimeZoneBase changer)
	{
		changers.Add(changer);
		// Before Start, the Refresh call inside Start covers this changer, so only later
		// registrations are refreshed here.
		if (initialized) {
			changer.RefreshAtOnce();
		}
	}

	public void RemoveImageChanger(ImageChangerByTimeZoneBase changer)
	{
		changers.Remove(changer);
	}

	//--------------------------------------------------------------------------
	// PRIVATE_MESSAGE
	//--------------------------------------------------------------------------
	private void Refresh(object sender = null, LSClockEventArgs clockEventArgs = null)
	{
		// Clock events carry the new zone. The parameterless call leaves it null, so each changer
		// reads the clock itself.
		int? timezoneIndex = null;
		if (clockEventArgs != null) {
			timezoneIndex = clockEventArgs.TimeZoneIndex;
		}
		for (int i = 0, len = changers.Count; i < len; i++) {
			if (timezoneIndex != null) {
				StartCoroutine(changers[i].RefreshGradually(timezoneIndex));
			} else {
				StartCoroutine(changers[i].RefreshGradually());
			}
		}
	}

	private void Refresh()
	{
		Refresh(null, null);
	}

    /// <summary>
    /// アプリケーションが一部でもフォーカスをもったときのみ呼ばれる
    /// </summary>
    /// <param name="paused"></param>
    private void OnApplicationPause(bool paused)
	{
		if (!paused && initialized) {
			Invoke("Refresh", 0.1f);
		}
	}

    /// <summary>
    /// アプリケーションの終了または, シーンを抜ける時に呼ばれる
    /// </summary>
    private void OnDestroy()
	{
		if (clock != null) {
			clock.TimeZoneHasChanged -= Refresh;
		}
	}
}
