/*
 * Shows a lost-pet icon for one pet and handles taps on it. On each scene switch, UpdateIconState
 * checks the pet's visit record against the current player and location and shows or hides the
 * icon. While the icon is shown, Update projects the 3D anchor point through the main camera into
 * the 2D icon camera every frame. A tap calls the go-home API and shows a success or error dialog.
 * The scene-switch subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// ペットアイコンを制御
/// </summary>
public class PetIconController : MonoBehaviour {
	public Pet	pet;				//自分がひもづいているペット情報
	public UISprite petLostIcon;	//iconのスプライト部分
	/// <summary>
	/// Anchor in the 3D scene whose screen position the icon follows.
	/// </summary>
	public Transform iconPosition;	//iconを表示する位置
	private Camera main3DCamera;	//メインの3Dカメラ
	private Camera icon2DCamera;	//アイコン表示用の2Dカメラ
	private GameObject iconParentObject;	//アイコン表示するゲームオブジェクト
	private LSGameManager gameManager;
	private bool showLostIcon = false;	//LostIconを表示するかどうか
	/// <summary>
	/// Added to the icon's local position every frame after projection, in the units of the icon's
	/// parent.
	/// </summary>
	public Vector3 global3dIconPositionOffset; // 3Dアイコンに掛ける全体のオフセット量

	/// <summary>
	/// Initializes references and subscribes to scene switches.
	/// </summary>
	void Awake ()
	{
		iconParentObject = SE9Singleton<LSTaggedObjectCache>.Instance.Get("IconsContainer");
		gameManager = LSGameManager.Instance;
		main3DCamera = gameManager.main3dCamera.camera;
		icon2DCamera = gameManager.Icon2dCamera.camera;
		// The icon's state is only recomputed on scene switches, not when the visit data changes.
		gameManager.OnSceneSwitched += UpdateIconState;
	}

	#region update icon position
	void Update()
	{
		if (showLostIcon) {
			// The anchor's world position is expressed in this object's local space and then
			// transformed back to world space by this object.
			Vector3 localPos = this.transform.InverseTransformPoint (iconPosition.position);
			Vector3 worldPos = this.transform.TransformPoint (localPos);
			// The world point goes to screen space via the 3D camera, then back to world space via
			// the 2D camera. The icon's own z is kept, so only x and y move.
			Vector3 screenPos = main3DCamera.WorldToScreenPoint (worldPos);
			Vector3 icon2dWorldPos = icon2DCamera.ScreenToWorldPoint (screenPos);
			petLostIcon.transform.position = new Vector3(icon2dWorldPos.x,icon2dWorldPos.y,petLostIcon.transform.position.z);

			petLostIcon.transform.localPosition += global3dIconPositionOffset;

		}
     }

	#endregion

	#region show hide icon
	public void ShowIcon()
	{
        showLostIcon = true;
		// Reparented under the tagged IconsContainer object before its transform is reset and it
		// is activated.
		petLostIcon.transform.parent = iconParentObject.transform;
		SE9UnityTools.InitializeTransform(petLostIcon.gameObject);
        petLostIcon.MakePixelPerfect();
		petLostIcon.gameObject.SetActive(true);

    }

    /// <summary>
    /// アイコンを隠す.
    /// </summary>
    public void HideIcon()
	{
        // Clearing the flag stops Update from repositioning the icon.
        showLostIcon = false;
        petLostIcon.gameObject.SetActive(false);
    }
	#endregion

	#region update Icon State
	private void UpdateIconState()
	{
		int id = LSGameManager.GameContext.Player.Id;

		//一致する条件は以下とする
		//①指定されるペット情報は著地点がnullでなく,指定するユーザーIDがペット著地点のユーザーIDと同じであること
		//②PlayerPetVisitが自分用であること
		//③ペットが行方不明かどうか
		//④自分の著地点のユーザーIDがあるかどうか.
		//⑤著陸点のユーザーが現在いるユーザーと同一かを判う
		if (
			pet.PlayerPetVisit != null
				&& pet.PlayerPetVisit.PlayerId == id
				&& pet.PlayerPetVisit.AlreadyLost
				&& LSGameManager.CurrentData != DataType.Player
				&&
				(pet.PlayerPetVisit.LostDestinationPlayerId == null ? false : (pet.PlayerPetVisit.LostDestinationPlayerId.Value == gameManager.NowUserId()))
			) {
			// Shown only when every check passes, and a null LostDestinationPlayerId counts as a
			// mismatch. Example: visit PlayerId 5 equals the current player 5, lost, CurrentData
			// not Player, destination 8 and NowUserId 8, so the icon is shown; with destination 9
			// it is hidden.
			ShowIcon();
		} else {
			HideIcon();
		}
	}

	#endregion

	#region Lost Icon for self user

	/// <summary>
	/// Losts the icon tap.
	/// </summary>
	public void LostIconTap()
	{
		var loc = Localization.instance;
		var model = APISingletonModel<GoHomePetAPI>.Instance;
        // Relies on pet.PlayerPetVisit being set, which UpdateIconState requires before it shows
        // the icon.
        model.Call(pet.PlayerPetVisit.Id, resp =>
		{
            if (resp.IsSucceeded)
			{
				var confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);

				confirmDialog.SetTitle(loc.Get("Pet_Icon_Tap_Title"));
				confirmDialog.SetMessage(string.Format(loc.Get("Pet_Icon_Tap_Message"), pet.PetName));
				confirmDialog.SetDialogType(ConfirmDialogType.Simple);
                // Closing the success dialog hides the icon and deactivates this whole GameObject,
                // which also stops Update.
                confirmDialog.OnClose += () => {
                    HideIcon();
                    gameObject.SetActive(false);
                };

                confirmDialog.Show();
            }
			else
			{
                // On failure the icon is left visible, so the user can tap again.
                var confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
				confirmDialog.SetTitle(loc.Get("Pet_Icon_Tap_Error_Title"));
				confirmDialog.SetMessage(loc.Get("Pet_Icon_Tap_Error_Message"));
				confirmDialog.SetDialogType(ConfirmDialogType.Simple);
				confirmDialog.Show();
            }
        });
		Debug.Log("LostIconTap");

	}



	#endregion

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		if (gameManager != null)
		{
			// Unsubscribes so the manager's event no longer calls into this destroyed component.
			// The null check covers the case where Awake never assigned gameManager.
			gameManager.OnSceneSwitched -= UpdateIconState;
		}
	}
}
