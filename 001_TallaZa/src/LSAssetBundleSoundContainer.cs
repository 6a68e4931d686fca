/*
 * Maps integer tag ids to audio clips stored on a serialized asset, and plays a found clip through
 * the sound manager as a sound effect.
 */
using UnityEngine;

public class LSAssetBundleSoundContainer : ScriptableObject
{
	[SerializeField]
	string tagEnumTypeName;

	[SerializeField]
	Entry[] entries;

	[System.Serializable]
	class Entry
	{
		public int tagId;
		public AudioClip audioClip;
	}

	public AudioClip GetAudioClip(int tagId)
	{
		if (entries == null) { return null; }

		// The linear scan returns the first entry with a matching tag, so later duplicates are
		// never reached. An unknown id gives null.
		for (int i = 0; i < entries.Length; i++) {
			var entry = entries[i];
			if (entry.tagId == tagId) {
				return entry.audioClip;
			}
		}
		return null;
	}

	public void Play(int tagId)
	{
		var audioClip = GetAudioClip(tagId);
		if (audioClip == null) {
			Debug.LogWarning("Audio Clip with specified tag id " + tagId + " not found.");
			return;
		}
		SoundManager.Instance.PlaySe(audioClip);
	}
}
