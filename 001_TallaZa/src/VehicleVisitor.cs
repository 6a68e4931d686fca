/*
 * Pools visitor characters that arrive by vehicle, shop at a target shop and then leave. Get
 * builds one static pool under a holder object on first use, activates a visitor and subscribes it
 * to scene switches. A visitor returns itself through Save when its leaving aim is reached or the
 * scene switches. SaveLogic then reparents, resets and deactivates it for reuse.
 */
using System.Collections;
using UnityEngine;

public class VehicleVisitor : VisitorMoveControllerBase
{
	// Pool
	private static SE9GenericObjectPool<VehicleVisitor> pool;
	private static GameObject poolGO;
	// Shopping status
	private bool shoppingDone = false;
	
	#region POOL
	/// <summary>
	/// プールからVehicleVisitorを取得する
	/// </summary>
	public static VehicleVisitor Get() {
		// The holder object is checked as well because a destroyed GameObject compares equal to
		// null, and in that case the pool is rebuilt.
		if(pool == null || poolGO == null){
			CreatePool();
		}
		return pool.Get(false);
	}
	
	/// <summary>
	/// 使ったVehicleVisitorをプールに戻す
	/// </summary>
	public static void Save(VehicleVisitor visitor) {
		// This calls the pool directly, so Get or CreatePool must have run first.
		pool.Save(visitor);
	}
	
	/// <summary>
	/// プールを作成する。
	/// </summary>
	public static void CreatePool() {
		poolGO = new GameObject("_VehiclePassengerPool");
		GameObject prefab = CharacterObjectManager.Instance.vehiclePassengerPrefab;	
		pool = new SE9GenericObjectPool<VehicleVisitor>();
		pool.CreateLogic += () => {
			GameObject go = NGUITools.AddChild(poolGO, prefab);
			go.SetActive(false);
			VehicleVisitor visitor = go.GetComponent<VehicleVisitor>();
			return visitor;
		};
		pool.DestroyLogic += (VehicleVisitor visitor) => {
			LSGameManager.Instance.OnSceneSwitched -= visitor.SceneSwitched;
			UnityEngine.GameObject.Destroy(visitor.gameObject);
		};
		pool.GetLogic += (VehicleVisitor visitor) => {
			visitor.gameObject.SetActive(true);
			// Removing the handler before adding it keeps exactly one subscription even when the
			// same visitor is fetched many times.
			LSGameManager.Instance.OnSceneSwitched -= visitor.SceneSwitched;
			LSGameManager.Instance.OnSceneSwitched += visitor.SceneSwitched;
			return visitor;
		};
		pool.SaveLogic += (VehicleVisitor visitor) => {
			visitor.transform.parent = poolGO.transform;
			visitor.Reset ();
			visitor.gameObject.SetActive(false);
			return visitor;
		};
	}
	#endregion POOL

	protected override void Awake() {
		base.Awake();
	}

	protected override IEnumerator _Proceed(PlayerShopBuilding targetShop) {
		return base._Proceed(targetShop);
	}
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset() {
		base.Reset();
		// Clearing the flag makes a reused visitor start as if it had not shopped.
		shoppingDone = false;
	}
	/// <summary>
	/// Aim archived.
	/// </summary>
	public override void AimArchived(CharacterMovingAim aim) {
		base.AimArchived(aim);
		// Finishing a shopping aim clears the target shop, so the next DecideMovingAim picks the
		// leaving aim.
		if (aim is VisitorShoppingAim) 
		{
			TargetShop = null;
			shoppingDone = true;
		}
		if (aim is VehicleVisitorLeavingAim) {
			Save(this);
		}
	}
	/// <summary>
	/// Decides the moving aim.
	/// </summary>
	protected override CharacterMovingAim DecideMovingAim () {
		if (TargetShop != null && TargetShop.BuildingObject != null) {
			return new VisitorShoppingAim (this.gameObject, TargetShop);
		} else {
			TargetShop = null;
			return new VehicleVisitorLeavingAim (this.gameObject);
		}
	}
	/// <summary>
	/// Gets the type of the speed.
	/// </summary>
	protected override CharacterMoveControllerBase.SpeedType GetSpeedType ()
	{
		if (aim is VehicleVisitorLeavingAim) {
			// A visitor that leaves after shopping moves at normal speed, and one that leaves
			// without having shopped moves slowly.
			if (shoppingDone) {
				return CharacterMoveControllerBase.SpeedType.Normal;
			} else {
				return CharacterMoveControllerBase.SpeedType.Slow;
			}
		} else {
			return base.GetSpeedType ();
		}
	}
	/// <summary>
	/// Returns this instance to the pool when the scene is switched.
	/// </summary>
	private void SceneSwitched() {
		// A visitor destroyed along with the pool object only removes its handler.
		if (this == null) {
			LSGameManager.Instance.OnSceneSwitched -= SceneSwitched;
			return;
		}
		// Only active visitors are saved, so ones already back in the pool are not saved twice.
		if (this.gameObject != null && this.gameObject.activeSelf) {
			Save(this);
		}
	}
}
