/*
 * Walks a passer-by to the visitor's GetOffPosition, reading it again each frame so the character
 * follows it if it changes. The aim counts as reached within one unit of that point, does nothing
 * on arrival, and never cancels or dashes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 来訪者（通行人）の目的移動（車に戻るためのスポットへ向かう目的）
/// </summary>
public class PasserbyReturningToVehicleAim : CharacterMovingAim {
	private PasserbyVisitor passerbyVisitor;
	
	public PasserbyReturningToVehicleAim (GameObject passerbyGO, PasserbyVisitor passerbyVisitor) : base(passerbyGO)
	{
		this.passerbyVisitor = passerbyVisitor;
	}
		
	public override Vector3 NextTargetPoint {
		get {
			return this.passerbyVisitor.GetOffPosition;
		}
	}

	public override IEnumerator DoTargetAction ()
	{
		yield break;
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (this.passerbyVisitor.GetOffPosition, this.transform.localPosition) <= 1.0f;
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
