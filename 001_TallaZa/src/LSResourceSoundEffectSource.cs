/*
 * Sound effect source that loads its clip by path through LSInjectableResources each time Play
 * runs.
 */
using UnityEngine;

public class LSResourceSoundEffectSource : LSSoundEffectSourceBase
{
	[SE9ResourcePath(typeof(AudioClip))]
	public string path;
	
	[Tooltip("If true, use LSInjectableResources instead of Resources")]
	public bool usesScheduledResources = true;

	public override AudioClip LoadAudioClip ()
	{
		return LSInjectableResources.Load<AudioClip>(path);
	}
}
