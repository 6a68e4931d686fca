/*
 * Keeps a UI sprite over the current deployment target on every late update, and hides it when the
 * target is off the main camera. Reposition picks the offset entry matching the target's lane
 * type. It maps the offset point through the 3D UI camera to screen space, then into the panel
 * camera's world, and adds a second, panel-side offset.
 */
using System;
using UnityEngine;

public class LSDecoControllButton : MonoBehaviour
{
	[Serializable]
	private class OffsetEntry
	{
		public BuildingLaneType laneType = BuildingLaneType.Building;

		public Vector3 offsetOnTargetTrans = Vector3.zero;

		public Vector3 offsetOnPanelTrans = Vector3.zero;
	}

	[SerializeField]
	private OffsetEntry[] offsets;

	[SerializeField]
	private UISprite sprite;

	private Camera targetCam;

	private Camera panelCam;

	private Transform cachedTrans;

	private LSScrollManager scrollManager;

	public IDeploymentTarget Target { get; set; }

	private void Awake()
	{
		cachedTrans = base.transform;
		scrollManager = LSScrollManager.Instance;
	}

	private void Start()
	{
		targetCam = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UICamera3D")).camera;
		panelCam = UICamera.FindCameraForLayer(LayerMask.NameToLayer("Panel")).camera;
	}

	private void LateUpdate()
	{
		if (Target != null)
		{
			Reposition();
		}
	}

	private void Reposition()
	{
		if (offsets == null)
		{
			Debug.LogWarning("Please set offsets.");
			return;
		}
		OffsetEntry offsetEntry = Array.Find(offsets, (OffsetEntry x) => x.laneType == Target.LaneType);
		if (offsetEntry == null)
		{
			Debug.LogWarning("Missing offset entry for " + Target.LaneType);
			return;
		}
		Transform transform = Target.transform;
		// The visibility test is given half the target's width, SectionWidth times SECTION_WIDTH
		// over two.
		if (scrollManager.IsVisibleOnMainCamera(transform, Target.SectionWidth * LSSectionManager.SECTION_WIDTH / 2f, true))
		{
			sprite.enabled = true;
		}
		else
		{
			sprite.enabled = false;
			return;
		}
		Vector3 position = transform.parent.TransformPoint(transform.localPosition + offsetEntry.offsetOnTargetTrans);
		Vector3 position2 = targetCam.WorldToScreenPoint(position);
		// Keeps the button at least 100 pixels from each side edge; on a 1280-pixel screen x stays
		// between 100 and 1180.
		position2.x = Mathf.Clamp(position2.x, 100f, Screen.width - 100);
		Vector3 position3 = panelCam.ScreenToWorldPoint(position2);
		cachedTrans.localPosition = cachedTrans.parent.InverseTransformPoint(position3) + offsetEntry.offsetOnPanelTrans;
	}

	private void OnDestroy()
	{
		Target = null;
	}
}
