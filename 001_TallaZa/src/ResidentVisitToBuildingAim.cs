/*
 * Takes a resident to a building and uses it there. Targets four or more sections away use lane2
 * and nearer ones lane1, with waypoints one section ahead toward the target. Within one section,
 * the target becomes the building front on lane0. A vitality roll fixes whether the resident runs
 * and whether it may rest at waypoints; forceDash pins it at 100. On arrival it stands in the wait
 * motion, shops if the building is a shop and plays if it is playable.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（任意の施設へ行く目的）.
/// </summary>
public class ResidentVisitToBuildingAim : CharacterMovingAim {
	PlayerBuilding target;
	GameObject targetGO;
	Vector3 targetPoint;
	int vital;
	float restUntil;
	Lane lane;
	
	public ResidentVisitToBuildingAim (PlayerCharacter resident, PlayerBuilding target, bool forceDash = false) : base(resident)
	{
		this.target = target;
		targetGO = target.BuildingObject;
		if (LSMoveObjectUtil.GetSectionDistance (gameObject, targetGO) >= 4)
			lane = Lane.lane2;
		else
			lane = Lane.lane1;
		
		targetPoint = CalcNextTargetPoint ();
		
		if (forceDash) {
			vital = 100;
		} else {
			// Integer Random.Range gives 1 to 100, so without forceDash 41 of the 100 values reach
			// the dash threshold of 60.
			vital = Random.Range(1, 101);
		}
	}
	
	public PlayerBuilding Target {
		get {
			return this.target;
		}
	}
	
	Vector3 FrontOfTarget {
		get {
			return LSMoveObjectUtil.CalcFrontLocalPositionOfBuilding (targetGO, Lane.lane0);
		}
	}
	
	bool IsNearTarget {
		get {
			var targetSection = LSMoveObjectUtil.CalcSectionNumberOf (targetGO);
			return Mathf.Abs (CurrentSection - targetSection) <= 1.0f;
		}
	}
	
	public override Vector3 NextTargetPoint {
		get {
			if (Time.time <= restUntil) {
				return this.transform.localPosition;
			}
			
			if (IsNearTarget) {
				return FrontOfTarget;
			}
			
			if (Vector3.Distance (transform.localPosition, targetPoint) <= 1.0f) {
				targetPoint = CalcNextTargetPoint ();
				// Resting is skipped once near the target. Otherwise a resident with vital 20 or
				// less pauses two seconds with a 20% chance per waypoint.
				if (!IsNearTarget && vital <= 20 && Random.value <= 0.2f)
					restUntil = Time.time + 2.0f;
			}
			return targetPoint;
		}
	}
	
	Vector3 CalcNextTargetPoint ()
	{
		var targetSection = LSMoveObjectUtil.CalcSectionNumberOf (targetGO);
		// For example, at section 6.5 with the target at 10, the next waypoint is section 7.5 on
		// the chosen lane.
		var nextSection = CurrentSection + (int)Mathf.Sign (targetSection - CurrentSection);
				
		return LSMoveObjectUtil.CalcSectionLanePosition (nextSection, lane);
	}
	
	public override IEnumerator DoTargetAction ()
	{
		var sprite = gameObject.GetComponent<CharacterSprite> ();
		sprite.SetBaseMotion (CharacterMotionType.Wait);
		sprite.SetSpeed (1.0f);
		
		var playableBuilding = targetGO.GetComponent (typeof(IPlayableBuilding)) as IPlayableBuilding;
		// A playable building that cannot be played ends the action at once, before any shopping.
		if (playableBuilding != null && ! playableBuilding.CanPlay) {
			yield break;
		}
		
		// A building that is both a shop and playable gets both, shopping first.
		if (target is PlayerShopBuilding) {
			var shopper = gameObject.GetComponent<ShopperBase>();
			yield return shopper.DoShopping (target as PlayerShopBuilding);
		}
		
		if (playableBuilding != null)
		{
			yield return sprite.StartCoroutine (playableBuilding.PlayBy (resident));
		}
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (FrontOfTarget, transform.localPosition) <= 1.0f;
		}
	}

	public override bool IsCancelled {
		get {
			// Cancels once the target building object has been destroyed.
			return this.targetGO == null;
		}
	}

	public override bool RequiresDash {
		get {
			return this.vital >= 60;
		}
	}
}
