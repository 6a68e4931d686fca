/*
 * Walks a resident to a point picked by the player. Trips of four or more sections use lane2 and
 * shorter ones lane1. Off that lane, the resident heads to the chosen lane one section past the
 * start. On the lane, it goes straight along x toward the target section. Within one section of
 * the target, it heads directly to the exact target point. Arrival is within one unit of that
 * point, with no action.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（押された場所まで移動する目的）.
/// </summary>
public class ResidentStrollingToSpecifiedPointAim : CharacterMovingAim {
	private Vector3 startPoint;
	private Vector3 targetPoint;
			
	/// <summary>
	/// Converts the section and lane into a local position and defers to the other constructor.
	/// </summary>
	public ResidentStrollingToSpecifiedPointAim (ICharacter resident, float section, Lane lane) : this (resident,
		LSMoveObjectUtil.CalcSectionLanePosition (section, lane))
	{
	}
		
	public ResidentStrollingToSpecifiedPointAim (ICharacter resident, Vector3 targetPoint) : base (resident)
	{
		// The start is captured once, so the lane choice and the entry waypoint stay fixed for the
		// whole trip.
		this.startPoint = transform.localPosition;
		this.targetPoint = targetPoint;
	}
		
	private float TargetSection {
		get {
			return LSMoveObjectUtil.ConvertXPositionToSectionNumber(this.targetPoint.x);
		}
	}
		
	private float StartSection {
		get {
			return LSMoveObjectUtil.ConvertXPositionToSectionNumber(this.startPoint.x);
		}
	}

	private bool IsNearTarget {
		get {
			return Mathf.Abs (CurrentSection - TargetSection) <= 1.0f;
		}
	}
		
	private bool IsNearStartPoint {
		get {
			return Mathf.Abs (CurrentSection - StartSection) <= 1.0f;
		}
	}
		
    private int TargetDirection {
    	get {
    		// Mathf.Sign returns 1 for zero, so a target at the start x counts as lying to the
    		// right.
    		return (int)Mathf.Sign (this.targetPoint.x - this.startPoint.x);
    	}
    }

    private Lane LaneToUse {
        get {
            // For example, a start at section 2 and a target at 7 are 5 apart, so lane2 is used; a
            // target at 4 gives lane1.
            return Mathf.Abs(StartSection - TargetSection) >= 4f ? Lane.lane2 : Lane.lane1;
        }
    }

    private float LaneZPositionToUse {
    	get {
    		return LSMoveObjectUtil.ConvertLaneToZPosition (LaneToUse);
    	}
    }
    
	public override Vector3 NextTargetPoint {
		get {
			if (IsNearTarget)
				return this.targetPoint;
			
			var currentPos = this.transform.localPosition;
			
			// Depth within 0.1 counts as being on the lane. Until then the target is one section
			// along on the lane, so the lane change happens diagonally over the first section.
			if (Mathf.Abs (currentPos.z - LaneZPositionToUse) > 0.1f) {
				return LSMoveObjectUtil.CalcSectionLanePosition (this.StartSection + TargetDirection, LaneToUse);
			}
			var nextX = LSMoveObjectUtil.ConvertSectionNumberToXPosition (this.TargetSection);
			// The current height and depth are kept, so this leg moves only along x.
			return new Vector3 (nextX, this.transform.localPosition.y, this.transform.localPosition.z);
		}
	}
				
	public override bool IsArrived {
		get {
			return Vector3.Distance (targetPoint, this.transform.localPosition) <= 1f;
		}
	}
		
	public override bool IsCancelled {
		get {
			return false;
		}
	}
		
	public override bool RequiresDash {
		get {
			return false;
		}
	}

	public override IEnumerator DoTargetAction ()
	{
		yield break;
	}
}
