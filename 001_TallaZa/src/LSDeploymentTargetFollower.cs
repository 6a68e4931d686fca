/*
 * Moves this object on every late update so that it tracks a point on a deployment target,
 * projected from the 3D UI camera into the camera that renders this object's layer. SetTarget must
 * be called first. It also caches any PresentBoxController under the target, and GetTargetHeight
 * checks that box before the target's own shape. The height chosen per lane type decides where on
 * the target the point sits, and the anchor setting picks its left side, right side or top.
 */
using UnityEngine;

public class LSDeploymentTargetFollower : MonoBehaviour
{
	private enum Anchor
	{
		Left,
		Top,
		Right
	}

	/// <summary>
	/// Fallback heights used when no sprite mesh or animation height can be measured.
	/// </summary>
	private const float INVISIBLE_BUILDING_HEIGHT = 500f;

	private const float INVISIBLE_PIN_HEIGHT = 200f;

	private const float FLOOR_HEIGHT = 0f;

	private const float WALLPAPER_HEIGHT = 1565f;

	private PresentBoxController targetPresentBoxController;

	private Camera targetCam;

	private Camera myCam;

	private Transform cachedTrans;

	[SerializeField]
	private Anchor anchor = Anchor.Top;

	public IDeploymentTarget Target { get; private set; }

	public void SetTarget(IDeploymentTarget target)
	{
		Target = target;
		targetPresentBoxController = target.transform.GetComponentInChildren<PresentBoxController>();
	}

	private void Awake()
	{
		cachedTrans = base.transform;
	}

	private void Start()
	{
		targetCam = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UICamera3D")).camera;
		myCam = UICamera.FindCameraForLayer(base.gameObject.layer).camera;
	}

	private void LateUpdate()
	{
		if (Target != null && Target.transform != null)
		{
			Reposition();
		}
	}

	private void Reposition()
	{
		Transform transform = Target.transform;
		float targetHeight = GetTargetHeight();
		// Starts from the vertical middle of the target.
		Vector3 vector = transform.localPosition + Vector3.up * targetHeight / 2f;
		if (anchor == Anchor.Left)
		{
			vector += Vector3.left * (float)Target.SectionWidth * LSSectionManager.SECTION_WIDTH / 2f;
		}
		else if (anchor == Anchor.Right)
		{
			vector += Vector3.right * (float)Target.SectionWidth * LSSectionManager.SECTION_WIDTH / 2f;
		}
		else if (anchor == Anchor.Top)
		{
			// A second half-height reaches the top: with height 500, the point ends 500 above the
			// target's local position. Left and Right stay at mid-height and move half the width
			// sideways.
			vector += Vector3.up * targetHeight / 2f;
		}
		Vector3 position = transform.parent.TransformPoint(vector);
		Vector3 position2 = targetCam.WorldToScreenPoint(position);
		Vector3 position3 = myCam.ScreenToWorldPoint(position2);
		Vector3 localPosition = cachedTrans.localPosition;
		float z = localPosition.z;
		localPosition = cachedTrans.parent.InverseTransformPoint(position3);
		// Only x and y follow the target; the object keeps its own z.
		localPosition.z = z;
		cachedTrans.localPosition = localPosition;
	}

	private void OnDestroy()
	{
		Target = null;
	}

	private float GetTargetHeight()
	{
		switch (Target.LaneType)
		{
		case BuildingLaneType.Building:
			// A present box under a building takes the place of the building's own height.
			if (targetPresentBoxController != null)
			{
				return GetPresentBoxHeight(targetPresentBoxController, INVISIBLE_BUILDING_HEIGHT);
			}
			if (Target is BuildingController)
			{
				return GetBuildingHeight((BuildingController)Target);
			}
			if (Target is BuildingRangeSelectionController)
			{
				return GetBuildingRangeSelectionHeight((BuildingRangeSelectionController)Target);
			}
			// Building targets of any other type leave the switch and reach the exception below.
			break;
		case BuildingLaneType.Road:
			return FLOOR_HEIGHT;
		case BuildingLaneType.Wallpaper:
			return WALLPAPER_HEIGHT;
		case BuildingLaneType.Pin:
			if (targetPresentBoxController != null && targetPresentBoxController.isActiveAndEnabled)
			{
				float y;
				// The animation height is scaled by the box's scaleAdjust.y, as in
				// GetPresentBoxHeight.
				return targetPresentBoxController.TryGetAnimationHeight(out y) ? (y * targetPresentBoxController.scaleAdjust.y) : INVISIBLE_PIN_HEIGHT;
			}
			float y2;
			return ((PinController)Target).TryGetAnimationHeight(out y2) ? y2 : INVISIBLE_PIN_HEIGHT;
		}
		throw new System.NotSupportedException("Not Supported Type: " + Target.LaneType);
	}

	private float GetBuildingHeight(BuildingController target)
	{
		BuildingSpriteBase sprite = target.Sprite;
		if (sprite == null)
		{
			return INVISIBLE_BUILDING_HEIGHT;
		}
		Mesh spriteMesh = sprite.GetSpriteMesh();
		return (!(spriteMesh == null)) ? spriteMesh.bounds.size.y : INVISIBLE_BUILDING_HEIGHT;
	}

	private float GetBuildingRangeSelectionHeight(BuildingRangeSelectionController target)
	{
		return target.Height;
	}

	private float GetPresentBoxHeight(PresentBoxController presentBoxController, float fallback)
	{
		float y2;
		if (presentBoxController.TryGetAnimationHeight(out y2))
		{
			return y2 * presentBoxController.scaleAdjust.y;
		}
		return fallback;
	}
}
