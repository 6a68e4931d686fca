using UnityEngine;

/// <summary>
/// Loads the textures of the texture schedulers under this object, hidden ones too, ahead of their
/// showing, so a scene's wallpaper is ready when it comes into view.
/// </summary>
public class LSTexturePrefetcher : MonoBehaviour
{
	public void Prefetch()
	{
		foreach (var scheduler in this.GetComponentsInChildren<LSTextureScheduler>(true))
		{
			scheduler.Load();
		}
	}
}
