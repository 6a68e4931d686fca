/*
 * BGM player that loads its clip from Resources at path each time LoadAudioClip is called.
 */
using UnityEngine;

public class LSResourceBGMPlayer : LSBGMPlayerBase
{
	[SE9ResourcePath(typeof(AudioClip))]
	public string path;

	public override AudioClip LoadAudioClip ()
	{
		return Resources.Load<AudioClip>(path);
	}
}
