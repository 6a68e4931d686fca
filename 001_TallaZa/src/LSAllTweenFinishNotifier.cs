using System;
using UnityEngine;

/// <summary>
/// Tells when all the tweens on its object and under it have finished: OnFinished fires once each
/// time the last of them stops playing.
/// </summary>
public class LSAllTweenFinishNotifier : MonoBehaviour
{
	public event Action<LSAllTweenFinishNotifier> OnFinished;

	private bool playing = false;

	private void Update()
	{
		bool anyPlaying = false;
		foreach (var tween in this.GetComponentsInChildren<UITweener>())
		{
			if (tween.enabled)
			{
				anyPlaying = true;
				break;
			}
		}

		if (anyPlaying)
		{
			this.playing = true;
		}
		else if (this.playing)
		{
			this.playing = false;
			if (this.OnFinished != null)
			{
				this.OnFinished(this);
			}
		}
	}
}
