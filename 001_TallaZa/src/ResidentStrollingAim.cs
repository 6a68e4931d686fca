/*
 * Makes a resident wander without end: IsArrived is always false, so the aim lasts until it is
 * reset or interrupted. Waypoints lie one section ahead in the current direction, within both
 * ±sectionRange and the street's section bounds. The direction reverses at either bound. Residents
 * with low vitality sometimes stop for two seconds after reaching a waypoint.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（目的場所を指定しないランダム移動）.
/// </summary>
public class ResidentStrollingAim : CharacterMovingAim {
	private int vital;
	private Vector3 targetPoint;
	private float restUntil;
	private Vector3 direction = Vector3.zero;
	private int sectionRange;
	
	public ResidentStrollingAim(ICharacter resident, int sectionRange) : base(resident)
	{
		// Integer Random.Range excludes the upper bound, so vital runs from 1 to 100.
		this.vital = Random.Range (1, 101);
		this.sectionRange = sectionRange;
		this.targetPoint = this.CalcNextTargetPoint ();
	}
	
	public override Vector3 NextTargetPoint {
		get {
			if (Time.time <= this.restUntil) {
				return this.transform.localPosition;
			}
			
			if (Vector3.Distance (this.transform.localPosition, this.targetPoint) <= 1.0f) {
				this.targetPoint = CalcNextTargetPoint ();
				// Only residents with vital 20 or less can rest, and then with a 20% chance per
				// waypoint, for two seconds, during which the current position is returned.
				if (this.vital <= 20 && Random.value <= 0.2f)
					this.restUntil = Time.time + 2.0f;
			}
			return this.targetPoint;
		}
	}
		
	private Vector3 CalcNextTargetPoint ()
	{
		var sectionManager = SE9Singleton<LSSectionManager>.Instance;
		var lowerBound = Mathf.Max (-this.sectionRange, sectionManager.MinimumSectionNumber);
		var upperBound = Mathf.Min (this.sectionRange, sectionManager.MaxSectionNumber);
		var current = Mathf.RoundToInt (this.CurrentSection);
		
		float nextSection;
		// For example, with sectionRange 5 and street sections -10 to 10, the bounds are -5 and 5.
		// A resident at section 5 turns left and heads for 4.
		if (current <= lowerBound) {
			direction = Vector3.right;
			nextSection = current + 1;
		}
		else if (current >= upperBound) {
			direction = Vector3.left;
			nextSection = current - 1;
		}
		else {
			// The direction is picked at random only the first time; after that it is kept until a
			// bound flips it.
			if (this.direction == Vector3.zero)
				direction = SE9Utility.PickRandom (Vector3.left, Vector3.right);
			// Between the bounds the unrounded current section is used, so a resident at 2.4
			// heading right targets 3.4.
			nextSection = this.CurrentSection + (int)direction.x;
		}
		// The lane is chosen afresh at each waypoint from the current section and lane.
		var nextLane = ResidentMoveUtil.ChooseLaneAvoidingJam (this.CurrentSection, this.CurrentLane);
		
		return LSMoveObjectUtil.CalcSectionLanePosition (nextSection, nextLane);
	}
		
	public override bool IsArrived {
		get {
			return false;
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
