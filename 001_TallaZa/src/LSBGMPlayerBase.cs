/*
 * Base component that registers a BGM request with the sound manager, passing its own
 * LoadAudioClip method and priority. It keeps the returned id so Stop can release it, and -1 means
 * not registered.
 */
using UnityEngine;

public abstract class LSBGMPlayerBase : MonoBehaviour
{
	public int priority;
	public bool playOnStart;
	public bool pauseOnDisable;

	int registrationId = -1;
	SoundManager soundManager;

	public bool IsPlaying {
		get { return registrationId >= 0; }
	}

	protected virtual void Awake()
	{
		soundManager = SoundManager.Instance;
	}
	
	public void Play()
	{
		// Awake must have cached the manager first. A Play call while already registered is
		// ignored, so a request is never registered twice.
		if (soundManager == null) return;
		if (registrationId >= 0) {
			// 再度再生リクエスト。
			return;
		}
		
		this.registrationId = soundManager.PlayBGM(LoadAudioClip, priority);
	}
	
	public void Stop()
	{
		if (registrationId < 0) return;
		soundManager.StopBGM(registrationId);
		registrationId = -1;
	}

	protected virtual void Start()
	{
		if (this.playOnStart)
			Play();
	}

	protected virtual void OnDisable()
	{
		if (pauseOnDisable)
			Stop();
	}

	void OnDestroy()
	{
		Stop();
	}

	public abstract AudioClip LoadAudioClip();
}
