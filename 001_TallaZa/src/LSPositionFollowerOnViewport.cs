using UnityEngine;

/// <summary>
/// Keeps a UI object over a world object: every frame it goes to the point of the UI camera's view
/// where followTo shows in the camera that draws followTo.
/// </summary>
public class LSPositionFollowerOnViewport : MonoBehaviour
{
	public Transform followTo;

	private void LateUpdate()
	{
		if (this.followTo == null)
		{
			return;
		}
		var worldCamera = NGUITools.FindCameraForLayer(this.followTo.gameObject.layer);
		var uiCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
		if (worldCamera == null || uiCamera == null)
		{
			return;
		}
		var position = uiCamera.ViewportToWorldPoint(worldCamera.WorldToViewportPoint(this.followTo.position));
		position.z = this.transform.position.z;
		this.transform.position = position;
	}
}
