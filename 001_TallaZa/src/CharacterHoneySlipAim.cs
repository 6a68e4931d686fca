/*
 * Walks a character to a honey blob on the floor and makes it slip there. The target is fixed
 * once, in the constructor: the honey's floor position in the parent's local space, with the
 * character's own height and one unit less depth. The controller steps toward it each frame until
 * the character is within one unit. The slip action then disables the honey collider, drops a
 * part, plays the slip motion, deactivates the honey and reports a fall to the street's player
 * activities.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（飴によって滑る移動.）
/// </summary>
public class CharacterHoneySlipAim : CharacterMovingAim {
    public CharacterHoneySlipAim (GameObject characterGO, Honey honey) : base(characterGO)
    {
		Honey = honey;
		
		// The honey position is in world space, so it is brought into the same local space that
		// the controller moves in.
		var localPositionOnFloor = this.transform.parent.InverseTransformPoint (Honey.PositionOnFloor);
		this.targetPostion = new Vector3 (localPositionOnFloor.x, transform.localPosition.y, localPositionOnFloor.z - 1.0f);
    }
    
    public Honey Honey {
    	get; private set;
    }

	public override Vector3 NextTargetPoint {
		get {
			return this.targetPostion;
		}
	}
				
	public override IEnumerator DoTargetAction ()
	{
		Honey.GetComponent<Collider> ().enabled = false;
		
		var sprite = gameObject.GetComponent<CharacterSprite> ();
		if (sprite == null) {
			sprite = gameObject.GetComponentInChildren<CharacterSprite> ();
		}
		sprite.TakeOffPart (CharacterPartType.Drop);
		yield return sprite.StartCoroutine (sprite.PlayAnimationAndWait (CharacterMotionType.Slip, false));

		Honey.DeActivate ();

		LSGameManager.GameContext.Street.PlayerActivities.ResidentFallDown ();
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (targetPostion, transform.localPosition) <= 1.0f;
		}
	}

	public override bool IsCancelled {
		get {
			// The aim is dropped as soon as the honey leaves the onFloor state, so an aim whose
			// honey is gone ends without slipping.
			return Honey.state != global::Honey.State.onFloor;
		}
	}

	public override bool RequiresDash {
		get {
			return false;
		}
	}
	
	Vector3 targetPostion;
}
