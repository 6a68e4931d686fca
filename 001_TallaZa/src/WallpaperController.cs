/*
 * Places and rearranges a wallpaper decoration along its lane in response to the building
 * manager's construction, move, replace and insert modes. Each OnModeStarted lowers the object to
 * z -1.5, retags it, takes a pooled section background and masks the sections it may move to. In
 * construction and move modes, OnPositionChanged recolours that background green or red from
 * mode.CanCommit and shifts the object. Each OnModeFinished restores z 0 and a resting tag,
 * returns the background to the pool and clears the masks. The PlayerBuildingData and BuildingData
 * setters keep the isValid field current, and that flag decides whether a background is shown.
 */
using UnityEngine;
using System;


public class WallpaperController : MonoBehaviour, IBuildingController, IBuildingInsertModeTarget,IBuildingMoveModeTarget, IDecoConstructionModeTarget, IDeploymentTarget,IBuildingReplaceModeTarget {
	/// <summary>
	/// These are the child object name and the two sprite names the pooled section background
	/// switches between.
	/// </summary>
	private const string VALID_SECTION_BACKGROUND_NAME = "background";
	private const string VALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_green";
	private const string INVALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_red";

	private const string ICON_GAME_OBJECT_PATH = "UI Root (2DforIcons)/Camera/Icons";
	private const string ICON_OK_SPRITE_NAME = "btn_ok";
	private const string ICON_OK_ON_SPRITE_NAME = "btn_ok_on";
	private const string ICON_CANCEL_SPRITE_NAME = "btn_cancel";
	private const string ICON_CANCEL_ON_SPRITE_NAME = "btn_cancel_on";
	private const string VALID_SPRITE_NAME = "transfer_background_green";
	private const string INVALID_SPRITE_NAME = "transfer_background_red";


	// =========================================================================
	// VALID SECTION BACKGROUND
	// 移動可能であることを示す背景
	// =========================================================================

	// 移動可能であることを示す背景
	private GameObject validSectionBackground;

	// 正規の位置にあるかどうか
	private bool isValid;

	// GameManger Instance
	private LSGameManager gameManager;
	// Building Manager Instance
	private BuildingManager buildingManager;
	// SectionManager
	private LSSectionManager sectionManager;
	// ScrollManager
	private LSScrollManager scrollManager;

	public GameObject iconPrefab;
	
	public UISprite wallpaperSprite;

	/// <summary>
	/// Invoked after a committed construction has been saved and before construction mode restarts.
	/// Null means no listener.
	/// </summary>
	public Action OnConstructedCompleted;

	public PlayerBuilding playerBuildingData;
	public Building buildingData;
	
	/// <summary>
	/// Set while insert mode is animating buildings, and read through CanMoveNow.
	/// </summary>
	private bool insertMode_movingObject;

	public float iconHeight = -200f;

	private enum ValidSectionBackgroundState {
		ValidSection,
		InvalidSection,
	}
	
	/// <summary>
	/// Caches the manager singletons used by every mode callback. The method is virtual, so an
	/// override that skips base.Awake leaves these fields null.
	/// </summary>
	protected virtual void Awake() {
		gameManager = LSGameManager.Instance;
		buildingManager = BuildingManager.Instance;
		sectionManager = SE9Singleton<LSSectionManager>.Instance;
		scrollManager = SE9Singleton<LSScrollManager>.Instance;
	}
	
	/// <summary>
	/// Loads the deco sprite for the current scene. After MakePixelPerfect, only the x scale is
	/// overridden, to 190 units per section plus 1 (a width of 2 gives 381). The collider is then
	/// fitted to that scale.
	/// </summary>
	public void UpdateSprite(){
		SceneCompositionData sceneConfig = LSGameManager.Instance.SceneConfig;
		BuildingData.LoadDecoSpriteTo(wallpaperSprite,sceneConfig);
		wallpaperSprite.MakePixelPerfect();
		wallpaperSprite.transform.localScale = new Vector3(190 * BuildingData.Width + 1,wallpaperSprite.transform.localScale.y,wallpaperSprite.transform.localScale.z);
		FixedSizeBuildingCollider(wallpaperSprite);
	}

	/// <summary>
	/// A null atlas means nothing is loaded, so repeat calls return early. The sprite drops its
	/// atlas and name before the building data is asked to unload its bundle when no references
	/// remain.
	/// </summary>
	public void UnloadSprite() {
		if(wallpaperSprite.atlas == null) return;
		
		wallpaperSprite.atlas = null;
		wallpaperSprite.spriteName = null;
		buildingData.UnloadDecoAssetBundleIfNoReferences();
	}
	
