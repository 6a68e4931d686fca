/*
 * Sends a resident to a random section chosen once, up to ten sections past either end of the
 * street, at its current height and depth. The character object is destroyed on arrival. It never
 * cancels and never dashes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（街の外れまで歩いてから消失する.）
/// </summary>
public class ResidentGoingBushToDieAim : CharacterMovingAim {
	private Vector3 targetPoint;
	
	public ResidentGoingBushToDieAim (PlayerCharacter resident) : base(resident)
	{
		LSSectionManager sectionManager = SE9Singleton<LSSectionManager>.Instance;
		// The ten-section widening lets the point fall outside the street: with sections 0 to 20,
		// the pick lies in a range reaching from about -10 up to about 30.
		int randomSection = SE9Utility.PickRandom(sectionManager.MinimumSectionNumber - 10, sectionManager.MaxSectionNumber + 10);
		this.targetPoint = new Vector3 (LSMoveObjectUtil.ConvertSectionNumberToXPosition (randomSection), 
			transform.localPosition.y, transform.localPosition.z);
	}
	
	public override Vector3 NextTargetPoint {
		get {
			return targetPoint;
		}
	}

	public override IEnumerator DoTargetAction ()
	{
		GameObject.Destroy (gameObject);
		yield break;
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (transform.localPosition, targetPoint) <= 1.0f;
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
}
