/*
 * Sound effect source whose clip is looked up by the subclass's TagId in Container.
 * LoadContainerFromAssetBundle hands this source to the bundle's smart ref. Until Container is
 * non-null, LoadAudioClip logs and returns null.
 */
using UnityEngine;

public abstract class LSAssetBundleSoundEffectSourceBase : LSSoundEffectSourceBase
{
	public abstract int TagId { get; set; }

	public LSAssetBundleSoundContainer Container {
		get;
		set;
	}

	public void LoadContainerFromAssetBundle(AssetBundleData assetBundleData)
	{
		var smartRef = assetBundleData.LoadSmartRef();
		if (smartRef == null) { 
			Debug.LogWarning("Failed to load smart ref."); 
			return;
		}
		smartRef.LoadMainSoundEffectContainer(this);
	}

	public override AudioClip LoadAudioClip ()
	{
		if (Container == null) {
			Debug.Log("SE-Container not yet set.");
			return null;
		}

		return Container.GetAudioClip(TagId);
	}
}
