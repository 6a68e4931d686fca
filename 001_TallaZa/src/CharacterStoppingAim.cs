/*
 * Keeps a character standing still. Its target is always the current position, which makes the
 * controller play the wait motion. It never arrives or cancels, so it lasts until the aim is reset
 * or movement is interrupted.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 住人の目的移動（停止する目的）.
/// </summary>
public class CharacterStoppingAim : CharacterMovingAim {
	
	public CharacterStoppingAim (ICharacter resident) : base(resident)
	{
	}
		
	public override Vector3 NextTargetPoint {
		get {
			return this.gameObject.transform.localPosition;
		}
	}

	public override IEnumerator DoTargetAction ()
	{
		yield break;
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
}
