/*
 * Base sound effect component. Play asks the subclass for a clip and sends it, with this volume,
 * to the sound manager cached in Awake. It does nothing without a manager and warns when no clip
 * loads.
 */
using UnityEngine;

public abstract class LSSoundEffectSourceBase : MonoBehaviour
{
	public float volume = 1;

	SoundManager soundManager;

	protected virtual void Awake()
	{
		soundManager = SoundManager.Instance;
	}

	public virtual void Play()
	{
		if (soundManager == null) return;

		AudioClip audio = LoadAudioClip();
		if (audio == null) {
			Debug.LogWarning("Failed to load audio clip.");
			return;
		}
		soundManager.PlaySe(audio, this.volume);
	}

	public abstract AudioClip LoadAudioClip();
}
