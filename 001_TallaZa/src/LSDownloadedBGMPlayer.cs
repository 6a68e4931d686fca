/*
 * BGM player whose clip is a downloaded audio entry, loaded as a stream. Ids of zero or below give
 * no clip.
 */
using UnityEngine;

public class LSDownloadedBGMPlayer : LSBGMPlayerBase
{
	public int audioDataID;

	public override AudioClip LoadAudioClip ()
	{
		if (audioDataID <= 0) return null;
		return LSDownloadedAudioManager.Load(audioDataID, true); // stream
	}
}
