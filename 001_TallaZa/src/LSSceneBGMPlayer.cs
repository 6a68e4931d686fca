/*
 * Scene BGM player that plays only while the game state is Playing, the current scene equals
 * sceneId and the clock's time zone suits the day and night flags. It re-evaluates whenever the
 * time zone, the game state or the scene changes. It subscribes in Start and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;

using TallaZa.Data;

public class LSSceneBGMPlayer : LSResourceBGMPlayer
{
	public scenes_id sceneId;
	public bool playInDaytime = true;
	public bool playInNighttime = true;

	LSClock clock;
	LSGameManager gameManager;

	protected override void Awake ()
	{
		base.Awake ();
		clock = LSClock.Instance;
		gameManager = LSGameManager.Instance;
	}

	protected override void Start ()
	{
		// Handlers are attached before base.Start. A playOnStart Play therefore starts without
		// checking scene or time, until the first event arrives.
		clock.TimeZoneHasChanged += OnTimeZoneHasChanged;
		LSGameManager.OnGameStateChanged += OnGameStateChanged;
		gameManager.OnSceneSwitched += OnSceneSwitched;

		base.Start ();
	}

	void OnTimeZoneHasChanged (object sender, LSClockEventArgs e)
	{
		UpdatePlayingStatus();
	}

	void OnGameStateChanged (LSGameState gameState)
	{
		UpdatePlayingStatus();
	}

	void OnSceneSwitched ()
	{
		UpdatePlayingStatus();
	}

	void UpdatePlayingStatus()
	{
		LSTimeZone currTimeZone = clock.CurrentTimeZone;
		LSGameState gameState = LSGameManager.GameState;
		scenes_id currScene = LSGameManager.CurrentScene;

		if (currTimeZone == null ||
		    gameState != LSGameState.Playing ||
		    currScene != sceneId) {
			Stop();
			return;
		}

		// With both flags set, any non-null time zone plays. With night only, NIGHT and MIDNIGHT
		// play, and with day only, DAYTIME, MORNING and EVENING play. With neither flag set, the
		// player stops.
		if (playInNighttime && playInDaytime) {
			Play();
		} else if (playInNighttime) {
			if (currTimeZone == LSClock.NIGHT || currTimeZone == LSClock.MIDNIGHT) {
				Play();
			} else {
				Stop();
			}
		} else if (playInDaytime) {
			if (currTimeZone == LSClock.DAYTIME ||
			    currTimeZone == LSClock.MORNING ||
			    currTimeZone == LSClock.EVENING) {
				Play();
			} else {
				Stop();
			}
		} else {
			Stop();
		}
	}

	void OnDestroy()
	{
		// Stops the music first, then detaches each handler. The cached clock and game manager are
		// null-checked before use.
		Stop();

		if (clock != null) {
			clock.TimeZoneHasChanged -= OnTimeZoneHasChanged;
		}

		LSGameManager.OnGameStateChanged -= OnGameStateChanged;
		if (gameManager != null) {
			gameManager.OnSceneSwitched -= OnSceneSwitched;
		}
	}
}
