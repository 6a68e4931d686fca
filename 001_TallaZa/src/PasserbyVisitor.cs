/*
 * Takes a passerby off its vehicle, lets it visit a shop, then returns it to the vehicle. On its
 * first proceed while not moving, it records its riding position, reparents itself under the
 * characters root and changes layer. DecideMovingAim picks a shop aim while a target shop exists
 * and otherwise a return-to-vehicle aim. When the return aim is reached, or on Reset,
 * PutBackToVehicle restores the parent, motion, layer and position.
 */
using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// A 通行客見学者。車から降りて見学してパロパロしてたら車に戻る一連の時間を制御する
/// </summary>
public class PasserbyVisitor : VisitorMoveControllerBase
{
	/// <summary>
	/// Called after the passerby is back on its vehicle.
	/// </summary>
	public Action<PasserbyVisitor> OnReturnedToVehicle;

	/// <summary>
	/// A 通行客見学者が車に乗っていた時点での座標
	/// 降りた際は上方に移動する都合上、乗車座標を保持しておく必要がある
	/// </summary>
	public Vector3 RideOnPosition { get; private set; }
	
	/// <summary>
	/// A getoffPosition of this instance.
	/// </summary>
	public Vector3 GetOffPosition { get; private set; }
	
	/// <summary>
	/// 車から降りる間の上方向の移動度合い(移動量ではない)
	/// </summary>
	private readonly Vector3 GET_OFF_POSITION_OFFSET = new Vector3(0, 50, 45);
	
	/// <summary>
	/// A original parent of this instance.
	/// </summary>
	private Transform originalParent = null;
	
	/// <summary>
	/// A original anim of this instance.
	/// </summary>
	private CharacterMotion originalAnim;

	protected override IEnumerator _Proceed(PlayerShopBuilding targetShop)
	{
		if(!moving)
		{
			GetOffVehicle();
		}
		
		return base._Proceed(targetShop);
	}

	private void GetOffVehicle()
	{
		RideOnPosition = transform.localPosition;
		// Moves to the offset in the vehicle's space first; reparenting then keeps this world
		// position, so GetOffPosition records the result in the characters' space.
		transform.localPosition = GET_OFF_POSITION_OFFSET;

		originalAnim = sprite.CurrentMotion;
		originalParent = transform.parent;
		transform.parent = LSGameManager.Instance.characters.transform;
		NGUITools.SetLayer(sprite.gameObject,LayerMask.NameToLayer(NGUIDepthConstants.LAYER_NAME_UICAMERA_3D));
		GetOffPosition = transform.localPosition;
		
	}

	private void PutBackToVehicle()
	{
		// originalParent is set only while off the vehicle, so a second call does nothing.
		if(originalParent)
		{
			transform.parent = originalParent;
			sprite.SetBaseMotion(originalAnim);
			sprite.SetSpeed(1.0f);
			NGUITools.SetLayer(sprite.gameObject, LayerMask.NameToLayer(NGUIDepthConstants.LAYER_NAME_FOREGROUND_3D));
			sprite.SetHFlip(Vector3.right);
			transform.localPosition = RideOnPosition;
			// Clearing moving lets a later _Proceed take the passerby off the vehicle again.
			moving = false;
			originalParent = null;
		}
	}
	
	protected override CharacterMovingAim DecideMovingAim ()
	{
		if (TargetShop != null && TargetShop.BuildingObject != null) {
			return new VisitorShoppingAim(gameObject, TargetShop);
		}
		
		return new PasserbyReturningToVehicleAim(gameObject, this);
	}

	public override void AimArchived (CharacterMovingAim aim)
	{
		base.AimArchived (aim);
		if (aim is VisitorShoppingAim) {
			// Clearing TargetShop makes the next DecideMovingAim pick the return-to-vehicle aim.
			TargetShop = null;
		} else if (aim is PasserbyReturningToVehicleAim) {
			PutBackToVehicle ();

			if (OnReturnedToVehicle != null) {
				OnReturnedToVehicle (this);
			}
		}
	}
	
	public override void Reset ()
	{
		base.Reset();
		if (originalParent != null) {
			PutBackToVehicle();
		}
	}
}
