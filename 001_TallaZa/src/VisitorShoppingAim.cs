/*
 * Sends a visitor straight to the front of a shop on lane0, with no section waypoints or lane
 * choice. The front position is read again each frame. The aim is reached within one unit of it
 * and cancels if the building object is destroyed. On arrival the visitor stands in the wait
 * motion and runs the shopper's DoShopping for this shop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 来訪者（ショッピング）の目的移動（任意の施設へ行く目的）.
/// </summary>
public class VisitorShoppingAim : CharacterMovingAim {
	PlayerShopBuilding target;
	GameObject targetGO;
	
	public VisitorShoppingAim (GameObject visitorGO, PlayerShopBuilding target) : base(visitorGO)
	{
		this.target = target;
		targetGO = target.BuildingObject;
	}
		
	Vector3 FrontOfTarget {
		get {
			return LSMoveObjectUtil.CalcFrontLocalPositionOfBuilding (targetGO, Lane.lane0);
		}
	}
	
	public override Vector3 NextTargetPoint {
		get {
			return this.FrontOfTarget;
		}
	}
	
	public override IEnumerator DoTargetAction ()
	{
		// GetComponentInChildren also checks the object itself, so the sprite may sit on the
		// visitor or on a child.
		var sprite = gameObject.GetComponentInChildren<CharacterSprite> ();
		sprite.SetBaseMotion (CharacterMotionType.Wait);
		sprite.SetSpeed (1.0f);

		var shopper = gameObject.GetComponent<ShopperBase>();
		yield return shopper.DoShopping (this.target);
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (this.FrontOfTarget, this.transform.localPosition) <= 1.0f;
		}
	}

	public override bool IsCancelled {
		get {
			return targetGO == null;
		}
	}

	public override bool RequiresDash {
		get {
			return false;
		}
	}
}
