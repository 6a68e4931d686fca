using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a visitor in a straight line off the street, to a point fixed when the aim is built, and
/// counts it as arrived within one unit of that point.
/// </summary>
public class VehicleVisitorLeavingAim : CharacterMovingAim
{
	private Vector3 targetPoint;

	public VehicleVisitorLeavingAim(GameObject characterGO)
		: base(characterGO)
	{
		LSSectionManager instance = SE9Singleton<LSSectionManager>.Instance;
		// A visitor at section 3.5 leaves ten sections past the last section, and one at section 0
		// or lower leaves ten sections before the first.
		int exitSection = ((!(CurrentSection > 0f)) ? (instance.MinimumSectionNumber - 10) : (instance.MaxSectionNumber + 10));
		// Only x changes, so the visitor keeps its current height and depth.
		targetPoint = new Vector3(LSMoveObjectUtil.ConvertSectionNumberToXPosition(exitSection), base.transform.localPosition.y, base.transform.localPosition.z);
	}

	public override Vector3 NextTargetPoint
	{
		get
		{
			return targetPoint;
		}
	}

	public override IEnumerator DoTargetAction()
	{
		yield break;
	}

	public override bool IsArrived
	{
		get
		{
			return Vector3.Distance(base.transform.localPosition, targetPoint) <= 1f;
		}
	}

	public override bool IsCancelled
	{
		get
		{
			return false;
		}
	}

	public override bool RequiresDash
	{
		get
		{
			return false;
		}
	}
}