	private void ShowValidSectionBackground (ValidSectionBackgroundState isValid) {
		
		// The parameter only picks the colour. This early return reads the isValid field, so a
		// wallpaper whose player building lacks BuildingData gets no background.
		if(!this.isValid) {
			return;
		}
		
		// Takes a background from the manager's pool and parents it under this object with an
		// identity local transform, so it follows the wallpaper as it moves. Every OnModeFinished
		// hands it back to the pool.
		validSectionBackground	= BuildingManager.Instance.GetPoolObject(ObjectPoolType.validSectionBackground);
		validSectionBackground.transform.parent			= transform;
		validSectionBackground.transform.localScale		= Vector3.one;
		validSectionBackground.transform.localRotation	= Quaternion.Euler(Vector3.zero);
		validSectionBackground.transform.localPosition	= Vector3.zero;

		ChangeBuildingBackgroundColor(isValid);

		Transform backgroundTransform = validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME);
		
		// The background child is 190 units per section plus 60 wide, with a fixed height of 1565.
		// For example, a width of 2 gives 440 by 1565.
		float width = 190.0f * BuildingData.Width + 60;
		float height = 1565;
		backgroundTransform.localScale = new Vector3(width, height, backgroundTransform.localScale.z);
	}
	
	private void ChangeBuildingBackgroundColor(ValidSectionBackgroundState isValid){
		// The child sprite is looked up on every call, so validSectionBackground must already be
		// set by ShowValidSectionBackground.
		UISprite validBackgroundSprite = validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME).GetComponent<UISprite>();
		
		switch(isValid){
		case ValidSectionBackgroundState.ValidSection:
			validBackgroundSprite.spriteName = VALID_SECTION_BACKGROUND_SPRITE_NAME;
			break;
		case ValidSectionBackgroundState.InvalidSection:
			validBackgroundSprite.spriteName = INVALID_SECTION_BACKGROUND_SPRITE_NAME;
			break;
		}
	}

	/// <summary>
	/// 指定したUISpriteのサイズにBoxColliderサイズを、centerを調節する。
	/// </summary>
	/// <param name="uiSprite">画像サイズ</param>
	public void FixedSizeBuildingCollider(UISprite uiSprite)
	{
		// Sizes the collider to the sprite's local scale and lifts its centre by half the height,
		// so the box reaches from the pivot upward. A scale of 381 by 1000 gives a centre y of
		// 500.
		BoxCollider collider = this.GetComponent<BoxCollider>();
		collider.size = uiSprite.transform.localScale;
		collider.center = new Vector3(0,uiSprite.transform.localScale.y / 2,0);
	}

	/// <summary>
	/// Hands the snap to the section recorded in the data to BuildingObjectUtility. Move mode
	/// passes a duration of 0, and replace mode passes 0.5.
	/// </summary>
	public void MoveToCorrectPosition (float duration, Action callback=null) {
		BuildingObjectUtility.MoveToCorrectSection (this, duration, callback);
	}
	
	public virtual void OnSidePanelShow() {}
	
	public virtual void OnSidePanelHide() {}

	#region IDecoConstructionModeTarget implementation
	Building IDecoConstructionModeTarget.Deco {
		get {
			return BuildingData;
		}
	}
	void IDecoConstructionModeTarget.OnModeStarted (TallaZa.BuildingManagerMode.DecoConstructionMode mode)
	{
		// コライダーの有効化
		//NOTE:Colliderを下げるのでなく、全体の高さを下げて、Colliderの高さを上げている。
		SE9UnityTools.SetTransformLocalPositionZ(transform, -1.5f);
		// IsDeployingNewWallpaper and IsMovingWallpaper test this tag. The background colour then
		// shows whether the starting position can already be committed.
		tag = "underDeploymentWallpaper";
		sectionManager.SetSectionMasks (mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		
		// Update validSectionBackground 
		ValidSectionBackgroundState isValid = mode.CanCommit() ? ValidSectionBackgroundState.ValidSection : ValidSectionBackgroundState.InvalidSection;
		ShowValidSectionBackground(isValid);
		
		scrollManager.MoveCameraInFrontOf(transform, false);
		// sidepanel初期化
		var sidePanel = SE9UIManager.GetShownWindow<LSConstructionDecoPanel>();
		// A panel that is already shown is reused and reset before it gets the new mode, so the
		// restart after a commit does not open a second panel.
		if (sidePanel == null){
			sidePanel = SE9UIManager.CreateWindow<LSConstructionDecoPanel>();
		} else {
			sidePanel.ResetConstructionMode();
		}
		sidePanel.SetConstructionMode(mode);
		if (!sidePanel.Shown){ //インサートから配置で遷移してきた場合を考慮する
			SE9UIManager.ShowWindow(sidePanel);
		}
	}

	void IDecoConstructionModeTarget.OnPositionChanged (TallaZa.BuildingManagerMode.DecoConstructionMode mode)
	{
		// The object is centred between the two edge sections. Dividing by 2f keeps the half step,
		// so edges 3 and 4 give section 3.5, which is then converted to a local x.
		float sectionNumber = (mode.NewLeftEdgeSection + mode.NewRightEdgeSection) / 2f;
		float xPosition = LSMoveObjectUtil.ConvertSectionNumberToXPosition(sectionNumber);
		SE9UnityTools.SetTransformLocalPositionX(transform, xPosition);
		if(mode.CanCommit()){
			ChangeBuildingBackgroundColor(ValidSectionBackgroundState.ValidSection);
		}
		else {
			ChangeBuildingBackgroundColor(ValidSectionBackgroundState.InvalidSection);
		}
		SoundManager.Instance.PlaySe (SoundManager.SeType.se29);
	}

	void IDecoConstructionModeTarget.OnModeFinished (TallaZa.BuildingManagerMode.DecoConstructionMode mode, bool commited, PlayerBuilding commitedBuilding)
	{
		// On commit, the new player building is bound to this object, registered with the building
		// manager, tagged Wallpaper and saved at once. Construction mode then restarts for the
		// same deco.
		if (commited) {
			PlayerBuildingData = commitedBuilding;
			buildingManager.AddBuildingObject(commitedBuilding, gameObject);
			SE9UnityTools.SetTransformLocalPositionZ(transform, 0);
			tag = "Wallpaper";
			
			PlayerBuildingData.BuildingObject = gameObject;
			
			// The background goes back to the pool before the data is saved.
			BuildingManager.Instance.SavePoolObject (ObjectPoolType.validSectionBackground, validSectionBackground);
			SoundManager.Instance.PlaySe (SoundManager.SeType.se27);
			gameManager.SavePlayerData();
			sectionManager.ClearSectionMasks (LSSectionManager.MaskType.MoveTarget);
			
			// A null check lets callers leave the callback unset.
			if (OnConstructedCompleted != null){
				OnConstructedCompleted();
			}
			// 左寄せなので、mode.NewRightEdgeSectionを左端にする。
			buildingManager.StartDecoConstructionMode(BuildingData, mode.NewRightEdgeSection);
		}
		else {
			// On cancel, the tag, masks, z and background are restored, and the unplaced object is
			// destroyed, so nothing is registered or saved.
			tag = "Wallpaper";
			sectionManager.ClearSectionMasks (LSSectionManager.MaskType.MoveTarget);
			
			SE9UnityTools.SetTransformLocalPositionZ(transform, 0);
			buildingManager.SavePoolObject (ObjectPoolType.validSectionBackground, validSectionBackground);
			Destroy(gameObject);
		}
	}
	#endregion
	#region IBuildingMoveModeTarget implementation
	void IBuildingMoveModeTarget.OnModeStarted (TallaZa.BuildingManagerMode.BuildingMoveMode mode)
	{
		// コライダーの有効化
		//NOTE:Colliderを下げるのでなく、全体の高さを下げて、Colliderの高さを上げている。
		SE9UnityTools.SetTransformLocalPositionZ(transform, -1.5f);
		// Unlike construction, move mode starts green without asking the mode and always creates a
		// new LSMovingDecoPanel. Because of this tag, IsMovingWallpaper reads false during a move.
		tag = "underDeploymentFloor";
		ValidSectionBackgroundState isValid = ValidSectionBackgroundState.ValidSection;
		ShowValidSectionBackground(isValid);
		// 移動モードになった際に移動できるセクションにマスクをかける
		sectionManager.SetSectionMasks (mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		// sidepanel初期化
		var sidePanel = SE9UIManager.CreateWindow<LSMovingDecoPanel>();
		sidePanel.SetMoveMode(mode);
		SE9UIManager.ShowWindow(sidePanel);
	}
	
	void IBuildingMoveModeTarget.OnPositionChanged (TallaZa.BuildingManagerMode.BuildingMoveMode mode)
	{
		SoundManager.Instance.PlaySe (SoundManager.SeType.se29);
		
		if(mode.CanCommit()) {
			ChangeBuildingBackgroundColor(ValidSectionBackgroundState.ValidSection);
		}
		else {
			ChangeBuildingBackgroundColor(ValidSectionBackgroundState.InvalidSection);
		}
		// Snaps with duration 0 and no callback to the new left edge section, after the colour has
		// been set from whether this spot can be committed.
		BuildingObjectUtility.MoveToSection(this, mode.NewLeftEdgeSection, 0, null);
	}
	
	void IBuildingMoveModeTarget.OnModeFinished (TallaZa.BuildingManagerMode.BuildingMoveMode mode, bool commited)
	{
		SE9UnityTools.SetTransformLocalPositionZ(transform, 0);
		// The resting tag comes from the building manager for the current player building, not
		// from a fixed string.
		tag = buildingManager.GetBuildingTag(PlayerBuildingData);
		
		buildingManager.SavePoolObject (ObjectPoolType.validSectionBackground, validSectionBackground);
		
		sectionManager.ClearSectionMasks (LSSectionManager.MaskType.MoveTarget);
		// The snap back with duration 0 runs on both commit and cancel. Only a commit queues the
		// save.
		MoveToCorrectPosition (0);
		
		if(commited) {
			// データ保存　→　1フレ待つ
			SE9UnityTools.CallAfterFrames(1, gameManager.SavePlayerData, this);
		}
	}
	
	PlayerBuilding[] IBuildingMoveModeTarget.GetPlayerBuildings ()
	{
		// Move mode works on this one building. The array has one element even when
		// PlayerBuildingData is null.
		return new PlayerBuilding[] {
			PlayerBuildingData
		};
	}
	#endregion
	#region IBuildingReplaceModeTarget implementation
	public bool IsDeployingNewWallpaper {
		get {
			// True only while the construction tag is set and no player building is bound yet,
			// which is before a new wallpaper is committed.
			return tag == "underDeploymentWallpaper" && playerBuildingData == null;
		}
	}
	
	public bool IsMovingWallpaper {
		get {
			// Uses the same tag test as IsDeployingNewWallpaper, but with a player building
			// already bound.
			return tag == "underDeploymentWallpaper" && playerBuildingData != null;
		}
	}
	
	public PlayerBuilding PlayerBuildingData {
		get {
			return playerBuildingData;
		}
		// Both setters rerun UpdateValidity, so assigning either piece of data refreshes the flag
		// that ShowValidSectionBackground checks.
		set {
			playerBuildingData = value;
			UpdateValidity();
		}
	}

	public Building BuildingData {
		get {
			return buildingData;
		}
		set {
			this.buildingData = value;
			UpdateValidity();
		}
	}
	
	void UpdateValidity() {
		// Starts from true and turns false when a player building exists without its BuildingData.
		// A null player building counts as valid.
		isValid = true;
		if (playerBuildingData != null && playerBuildingData.BuildingData == null) {
			isValid = false;
			return;
		}
		if (buildingData != null && !isValid) {
			isValid = false;
			return;
		}
	}
	
	void OnApplicationPause( bool isPause )
	{ 
	}
	
	/// <summary>
	/// Insert mode passes this lane type when it moves every object back to its section.
	/// </summary>
	public BuildingLaneType LaneType {
		get {
			return BuildingLaneType.Wallpaper;
		}
	}
	
	public int SectionWidth {
		get { 
			// Width in sections from the player building, or 0 while none is bound, for example
			// during construction before a commit.
			return PlayerBuilding == null ? 0 : PlayerBuilding.Width;
		}
	}
	
	public PlayerBuilding PlayerBuilding {
		get {
			return PlayerBuildingData;
		}
	}

	/// <summary>
	/// The explicit interface property and the public PlayerBuilding property both forward to
	/// PlayerBuildingData.
	/// </summary>
	PlayerBuilding IBuildingReplaceModeTarget.PlayerBuilding {
		get {
			return PlayerBuildingData;
		}
	}

	public MonoBehaviour Behaviour {
		get {
			return this;
		}
	}
	
	void IBuildingReplaceModeTarget.OnModeStarted (TallaZa.BuildingManagerMode.BuildingReplaceMode mode)
	{
		SE9UnityTools.SetTransformLocalPositionZ(transform, -1.5f);
		// Starts the same way as move mode, but with the replaceFloor tag and no side panel.
		tag = "replaceFloor";
		ValidSectionBackgroundState isValid = ValidSectionBackgroundState.ValidSection;
		ShowValidSectionBackground(isValid);
		sectionManager.SetSectionMasks (mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
	}


	// 入れ替え完了
	void IBuildingReplaceModeTarget.OnModeFinished (TallaZa.BuildingManagerMode.BuildingReplaceMode mode,bool commited, PlayerBuilding secondTarget)
	{
		// On commit, this object and the swapped partner both animate over 0.5 seconds to their
		// recorded sections, and saving waits one frame. Masks, z, background and tag are restored
		// in either case.
		if(commited) {
			MoveToCorrectPosition(0.5f);
			BuildingObjectUtility.MoveObjectToCorrectSection(secondTarget, 0.5f, null);
			SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
		}
		sectionManager.ClearSectionMasks (LSSectionManager.MaskType.MoveTarget);
		SE9UnityTools.SetTransformLocalPositionZ(transform, 0);
		BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionBackground, validSectionBackground);
		
		tag = BuildingManager.Instance.GetBuildingTag(PlayerBuildingData);
	}
	
	bool IBuildingInsertModeTarget.CanMoveNow {
		get {
			// False while an insert animation started by OnPositionChanged is still running.
			return !insertMode_movingObject;
		}
	}
	#endregion

	#region IBuildingInsertModeTarget implementation
	void IBuildingInsertModeTarget.OnModeStarted (TallaZa.BuildingManagerMode.BuildingInsertMode mode)
	{
		// Insert mode uses its own tag and, like move mode, always starts with a green background.
		tag = "insert";
		// コライダーの有効化
		//NOTE:Colliderを下げるのでなく、全体の高さを下げて、Colliderの高さを上げている。
		SE9UnityTools.SetTransformLocalPositionZ(transform, -1.5f);
		ValidSectionBackgroundState isValid = ValidSectionBackgroundState.ValidSection;
		ShowValidSectionBackground(isValid);
		// 移動モードになった際に移動できるセクションにマスクをかける
		sectionManager.SetSectionMasks (mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		var sidePanel = SE9UIManager.CreateWindow<LSInsertDecoPanel>();
		sidePanel.SetInsertMode(mode);
		SE9UIManager.ShowWindow(sidePanel);
	}
	
	void IBuildingInsertModeTarget.OnPositionChanged (TallaZa.BuildingManagerMode.BuildingInsertMode mode)
	{
		// Exactly one changed building jumps with duration 0, while two or more slide over 0.5
		// seconds. The flag blocks further moves through CanMoveNow until the callback clears it.
		var duration = mode.LastChangedBuildings.Count == 1 ? 0 : 0.5f;
		insertMode_movingObject = true;
		BuildingObjectUtility.MoveObjectToSection (
			mode.LastChangedBuildings, 
			duration, 
			()=>      {
				insertMode_movingObject = false;
			}
		);
		// 移動モードになった際に移動できるセクションにマスクをかける
		sectionManager.SetSectionMasks (mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
	}
	
	void IBuildingInsertModeTarget.OnModeFinished (TallaZa.BuildingManagerMode.BuildingInsertMode mode, bool commited)
	{
		// After a commit, the save is deferred one frame.
		if(commited) {
			SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
		}
		
		sectionManager.ClearSectionMasks (LSSectionManager.MaskType.MoveTarget);
		scenes_id sceneId = LSGameManager.CurrentScene;
		// On both commit and cancel, every building in this context's wallpaper lane for the
		// current scene is put back on its section with duration 0.
		BuildingObjectUtility.MoveAllToCorrectSection(PlayerBuildingData.Context, sceneId, LaneType, 0, null);
		
		SE9UnityTools.SetTransformLocalPositionZ(transform, 0);
		BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionBackground, validSectionBackground);
		tag = BuildingManager.Instance.GetBuildingTag(PlayerBuildingData);
	}
	
	PlayerBuilding[] IBuildingInsertModeTarget.GetPlayerBuildings ()
	{
		// Returns an empty array when no player building is bound, as for a wallpaper not yet
		// committed.
		if (PlayerBuildingData == null) {return new PlayerBuilding[]{};}
		return new PlayerBuilding[] {
			PlayerBuildingData
		};
	}
	#endregion
}
