/*
 * Walks a resident home section by section. Homes four or more sections away use lane3 and nearer
 * ones lane1. Waypoints lie one section ahead toward home, and a new one is taken each time the
 * previous one is reached. Within one section of home, the target switches to the front of the
 * building on lane0, and arrival is within one unit of it. On arrival the budget is refilled and
 * the resident stays inside for three seconds. It then greets with an icon, animation and
 * sometimes a sound.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 住人の目的移動（自宅に戻る目的）
/// </summary>
public class ResidentGoingHomeAim : CharacterMovingAim {
	PlayerCharacter playerCharacter;
	PlayerHouseBuilding home;
	GameObject homeGO;
	Vector3 targetPoint;
	Lane lane;
	
	public ResidentGoingHomeAim (PlayerCharacter resident) : base(resident)
	{
		playerCharacter = resident;
		home = resident.Home;
		homeGO = home.BuildingObject;
		// The lane is chosen once from the starting distance and kept for the whole trip.
		if (LSMoveObjectUtil.GetSectionDistance (gameObject, homeGO) >= 4)
			lane = Lane.lane3;
		else
			lane = Lane.lane1;
		
		targetPoint = CalcNextTargetPoint ();
	}
		
	bool IsNearHome {
		get {
			var homeSection = LSMoveObjectUtil.CalcSectionNumberOf (homeGO);
			return Mathf.Abs (CurrentSection - homeSection) <= 1.0f;
		}
	}
	
	Vector3 FrontOfHome {
		get {
			return LSMoveObjectUtil.CalcFrontLocalPositionOfBuilding (homeGO, Lane.lane0);
		}
	}
	
	public override Vector3 NextTargetPoint {
		get {
			if (IsNearHome) {
				return FrontOfHome;
			}
			
			// The waypoint advances only when reached, so a waypoint is fixed until the resident
			// gets within one unit of it.
			if (Vector3.Distance (transform.localPosition, targetPoint) <= 1.0f) {
				targetPoint = CalcNextTargetPoint ();
			}
			return targetPoint;
		}
	}

	Vector3 CalcNextTargetPoint ()
	{
		var homeSection = LSMoveObjectUtil.CalcSectionNumberOf (homeGO);
		// For example, at section 5.3 with home at 2, the sign is -1 and the next waypoint is
		// section 4.3. Once within one section, IsNearHome takes over before this is called again.
		var nextSection = CurrentSection + (int)Mathf.Sign (homeSection - CurrentSection);
		
		return LSMoveObjectUtil.CalcSectionLanePosition (nextSection, lane);
	}

	public override bool IsCancelled {
		get {
			// Cancels once the home building object has been destroyed.
			return this.homeGO == null;
		}
	}

	public override bool IsArrived {
		get {
			return Vector3.Distance (transform.localPosition, this.FrontOfHome) <= 1.0f;
		}
	}

	public override bool RequiresDash {
		get {
			return false;
		}
	}

	public override IEnumerator DoTargetAction ()
	{
		playerCharacter.Budget = playerCharacter.MaxBudget;
		ResidentMove.Get (this.gameObject).RaiseOnRestAtHome ();
		
		var characterController = gameObject.GetComponent<CharacterMoveControllerBase>();
		
		var sprite = gameObject.GetComponent<CharacterSprite>();
		sprite.ReleaseShopAccessories ();

		characterController.InHouse = true;
		// InHouse raises InHouseStatusChanged on each change. After the wait, visibility is
		// recomputed from the screen state and the cleared InHouse.
		yield return new WaitForSeconds (3.0f);
		characterController.InHouse = false;
		characterController.UpdateSpriteVisibility ();
		
		var iconController = gameObject.GetComponent<ResidentIconController> ();
		iconController.Activate (ResidentIconType.Hello);
		sprite.SetSpeed (1.0f);
		
		var isRenkinShown = SE9UIManager.WindowIsShown<LSPetRenkinPanel>(false);
		var isAsobuShown = SE9UIManager.WindowIsShown<LSPetAsobuPanel>(false);
		var charaNum = LSGameManager.GameContext.ActiveStreet.PlayerCharacters.Count;
		// The greeting sound plays for about one resident in ceil(count / 10). With 1 to 10
		// residents the divisor is 1, so it always plays; with 25 it is 3, about one in three. It
		// never plays while either pet panel is shown.
		if (Random.Range (1, int.MaxValue) % Mathf.CeilToInt (charaNum / 10f) == 0
			&& !isRenkinShown && !isAsobuShown) {
			SoundManager.Instance.PlaySe (SoundManager.SeType.se07);
		}
		yield return sprite.StartCoroutine (sprite.PlayAnimationAndWait (CharacterMotionType.Hello, false));
		iconController.Inactivate (ResidentIconType.Hello);
	}
}
