/*
 * Binds one PlayerBuilding record to its scene object. It creates or reuses the building's sprite,
 * keeps the sprite's building, level, color and scheduled animation in step with the record's
 * status, and fits the collider to the loaded sprite. It is the target of the move, insert and
 * replace placement modes: when a mode starts it changes the object's tag, depth, section masks,
 * valid-section background and UI panel, restores them when the mode finishes, and saves one frame
 * later when the change was committed. Construction, upgrade and level-change timers run on a
 * pooled progress bar whose end event drives the matching completion process. Initialize must be
 * called before Start, or the component disables itself.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVVEVEX;
using EVVEVEX.Promise;
using TallaZa;
using TallaZa.BuildingManagerMode;
using TallaZa.Data;


public class BuildingController : MonoBehaviour, IBuildingController, IBuildingInsertModeTarget, IBuildingMoveModeTarget, IDeploymentTarget, IBuildingReplaceModeTarget
{
	/// <summary>
	/// Message name sent through SendMessage when a move, insert or replace mode starts. The empty
	/// virtual OnPositionChangeProcessStarted below is its default receiver, and subclasses can
	/// override it.
	/// </summary>
	public const string MESSAGE_ON_POSITION_CHANGE_PROCESS_STARTED = "OnPositionChangeProcessStarted";
	/// <summary>
	/// Message name whose default receiver is the empty virtual OnPutToWarehouse below, which
	/// subclasses can override.
	/// </summary>
	public const string MESSAGE_ON_PUT_TO_WAREHOUSE = "OnPutToWarehouse";
	/// <summary>
	/// Name of the child under the pooled valid-section background whose UISprite is recolored and
	/// scaled.
	/// </summary>
	const string VALID_SECTION_BACKGROUND_NAME = "background";
	const string VALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_green";
	const string INVALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_red";
	/// <summary>
	/// Percent format multiplies by 100, so a bonus of 0.15 is shown as "+15%".
	/// </summary>
	private const string BONUS_LABEL_TEXT = "+{0:0%}";
	/// <summary>
	/// Local z the object is pushed to while it is moved or inserted. It is reset to 0 when the
	/// mode finishes.
	/// </summary>
	public const float MOVE_LOCALPOSITION_Z = -3f;
	
	
	
	/// <summary>
	/// May be unassigned as far as HideBonusLabel is concerned, but ShowBonusLabel writes to it for
	/// shop buildings with a nonzero bonus.
	/// </summary>
	public LSUILabel bonusLabel;
	
	/// <summary>
	/// Local position given to the pooled progress bar each time a construction timer starts.
	/// </summary>
	readonly Vector3 PROGRESS_BAR_LOCAL_POSITION = new Vector3 (-100, 300, -1.1f);
	/// <summary>
	/// Added to the background's local position, so the background sits one unit further along z
	/// than the sprite.
	/// </summary>
	readonly Vector3 VALID_SECTION_BACKGROUND_OFFSET = new Vector3 (0, 0, 1);
	
	const string NORMAL_BUILDING_SPRITE_PREFAB_PATH = "Prefab/Buildings/Sprite/NormalBuildingSprite";
	const string BUILDING_RIDE_SPRITE_PREFAB_PATH = "Prefab/Buildings/Sprite/BuildingRideSprite";
	
	/// <summary>
	/// When left empty, PrepareBuildingSprite chooses the ride or normal prefab according to the
	/// record's IsRidable.
	/// </summary>
	[SerializeField]
	[Tooltip ("建物を表示するスプライト. もし指定されない場合は標準のBuildingSpriteが生成される")]
	BuildingSpriteBase sprite;
	
	/// <summary>
	/// When false, PrepareBuildingSprite and FitColliderToSprite return at once. No sprite is
	/// created and the collider keeps its authored size.
	/// </summary>
	[SerializeField]
	bool useBuildingSprite = true;
	
	/// <summary>
	/// Taken from the pool by ShowValidSectionBackground and returned by HideSectionBackground.
	/// ChangeBuildingBackgroundColor dereferences it, so a background must be shown before it is
	/// recolored.
	/// </summary>
	GameObject validSectionBackground;
	/// <summary>
	/// Set by Initialize and checked by Start.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// True when the record has a Building definition. Sprite preparation, timers, backgrounds and
	/// the completion processes all return early when it is false.
	/// </summary>
	bool isValid;
	/// <summary>
	/// Holds the top UIPanel from Awake, plus the progress bar's panel while a timer runs.
	/// </summary>
	LSInvisibleMonoBehaviourDisabler invisibleObjDisabler;

	// BuildingData固有のスプライト情報
	Bounds? spriteBounds;
	
	/// <summary>
	/// Singleton references cached in Awake and used by the placement-mode handlers.
	/// </summary>
	LSSectionManager sectionManager;
	LSScrollManager scrollManager;
	BuildingManager buildingManager;
	ComboManager comboManager;
	LSGameManager gameManager;
	LSPanelEvent lsPanelEvent;
	BuildingIconController buildingIconController;
	
	/// <summary>
	/// Raised by UpdateUnderConstructionStatusBar after the progress bar and notification are
	/// refreshed.
	/// </summary>
	public System.Action OnWaitTimeChanged;		// 待ち時間を短縮したとき
		
	/// <summary>
	/// 建物のアップグレードが開始される直前に発火する
	/// </summary>
	public event Action<PlayerBuilding> OnBuildingUpgradeStarted;
	/// <summary>
	/// 建物のスプライトがロードを終了したときに発火する
	/// </summary>
	public event Action<BuildingSpriteBase> OnSpriteLoaded;
	/// <summary>
	/// 建物の建設が完了したときに発火する
	/// </summary>
	public System.Action OnConstructedCompleted;

	GameObject workPresentBox;		// 完成予定時刻過ぎるまで表示するプレゼントボックス
	ProgressBar workProgressBar;	// 進捗ゲージ (世代交代術後の建物完成プログレスバーはこいつがかぶってきたらバグだぜ)
	/// <summary>
	/// Set by UpdateScheduledAnimation when a running or future schedule exists. Update only checks
	/// schedules while it is true.
	/// </summary>
	bool hasScheduledAnimation;
	/// <summary>
	/// The earliest schedule, by start time, that is either running now or still to come.
	/// </summary>
	ScheduledAnimationBuilding targetScheduledAnimationData;

	// 屋台
	bool insertMode_movingObject;

	#region IBuildingController implementation

	/// <summary>
	/// <see cref="IBuildingController.PlayerBuilding"/>
	/// </summary>
	PlayerBuilding IBuildingController.PlayerBuilding {
		get {
			return this.PlayerBuildingData;
		}
	}

	#endregion

	#region IBuildingMoveModeTarget implementation

	/// <summary>
	/// <see cref="IBuildingMoveModeTarget.OnModeStarted(BuildingMoveMode)"/>
	/// </summary>
	void IBuildingMoveModeTarget.OnModeStarted(BuildingMoveMode mode)
	{
		this.MoveMode_OnModeStarted(mode);
	}

	/// <summary>
	/// <see cref="IBuildingMoveModeTarget.OnPositionChanged(BuildingMoveMode)"/>
	/// </summary>
	void IBuildingMoveModeTarget.OnPositionChanged(BuildingMoveMode mode)
	{
		this.MoveMode_OnPositionChanged(mode);
	}

	/// <summary>
	/// <see cref="IBuildingMoveModeTarget.OnModeFinished(BuildingMoveMode, bool)"/>
	/// </summary>
	void IBuildingMoveModeTarget.OnModeFinished(BuildingMoveMode mode, bool commited)
	{
		this.MoveMode_OnModeFinished(mode, commited);
	}

	/// <summary>
	/// <see cref="IBuildingMoveModeTarget.GetPlayerBuildings()"/>
	/// </summary>
	PlayerBuilding[] IBuildingMoveModeTarget.GetPlayerBuildings()
	{
		// The placement modes take an array of records; this target always supplies only its own.
		return new[]{ this.PlayerBuildingData };
	}

	#endregion


	#region IBuildingReplaceModeTarget implementation

	/// <summary>
	/// <see cref="IBuildingReplaceModeTarget.PlayerBuilding"/>
	/// </summary>
	PlayerBuilding IBuildingReplaceModeTarget.PlayerBuilding {
		get {
			return this.PlayerBuildingData;
		}
	}

	/// <summary>
	/// <see cref="IBuildingReplaceModeTarget.OnModeStarted(BuildingReplaceMode)"/>
	/// </summary>
	void IBuildingReplaceModeTarget.OnModeStarted(BuildingReplaceMode mode)
	{
		// タグ変更
		base.gameObject.tag = "replace";
		// 色変更メッセージ
		this.SendMessage(BuildingController.MESSAGE_ON_POSITION_CHANGE_PROCESS_STARTED, SendMessageOptions.DontRequireReceiver);
		// アイコン非表示
		buildingIconController.VisibleIcon(false);
		// 古いから持ってきた
		this.ShowValidSectionBackground(ValidSectionBackgroundState.ValidSection);
		// 色を置き換える可能性のあるセクションの色を変更
		this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		// The replace panel is created and bound to this mode before it is shown.
		var panel = SE9UIManager.CreateWindow<LSReplaceBuildingPanel>(string.Empty, true);
		panel.SetReplaceMode(mode);
		SE9UIManager.ShowWindow(panel, false, true);
	}

	/// <summary>
	/// <see cref="IBuildingReplaceModeTarget.OnModeFinished(BuildingReplaceMode, bool, PlayerBuilding)"/>
	/// </summary>
	void IBuildingReplaceModeTarget.OnModeFinished(BuildingReplaceMode mode, bool commited,PlayerBuilding secondTarget)
	{
		// 完了だった場合は建物の場所がかわっているので補正
		if(commited)
		{
			// After a committed replace the two buildings have exchanged sections, so this object
			// and the second target each slide to their recorded section over half a second.
			MoveToCorrectPosition(0.5f);
			BuildingObjectUtility.MoveObjectToCorrectSection(secondTarget, 0.5f);

			// オブジェクトが置けないところを使って
			// コンボが適用されなくなる問題に対応
			ComboManager.Instance.UpdateComboMap();
			// The save is deferred one frame through CallAfterFrames, with this component passed
			// as the owner.
			SE9UnityTools.CallAfterFrames(1,new Action(LSGameManager.Instance.SavePlayerData),this);
		}
		// The cleanup from here on runs whether the replace was committed or cancelled.
		sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);
		UpdateIcon();
		HideSectionBackground();
		// Replaces the "replace" tag set at mode start with the tag derived from the record.
		base.tag = buildingManager.GetBuildingTag(PlayerBuildingData);
		SE9UIManager.CloseWindow<LSReplaceBuildingPanel>();
	}

	#endregion

	#region IBuildingInsertModeTarget implementation

	bool IBuildingInsertModeTarget.CanMoveNow
	{
		// Insert mode must not apply another position while the buildings from the previous shift
		// are still sliding.
		get {return !this.insertMode_movingObject;}
	}

	/// <summary>
	/// <see cref="IBuildingInsertModeTarget.OnModeStarted(BuildingInsertMode)"/>
	/// </summary>
	void IBuildingInsertModeTarget.OnModeStarted(BuildingInsertMode mode)
	{
		this.InsertMode_OnModeStarted(mode);
	}

	/// <summary>
	/// <see cref="IBuildingInsertModeTarget.OnPositionChanged(BuildingInsertMode)"/>
	/// </summary>
	void IBuildingInsertModeTarget.OnPositionChanged(BuildingInsertMode mode)
	{
		this.InsertMode_OnPositionChanged(mode);
	}

	/// <summary>
	/// <see cref="IBuildingInsertModeTarget.OnModeFinished(BuildingInsertMode, bool)"/>
	/// </summary>
	void IBuildingInsertModeTarget.OnModeFinished(BuildingInsertMode mode, bool commited)
	{
		this.InsertMode_OnModeFinished(mode, commited);
	}

	/// <summary>
	/// <see cref="IBuildingInsertModeTarget.GetPlayerBuildings()"/>
	/// </summary>
	PlayerBuilding[] IBuildingInsertModeTarget.GetPlayerBuildings()
	{
		return new[]{ this.PlayerBuildingData };
	}

	#endregion
	
	/// <summary>
	/// Set only by Initialize. It is null before then, and the getters below return null, 0 or true
	/// in that case.
	/// </summary>
	public PlayerBuilding PlayerBuildingData {
		get;
		private set;
	}
	
	public StreetContext Context {
		get {
			if (this.PlayerBuildingData == null)
				return null;

			return this.PlayerBuildingData.Context;
		}
	}
	
	public BuildingSpriteBase Sprite {
		get {
			return this.sprite;
		}
	}
	
	public Building BuildingData {
		get {
			if (this.PlayerBuildingData == null)
				return null;
			
			return this.PlayerBuildingData.BuildingData;
		}
	}
	
	/// <summary>
	/// True while GachaSeries is set. ConstructionEndProcess clears the series after showing the
	/// prize dialog, so this turns false again.
	/// </summary>
	public bool IsPremiumGachaBuilding {
		get {
			return this.GachaSeries != null;
		}
	}

	/// <summary>
	/// Reports false when no icon controller is attached.
	/// </summary>
	public bool IsCollecting {
		get {
			return this.buildingIconController != null ? this.buildingIconController.IsCollecting : false;
		}
	}
	
	/// <summary>
	/// Always the building lane. InsertMode_OnModeFinished passes it when realigning every building
	/// in the lane.
	/// </summary>
	public BuildingLaneType LaneType {
		get {
			return BuildingLaneType.Building;
		}
	}
	
	/// <summary>
	/// Width in sections, or 0 before Initialize.
	/// </summary>
	public int SectionWidth {
		get {
			if (this.PlayerBuildingData == null)
				return 0;
			return  this.PlayerBuildingData.Width;
		}
	}
	
	public void UpdateIcon()
	{
		this.buildingIconController.UpdateIcon();
	}
	
	/// <summary>
	/// Reports true when no record is bound yet.
	/// </summary>
	public bool IsConstructionCompleted {
		get {
			return (this.PlayerBuildingData == null) || this.PlayerBuildingData.IsConstructed;
		}
	}
	
	public GachaSeries GachaSeries { get; set; }
	
	public LSPremiumGachaController.CostType GachaCostType { get; set; }
	
	/// <summary>
	/// Passed to the premium prize dialog when construction completes.
	/// </summary>
	public int AddStampCount { get; set; }
	
	/// <summary>
	/// Throws for a null record. isValid is false when the record has no Building, and that
	/// disables sprite preparation and most of the later processing.
	/// </summary>
	public void Initialize(PlayerBuilding playerBuildingData)
	{
		if (playerBuildingData == null) {
			throw new ArgumentNullException("playerBuildingData");
		}
		
		this.PlayerBuildingData = playerBuildingData;
		this.isValid = this.PlayerBuildingData.Building != null;
		this.initialized = true;
	}
	
	/// <summary>
	/// Fetches sibling components and the singletons, hides the bonus label, and registers the top
	/// UIPanel with the invisible-object disabler, adding the disabler if it is missing.
	/// </summary>
	protected virtual void Awake()
	{
		this.buildingIconController = this.GetComponent<BuildingIconController>();

		this.lsPanelEvent = this.GetComponent<LSPanelEvent>();

		HideBonusLabel();

		this.invisibleObjDisabler = SE9UnityTools.GetOrAddComponent<LSInvisibleMonoBehaviourDisabler>(this.gameObject);
		var topPanel = GetComponent<UIPanel>();
		this.invisibleObjDisabler.AddTarget(topPanel);

		this.gameManager = LSGameManager.Instance;
		this.sectionManager = LSSectionManager.Instance;
		this.scrollManager = LSScrollManager.Instance;
		this.buildingManager = BuildingManager.Instance;
		this.comboManager = ComboManager.Instance;
	}

	// Use this for initialization
	protected virtual void Start ()
	{
		// Without Initialize the record is null and the later steps would dereference it, so the
		// component disables itself instead.
		if (this.initialized == false) {
			Debug.LogWarning("BuildingController.Initialize() must be called before BuildingController.Start()");
			this.enabled = false;
			return;
		}
		
		if (this.isValid == true) {
			this.PrepareBuildingSprite();
		}

		// Runs even for invalid buildings; it resets the schedule state and returns early when no
		// sprite exists.
		this.UpdateScheduledAnimation();
	}

	// Update is called once per frame
	protected virtual void Update()
	{
		// Each frame the chosen schedule is checked. While now lies inside its window and the
		// sprite is not already showing it, the sprite is pointed at the schedule, its asset
		// bundle is downloaded, and then the animation is refreshed. Once the window has passed,
		// the next schedule is looked up. For example, with a window from 10:00 to 12:00, at 11:00
		// the download starts once, and at 12:01 UpdateScheduledAnimation picks the next schedule
		// or clears the state.
		if (this.hasScheduledAnimation) {
			var now = LSDateTime.JapanNow;
			if (this.targetScheduledAnimationData != null) {
				if (this.targetScheduledAnimationData.StartDatetime < now && now < this.targetScheduledAnimationData.EndDatetime) {
					// Comparing against the sprite's current schedule stops the download from
					// starting again on every frame.
					if (this.Sprite.TargetScheduledAnimationData == null || Sprite.TargetScheduledAnimationData != targetScheduledAnimationData) {
						this.Sprite.TargetScheduledAnimationData = this.targetScheduledAnimationData;
						var downloader = new LSScheduledAnimationBuildingAssetBundleDownloader();
						downloader.Download(this.Sprite.TargetScheduledAnimationData).Then(() => {
							this.UpdateAnimation();
						});
					}
				} else if (now > this.targetScheduledAnimationData.EndDatetime) {
					this.UpdateScheduledAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Resets the schedule state, then walks this building's schedules in start order and keeps the
	/// first one that is still to come or running now, skipping any whose window has ended. With A
	/// already ended, B running and C in the future, B is kept. The method always ends by
	/// refreshing the animation.
	/// </summary>
	private void UpdateScheduledAnimation() {
		this.hasScheduledAnimation = false;
		this.targetScheduledAnimationData = null;
		if (this.Sprite == null) return;
		this.Sprite.TargetScheduledAnimationData = null;
		// BuildingData must be non-null here, which holds once Initialize has run.
		var scheduledAnims = LSGameManager.GameContext.ScheduledAnimationBuildings.FindAllByBuildingId(this.BuildingData.Id).ToList();
		if (scheduledAnims.Any()) {
			scheduledAnims = scheduledAnims.OrderBy(x => x.StartDatetime).ToList();
			var now = LSDateTime.JapanNow;
			foreach (var schedule in scheduledAnims) {
				if (schedule.StartDatetime > now ||
				   (schedule.StartDatetime < now && now < schedule.EndDatetime)) {
					this.targetScheduledAnimationData = schedule;
					this.hasScheduledAnimation = true;
					break;
				}
			}
		}
		this.UpdateAnimation();
	}
	
	/// <summary>
	/// When no sprite is assigned, creates one from a Resources prefab. It then names the sprite
	/// after the building, subscribes to its Loaded event, and keeps it disabled while the building
	/// is under construction, upgrading, deploying or changing level. The completion processes
	/// enable it again.
	/// </summary>
	protected virtual void PrepareBuildingSprite()
	{
		if (!this.useBuildingSprite) return;
		if (this.sprite == null) {
			string spritePath;
			if (!this.PlayerBuildingData.IsRidable) {
				spritePath = NORMAL_BUILDING_SPRITE_PREFAB_PATH;
			} else {
				spritePath = BUILDING_RIDE_SPRITE_PREFAB_PATH;
			}

			// 不足している場合、自動生成する
			var prefab = Resources.Load<GameObject> (spritePath);
			if (prefab == null)
			{
				// A missing prefab leaves sprite null; later sprite-dependent calls then skip
				// their work.
				Debug.LogError("Failed to sprite prefab: " + spritePath);
				return;
			}
			// Spawned at this object's position, then given the same layer, parented and set to
			// unit local scale so it renders with the building.
			var instance = (GameObject)Instantiate(prefab,
			                               this.transform.position,
			                               Quaternion.identity);
			
			instance.layer = this.gameObject.layer;
			var instanceTransform = instance.transform;
			instanceTransform.parent = this.transform;
			instanceTransform.localScale = Vector3.one;
			this.sprite = instance.GetComponent<BuildingSpriteBase>();
		}
		
		this.Sprite.name = string.Format ("Sprite - {0}", this.PlayerBuildingData.Name);
		// Sprite_Loaded fits the collider once the animation has loaded. OnDestroy removes this
		// handler.
		this.Sprite.Loaded += Sprite_Loaded;
		
		if (this.PlayerBuildingData.Status == player_buildings_status.UnderConstructing || 
		    this.PlayerBuildingData.Status == player_buildings_status.UnderUpgrading ||
		    this.PlayerBuildingData.Status == player_buildings_status.Deploying ||
		    this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging) {
			this.Sprite.enabled = false;
		} 

		// Pushes the current parameters to the sprite even while it stays disabled.
		this.UpdateAnimation();
	}
	
	/// <summary>
	/// BuildingSpriteにPlayerBuildingの情報をセットする
	/// </summary>
	protected virtual void UpdateSpriteParameters()
	{
		if (this.Sprite == null)
			return;
		if (this.PlayerBuildingData.Building == null)
			return; // 非対応建物
		if (this.PlayerBuildingData.Status == player_buildings_status.UnderConstructing || 
		    this.PlayerBuildingData.Status == player_buildings_status.UnderUpgrading ||
		    this.PlayerBuildingData.Status == player_buildings_status.Deploying ||
		    this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging)
		{
			this.Sprite.Building = null;
			return;
		}
		
		this.Sprite.Building = this.PlayerBuildingData.Building;
		this.Sprite.Level = (this.PlayerBuildingData.AppearanceLevel.HasValue == true)
										? this.PlayerBuildingData.AppearanceLevel.Value
										: this.PlayerBuildingData.Level;

		// Only house records carry a color; for every other record type the sprite's color is
		// cleared.
		var house = this.PlayerBuildingData as PlayerHouseBuilding;
		if (house == null)
		{
			this.Sprite.Color = null;
		}
		else
		{
			this.Sprite.Color = house.Color;
		}

		// IsGeneratingItem can only be set on the concrete BuildingSprite type.
		var buildingSprite = this.Sprite as BuildingSprite;
		if (buildingSprite != null)
		{
			buildingSprite.IsGeneratingItem = this.PlayerBuildingData.IsGeneratingItem();
		}
	}
	
	/// <summary>
	/// Shared refresh used by item generation, color changes, schedule changes and sprite
	/// preparation. It does nothing without a sprite.
	/// </summary>
	protected void UpdateAnimation()
	{
		if (this.Sprite != null)
		{
			this.UpdateSpriteParameters();
			this.Sprite.UpdateAnimation();
		}
	}
	
	/// <summary>
	/// Leaves spriteBounds unchanged when the animation is not loaded or has no mesh, so an earlier
	/// value can remain.
	/// </summary>
	private void ReadSpriteBounds()
	{
		if ((this.Sprite != null) && (this.Sprite.IsAnimationLoaded == true)) {
			var mesh = this.Sprite.GetSpriteMesh(false);
			if (mesh != null)
				this.spriteBounds = mesh.bounds;
		}
	}
	
	/// <summary>
	/// The collider is fitted before listeners are notified, so OnSpriteLoaded subscribers already
	/// see the fitted collider.
	/// </summary>
	protected void Sprite_Loaded(BuildingSpriteBase sender)
	{
		this.FitColliderToSprite();
		if (this.OnSpriteLoaded != null)
		{
			this.OnSpriteLoaded(sender);
		}
	}

	protected virtual void OnApplicationPause(bool isPause)
	{
		// On resume the wait is passed through ShortenConstrustWaitTime with no reduction, which
		// redraws the bar and notification against the current time.
		if (!isPause)
		{
			ShortenConstrustWaitTime();
		}
	}
	
	/// <summary>
	/// Only construction and upgrade waits are shortened. The reduced wait is written back through
	/// SetWaitTime, its out value is ignored, and then the bar and notification are redrawn. For
	/// example, a wait of 3600 with decreamentTime 600 becomes 3000.
	/// </summary>
	public void ShortenConstrustWaitTime(int decreamentTime =0)
	{
		if (this.isValid == false)
			return;
		
		var status = this.PlayerBuildingData.Status;
		if (status == player_buildings_status.UnderConstructing ||
		    status == player_buildings_status.UnderUpgrading) {
			int waitTime = this.PlayerBuildingData.GetWaitTime();
			waitTime -= decreamentTime;
			int retValue;
			this.PlayerBuildingData.SetWaitTime(waitTime, out retValue);
			UpdateUnderConstructionStatusBar();
		}
	}
	
	/// <summary>
	/// A new building from the shop is tagged "underDeployment" and the camera is brought in front
	/// of it; an existing building is tagged "move". Both then get the raised z, hidden icons, the
	/// green background, the shop bonus label and the masks of sections they may use.
	/// </summary>
	protected virtual void MoveMode_OnModeStarted(BuildingMoveMode mode)
	{
		if (mode.IsTargetNewBuilding)
		{
			base.tag = "underDeployment";
			this.scrollManager.MoveCameraInFrontOf(this.transform, false);
		}
		else
		{
			base.tag = "move";
		}

		this.SendMessage(BuildingController.MESSAGE_ON_POSITION_CHANGE_PROCESS_STARTED, SendMessageOptions.DontRequireReceiver);
		SE9UnityTools.SetTransformLocalPositionZ(this.transform, MOVE_LOCALPOSITION_Z);
		this.buildingIconController.VisibleIcon(false);
		this.ShowValidSectionBackground(ValidSectionBackgroundState.ValidSection);
		this.ShowBonusLabel();
		
		this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		
		var panel = SE9UIManager.CreateWindow<LSMovingBuildingPanel>(string.Empty, true);

		// The panel type follows the same split: Shopping for a new building, Moving for an
		// existing one.
		if (mode.IsTargetNewBuilding)
		{
			panel.SetPanel(mode, LSMovingBuildingPanel.MovingType.Shopping);
		}
		else
		{
			panel.SetPanel(mode, LSMovingBuildingPanel.MovingType.Moving);
		}
		SE9UIManager.ShowWindow(panel, false, true);

		// When the deploying building is the configured gift-from-friend building, a notice naming
		// the sender is shown. If the setting is absent, -1 is used for the comparison. When the
		// notice closes, the level 1 asset bundle is downloaded behind a waiting animation.
		if (this.PlayerBuildingData.Status == player_buildings_status.Deploying &&
		    this.BuildingData.Id == LSGameManager.GameContext.BalanceSettings.GiftFriendBuildingId.GetValueOrDefault(-1))
		{
			var panel2 = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
			panel2.SetTitle(Localization.instance.Get("GiftFriendBuilding_ReceiveTitle"));
			var giftBuildings = LSGameManager.GameContext.PlayerGiftBuildings;

			var profile = default(LSFriendProfile);
			if (giftBuildings.Any())
			{
				// The sender comes from the first gift record and is looked up only in the friend
				// cache. Without a cached profile, the localized unknown-player name is used.
				var friendId = giftBuildings.FirstOrDefault().FromPlayerId;
				var friendManager = LSFriendManager.Instance;
				if (friendManager.Cached)
				{
					var friend = friendManager.FindByPlayerIdFromCache(friendId, false);
					if (friend != null && friend.LineProfile != null) profile = friend.LineProfile;
				}
			}
			var name = profile != null ? profile.GetDisplayName(10) : Localization.instance.Get("Common_UnknownPlayer");

			panel2.SetMessage(string.Format(Localization.instance.Get("GiftFriendBuilding_ReceiveMessaage"), name));
			panel2.SetDialogType(ConfirmDialogType.NoCancel);
			panel2.OnClose += () => {
				var loading = LoadingAnimationManager.Instance.ShowWaitingAnimation();
				var downloader = new LSBuildingAssetBundleDownloader();
				downloader.DownloadForMyStreet(this.PlayerBuildingData.Building, 1)
					.Then((callback) => {
						callback.OnSuccess();
					}).Finally(() => {
						loading.Dismiss();
					});
			};
			SE9UIManager.ShowWindow(panel2, false, true);
		}

	}
	
	/// <summary>
	/// Plays a sound, colors the background by whether the new position can be committed, hides the
	/// bonus label, and snaps the object to the mode's new left-edge section without animation.
	/// </summary>
	protected virtual void MoveMode_OnPositionChanged(BuildingMoveMode mode)
	{		
		SoundManager.Instance.PlaySe(SoundManager.SeType.se29);

		if (mode.CanCommit())
		{
			this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.ValidSection);
		}
		else
		{
			this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.InvalidSection);
		}

		this.HideBonusLabel();
		BuildingObjectUtility.MoveToSection(this, mode.NewLeftEdgeSection, 0);
	}
	
	/// <summary>
	/// Removes the move-mode visuals in every case and snaps the object back to the section stored
	/// in its record. A commit refreshes combos and saves one frame later. For a new building the
	/// record becomes UnderConstructing with Modified set to now; the timer then starts and a local
	/// notification is registered for the remaining time.
	/// </summary>
	protected virtual void MoveMode_OnModeFinished(BuildingMoveMode mode, bool commited)
	{
		SE9UnityTools.SetTransformLocalPositionZ(this.transform, 0f);
		this.buildingIconController.UpdateIcon();
		this.HideBonusLabel();
		this.HideSectionBackground();
		this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);
		
		this.MoveToCorrectPosition(0);
		
		if (commited == true)
		{
			this.comboManager.UpdateComboMap();
			SE9UnityTools.CallAfterFrames(1,new Action(this.gameManager.SavePlayerData),this);
		}
		if (mode.IsTargetNewBuilding)
		{
			this.PlayerBuildingData.Status = player_buildings_status.UnderConstructing;
			this.PlayerBuildingData.Modified = LSDateTime.JapanNow;
			// StartConstructionTimer either attaches the progress bar or, when no time remains,
			// finishes construction at once.
			StartCoroutine(StartConstructionTimer());
			
			if (this.IsPremiumGachaBuilding)
			{
				this.PlayPremiumGachaBuildEffect();
			}
			
			int waitTime = this.PlayerBuildingData.GetRemainConstructionTime();
			SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotification(
				NotifyType.BuildDeployment, this.PlayerBuildingData.Id, this.PlayerBuildingData.BuildingData.Name, waitTime);
			
			SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
		}
		
		// The tag is restored last, after the record's status may have changed above.
		base.tag = this.buildingManager.GetBuildingTag(this.PlayerBuildingData);
	}
	
	/// <summary>
	/// Prepares the object in the same way as move mode, but uses the "insert" tag and the insert
	/// panel.
	/// </summary>
	protected virtual void InsertMode_OnModeStarted(BuildingInsertMode mode)
	{
		base.tag = "insert";
		this.SendMessage(BuildingController.MESSAGE_ON_POSITION_CHANGE_PROCESS_STARTED, SendMessageOptions.DontRequireReceiver);
		this.buildingIconController.VisibleIcon(false);
		
		SE9UnityTools.SetTransformLocalPositionZ(this.transform, MOVE_LOCALPOSITION_Z);
		this.ShowValidSectionBackground(ValidSectionBackgroundState.ValidSection);
		this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		var panel = SE9UIManager.CreateWindow<LSInsertBuildingPanel>(string.Empty, true);
		panel.SetInsertMode(mode);
		SE9UIManager.ShowWindow(panel, false, true);
	}
	
	protected virtual void InsertMode_OnPositionChanged(BuildingInsertMode mode)
	{
		// A single changed building snaps at once, while several changed buildings slide over half
		// a second. The flag blocks further moves until the completion callback clears it. Masks
		// are recomputed because the occupied sections have changed.
		float moveDuration = (mode.LastChangedBuildings.Count == 1) ? 0 : 0.5f;
		this.insertMode_movingObject = true;
		BuildingObjectUtility.MoveObjectToSection(mode.LastChangedBuildings, moveDuration, () =>
		{
			this.insertMode_movingObject = false;
		});
		this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
		
	}
	
	/// <summary>
	/// After the mode ends, every building in this lane of the current scene is realigned to its
	/// recorded section, since an insertion can shift several of them.
	/// </summary>
	protected virtual void InsertMode_OnModeFinished(BuildingInsertMode mode, bool commited)
	{
		if (commited == true)
		{
			ComboManager.Instance.UpdateComboMap();
			SE9UnityTools.CallAfterFrames(1,new Action(gameManager.SavePlayerData),this);
		}
		scenes_id scene = LSGameManager.CurrentScene;
		BuildingObjectUtility.MoveAllToCorrectSection(this.Context, scene, this.LaneType, 0, null);
		
		base.tag = buildingManager.GetBuildingTag(this.PlayerBuildingData);
		SE9UnityTools.SetTransformLocalPositionZ(this.transform, 0f);
		this.buildingIconController.UpdateIcon();
		this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);
		HideSectionBackground();
		SE9UIManager.CloseWindow<LSInsertBuildingPanel>();
	}
	
	/// <summary>
	/// If time remains, this tags the object "underConstruction" (except during a level change) and
	/// starts the present box animation. It then attaches a pooled progress bar that animates from
	/// the percentage already done up to 100 over the remaining seconds, and the bar's end event
	/// calls the matching completion process. With no time left, completion runs at once with no
	/// sender, which counts as skipped.
	/// </summary>
	public IEnumerator StartConstructionTimer()
	{
		if(this.isValid==false)
			yield break;
		
		int remainTime = this.PlayerBuildingData.GetRemainConstructionTime();
		if(remainTime > 0)
		{
			if(this.PlayerBuildingData.Status != player_buildings_status.UnderLevelChanging) 
			{
				this.gameObject.tag ="underConstruction";
			}
		
			var presentController = this.GetComponentInChildren<PresentBoxController>();
			if(presentController != null)
			{
				presentController.StartAnimation();
			}
			
			var progressBarObject = BuildingManager.Instance.GetPoolObject(ObjectPoolType.progressBar);
			progressBarObject.transform.parent = transform;
			progressBarObject.transform.localScale = new Vector3 (1, 2, 1);
			progressBarObject.transform.localPosition = PROGRESS_BAR_LOCAL_POSITION;
			progressBarObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			workProgressBar = progressBarObject.GetComponent<ProgressBar>();
			this.invisibleObjDisabler.AddTarget(workProgressBar.GetComponent<UIPanel>());
			
			// 進捗バー更新
			int wait_time = this.PlayerBuildingData.GetWaitTime();
			int elapsedTime = this.PlayerBuildingData.GetElapsedConstructionTime();
			// Requires the level's WaitTime to have a value; Value on an empty nullable throws.
			int totalWaitTime = this.PlayerBuildingData.NowLevelData.WaitTime.Value;
			// During a level change, the total is the record's own wait instead of the level's
			// wait time.
			if (this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging) totalWaitTime = wait_time;
			// Time already cut from the wait counts as done. With a total of 1000, a wait cut to
			// 800 and 300 seconds elapsed, 300 + 200 = 500 of 1000 is passed.
			var progressBarStartPercentage = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime + (totalWaitTime - wait_time));
			this.workProgressBar.progressPercentage = progressBarStartPercentage;
			if (this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging) {
				// Removing the handler before adding it keeps a reused pooled bar or a restarted
				// timer from firing the handler twice.
				this.workProgressBar.OnProgressEnd -= LevelChangeEndProcess;
				this.workProgressBar.OnProgressEnd += LevelChangeEndProcess;
			} else {
				this.workProgressBar.OnProgressEnd -= ConstructionEndProcess;
				this.workProgressBar.OnProgressEnd += ConstructionEndProcess;
			}

			this.workProgressBar.ExecuteUpdateWithAnimation((float)progressBarStartPercentage, 100, remainTime, false);
			this.lsPanelEvent.panelType = PanelType.BuildTime;

			yield return null;
		}
		else
		{
			if(this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging)
			{
				LevelChangeEndProcess();
			} 
			else 
			{
				ConstructionEndProcess();
			}
		}
	}
	
	/// <summary>
	/// 建設終了時の処理
	/// </summary>
	void ConstructionEndProcess(ProgressBar sender=null)
	{
		if (this.isValid == false)
			return;
		
		bool skipped = false;
		if (sender == null)
		{
			skipped = true;
		}
		
		if (this.workProgressBar != null) {
			// Unsubscribed before pooling so the next owner of the bar does not call back into
			// this building.
			this.workProgressBar.OnProgressEnd -= ConstructionEndProcess;
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.progressBar, this.workProgressBar.gameObject);
			this.invisibleObjDisabler.RemoveTarget(this.workProgressBar.GetComponent<UIPanel>());
			this.workProgressBar = null;
		}
		
		var presentController = this.GetComponentInChildren<PresentBoxController>();
		if(presentController != null)
		{
			presentController.HidePresentBox();
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.PresentBox, presentController.gameObject);
		}
		
		if (!skipped)
		{
			SoundManager.Instance.PlaySe(SoundManager.SeType.se28);
		}
		
		// Read before the status is overwritten below, so an upgrade finishes through
		// EndBuildingUpgrade and a new construction is logged instead.
		if (this.PlayerBuildingData.Status == player_buildings_status.UnderUpgrading)
		{
			EndBuildingUpgrade();
		}
		else
		{
			APISingletonModel<LogActionAPI>.Instance.LogBuildingCompleted((buildings_id)this.PlayerBuildingData.BuildingId);
		}

		if (this.lsPanelEvent != null) {
			this.lsPanelEvent.panelType = BuildingManager.Instance.GetBuildingPanelType(this.PlayerBuildingData.BuildingData);
		}
		
		this.PlayerBuildingData.Status = player_buildings_status.ConstructCompleted;
		
		var type = this.PlayerBuildingData.BuildingType;
		if (type == buildings_building_type.House) {
			// 住人生成
			this.CreateBuildingResident();
		}
		
		// Only the construction tag is replaced, so a tag set by an active placement mode is left
		// as it is.
		if (this.tag.Equals("underConstruction")) {
			this.tag = BuildingManager.Instance.GetBuildingTag(this.PlayerBuildingData);
		}
		
		var iconController = this.GetComponent(typeof(BuildingIconController)) as BuildingIconController;
		if (iconController != null) {
			iconController.UpdateIcon();
		}
		
		// 建設完了ボーナスの発生
		if (LSGameManager.CurrentData == DataType.Player) {

			var expValue = this.PlayerBuildingData.Level;
			if (skipped) {
				LSGameManager.GameContext.Player.AddExperience(expValue);
			} else {
				for (int i = 0; i < this.PlayerBuildingData.Level; ++i)
				{
					FlyingStatusObjectManager.StartFlyingFrom(this.gameObject, FlyingObjectType.Star);
				}
			}
		}
		
		if (this.IsPremiumGachaBuilding && this.PlayerBuildingData.BuildingData != null) {
			var dialog = SE9UIManager.CreateWindow<LSPremiumGetPrizeDialog>(string.Empty, true);
			dialog.Series = this.GachaSeries;
			dialog.CostType = GachaCostType;
			dialog.AddStampCount = this.AddStampCount;
			dialog.SetImageAndTitle(this.PlayerBuildingData.BuildingData);
			SE9UIManager.ShowWindow(dialog, false, true);
			// Clearing the series makes IsPremiumGachaBuilding false, so the dialog is shown only
			// once.
			this.GachaSeries = null;
		}
		
		LSGameManager.GameContext.Street.PlayerActivities.ConstructBuilding(this.PlayerBuildingData.BuildingData, this.PlayerBuildingData.ConstructionCompletedAt, 1);
		
		if(this.OnConstructedCompleted != null)
		{
			this.OnConstructedCompleted();
		}
		
		if (this.Sprite != null)
		{
			this.UpdateSpriteParameters();
			this.Sprite.enabled = true;
		}

		ComboManager.Instance.UpdateComboMap();
		
		/////////////////////////////////////////
		// hack
		if (this.PlayerBuildingData.BuildingId == 59 && FishGameManager.Instance != null)
		{
			FishGameManager.Instance.StartGame();
		}
		/////////////////////////////////////////
		HideBonusLabel();
	}
	
	/// <summary>
	/// 世代交換術で建物の見た目が変化し終了した時の処理
	/// </summary>
	void LevelChangeEndProcess(ProgressBar sender=null)
	{
		if (this.isValid == false)
			return;
		
		bool skipped = false;
		if (sender == null)
		{
			skipped = true;
		}
		
		var type = this.PlayerBuildingData.BuildingType;

		if (this.workProgressBar != null) {
			this.workProgressBar.OnProgressEnd -= LevelChangeEndProcess;
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.progressBar, this.workProgressBar.gameObject);
			this.invisibleObjDisabler.RemoveTarget(this.workProgressBar.GetComponent<UIPanel>());
			this.workProgressBar = null;
		}

		var presentController = this.GetComponentInChildren<PresentBoxController>();
		if(presentController != null)
		{
			presentController.HidePresentBox();
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.PresentBox, presentController.gameObject);
		}

		if (!skipped)
		{
			SoundManager.Instance.PlaySe(SoundManager.SeType.se28);
		}
		
		// ここでレベルアップ扱いに
		LSGameManager.GameContext.Street.PlayerActivities.BuildingLevelChange(this.PlayerBuildingData.BuildingData, 1);
		LSGameManager.Instance.SavePlayerData();
		
		APISingletonModel<LogActionAPI>.Instance.LogBuildingLevelChangeCompleted((buildings_id)this.PlayerBuildingData.BuildingId, this.PlayerBuildingData.AppearanceLevel.Value);

		if (this.lsPanelEvent != null) {
			this.lsPanelEvent.panelType = BuildingManager.Instance.GetBuildingPanelType(this.PlayerBuildingData.BuildingData);
		}
		
		this.PlayerBuildingData.Status = player_buildings_status.ConstructCompleted;
		
		var iconController = this.GetComponent(typeof(BuildingIconController)) as BuildingIconController;
		if (iconController != null) {
			iconController.UpdateIcon();
		}
		
		if (this.Sprite != null)
		{
			this.UpdateSpriteParameters();
			this.Sprite.enabled = true;
		}
		HideBonusLabel();
	}

	/// <summary>
	/// 住人生成
	/// </summary>
	private void CreateBuildingResident()
	{
		if (this.isValid == false)
			return;
		
		var playerHouse = this.PlayerBuildingData as PlayerHouseBuilding;
		var manager = CharacterObjectManager.Instance;
		if (playerHouse == null)
			return;
		
		var residents = playerHouse.FillResidents();
		if (residents != null) {
			foreach (var resident in residents)
			{
				manager.GetOrGenerate(resident);

				// あり子はポップアップからと同様はるちゃんからもらえるのでスルー
				if (!(resident is PlayerUniqueCharacterTableItem) || ((PlayerUniqueCharacterTableItem)resident).CharacterId != characters_id.Alice)
					StartCoroutine(ShowWelcomeResidentPanel (resident));
			}
		}
	}

	/// <summary>
	/// Polls every half second until the play button has been pushed, then waits three more
	/// seconds. The panel is dropped if the player's own scene is no longer active.
	/// </summary>
	private IEnumerator ShowWelcomeResidentPanel (PlayerCharacter resident)
	{
		// 新規プレイヤーだとイベント上デザインされてないのでスキップ！
		while (LSGameManager.WasPlayButtonPushed == false)
			yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(3);

		if (LSGameManager.IsPlayerScene == false)
			yield break;

		var panel=SE9UIManager.CreateWindow<WelcomePanel>(string.Empty, true);
		panel.NewResident=resident;
		SE9UIManager.ShowWindow(panel, false, true);
	}
	
	/// <summary>
	/// Recomputes the bar from the current wait, animates it over the remaining time and
	/// re-registers the local notification. The bar is found among the children rather than through
	/// workProgressBar. With a total of 1000, a wait shortened to 700 and 200 seconds elapsed, 200
	/// + 300 = 500 of 1000 is shown.
	/// </summary>
	public void UpdateUnderConstructionStatusBar()
	{
		if (this.isValid == false)
			return;
		
		var progressBar = this.gameObject.GetComponentInChildren(typeof(ProgressBar)) as ProgressBar;
		if (progressBar == null)
			return;
		
		int totalWaitTime = this.PlayerBuildingData.NowLevelData.WaitTime.Value;
		if (this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging) totalWaitTime = this.PlayerBuildingData.GetWaitTime();
		int elapsedTime = this.PlayerBuildingData.GetElapsedConstructionTime();
		int shorten_time = totalWaitTime - this.PlayerBuildingData.GetWaitTime();
		// 直前に時間を減らしていたらこれまでの時間も加算
		var percentage = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime + shorten_time);
		float remainTime = this.PlayerBuildingData.GetRemainConstructionTime();
		// A remaining time of 0 becomes 0.1 so the animation gets a positive duration; the
		// notification then gets CeilToInt(0.1) = 1 second.
		if (remainTime <= 0) remainTime = 0.1f;
		progressBar.ExecuteUpdateWithAnimation(percentage, 100, remainTime, true); // 減っていくアニメーションだよにゃ
		
		if(this.OnWaitTimeChanged != null)
		{
			this.OnWaitTimeChanged();
		}
		
		// The notification type follows the status; any status other than upgrading or level
		// changing is registered as a deployment.
		NotifyType ntType = NotifyType.BuildDeployment;
		if (this.PlayerBuildingData.Status == player_buildings_status.UnderUpgrading) {
			ntType = NotifyType.UpgadeBuilding;
		} else if (this.PlayerBuildingData.Status == player_buildings_status.UnderLevelChanging) {
			ntType = NotifyType.LevelChangeBuilding;
		}
		var sec = Mathf.CeilToInt(remainTime);
		SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotificationAndUpdateNotificationOnPlaying(
			ntType, this.PlayerBuildingData.Id, this.PlayerBuildingData.Name, sec);
	}
	
	/// <summary>
	/// Takes a background from the pool on each call and overwrites the field, so each call should
	/// be matched by HideSectionBackground. Width is the section count times 190. Height starts at
	/// 500, comes from the present-box animation while the building is unbuilt, and from the sprite
	/// bounds once it is built. A 2-section built building with a 320-tall mesh gets 380 by 320.
	/// </summary>
	public void ShowValidSectionBackground(ValidSectionBackgroundState isValid)
	{
		if (this.isValid == false)
			return;
		
		this.validSectionBackground = BuildingManager.Instance.GetPoolObject(ObjectPoolType.validSectionBackground);
		this.validSectionBackground.transform.parent = this.transform;
		this.validSectionBackground.transform.localScale = Vector3.one;
		this.validSectionBackground.transform.localRotation = Quaternion.Euler (Vector3.zero);
		
		Vector3 localPosition = (this.sprite != null) ? new Vector3 (0, 0, this.sprite.transform.localPosition.z)
		                                              : Vector3.zero;
		localPosition += VALID_SECTION_BACKGROUND_OFFSET;
		this.validSectionBackground.transform.localPosition = localPosition;
		this.ChangeBuildingBackgroundColor(isValid);
		
		var background = validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME);
		float width = this.GetWidth();
		float height = 500f;
		if (this.PlayerBuildingData.IsConstructed == false)
		{
			var presentBoxController = this.GetComponentInChildren<PresentBoxController>();
			// Only a successful read is scaled by the present box's x scale adjustment.
			if (presentBoxController != null && presentBoxController.TryGetAnimationHeight(out height))
			{
				height *= presentBoxController.scaleAdjust.x;
			}
		}
		else
		{
			this.ReadSpriteBounds();
			if (this.spriteBounds.HasValue)
			{
				var bounds = this.spriteBounds.Value;
				var size = bounds.size;
				height = size.y;
			}
		}
		background.localScale = new Vector3 (width, height, background.localScale.z);
	}

	/// <summary>
	/// Only shop buildings show the label, and a bonus of zero hides it instead.
	/// </summary>
	private void ShowBonusLabel ()
	{
		if (!(this.PlayerBuildingData is PlayerShopBuilding))
			return;
		if (this.isValid == false)
			return;

		var playerShopBuilding = (PlayerShopBuilding)this.PlayerBuildingData;

		var bonus = playerShopBuilding.GetBonus ();
		if (bonus == 0) {
			HideBonusLabel ();
			return;
		}

		this.bonusLabel.text = string.Format (BONUS_LABEL_TEXT, bonus);
		this.bonusLabel.gameObject.SetActive (true);
	}

	private void HideBonusLabel ()
	{
		if (this.bonusLabel != null) {
			this.bonusLabel.gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// 建物配置エリアの背景を配置可能／配置不可能の色に切り替える
	/// </summary>
	/// <param name="isValid">ValidSection: 配置可能の背景. InvalidSection: 配置不可能の背景</param>
	public void ChangeBuildingBackgroundColor(ValidSectionBackgroundState isValid)
	{
		// Requires ShowValidSectionBackground to have set the background, and the named child to
		// exist under it.
		var spriteObject = this.validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME);
		var sprite = spriteObject.GetComponent<UISprite> ();

		if (sprite != null) {
			switch (isValid) {
			case ValidSectionBackgroundState.ValidSection:
				sprite.spriteName = VALID_SECTION_BACKGROUND_SPRITE_NAME;
				break;
			case ValidSectionBackgroundState.InvalidSection:
				sprite.spriteName = INVALID_SECTION_BACKGROUND_SPRITE_NAME;
				break;
			}
		}
	}
	
	/// <summary>
	/// Records that are not IUpgradable are ignored. The chain downloads the next level's assets,
	/// pays for and upgrades the record, and fails unless the error type is None. On success it
	/// swaps the sprite for the present box, starts the timer, registers a notification, saves,
	/// raises OnBuildingUpgradeStarted and logs. Finally dismisses the waiting animation if it is
	/// still shown.
	/// </summary>
	public void StartBuildingUpgrade()
	{
		var upgradableBuilding = this.PlayerBuildingData as IUpgradable;
		if (upgradableBuilding == null)
			return;
		
		var downloader = new LSBuildingAssetBundleDownloader();
		var prompt = downloader.DownloadForMyStreet(this.PlayerBuildingData.Building, this.PlayerBuildingData.Level + 1);
		var playerBuildingsGameInfo = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
		var toLevel = this.PlayerBuildingData.Level + 1;
		
		var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		var requestGameSeq = LSGameManager.CurrentGameSequenceCount;
		
		prompt.Then<BuyErrorInformation>(callback => {
			playerBuildingsGameInfo.PayAndUpgradeBuilding(this.PlayerBuildingData, toLevel, errorInfo => {
				// A reply that arrives after the game sequence count has moved on is ignored; the
				// callback is not invoked, so the chain does not advance past this step.
				if (requestGameSeq != LSGameManager.CurrentGameSequenceCount)
				{
					return;
				}
				loadingAnim.Dismiss();
				// Nulling the reference stops Finally from dismissing the same animation a second
				// time.
				loadingAnim = null;
				
				// When a marbleActionResult is present, the common handler processes it first, and
				// the chain resumes from that handler's completion callback.
				if (errorInfo.marbleActionResult == null) {
					callback.OnSuccess(errorInfo);
				} else {
					SE9Singleton<LSMarbleActionHandler>.Instance.CommonResultHandler(errorInfo.marbleActionResult, () => {
						callback.OnSuccess(errorInfo);
					});
				}
			});
		}).Then((errorInfo, callback) => {
			// Any error type other than None fails the chain, so the upgrade visuals, timer and
			// save below are skipped.
			if (errorInfo.type == BuyErrorInformation.ErrorType.None) {
				callback.OnSuccess();
			} else {
				callback.OnFailure(errorInfo);
			}
		}).Then(() => {
			this.buildingIconController.UpdateUpgradeIcon();
			var presentBoxController = BuildingManager.Instance.GetPresentBoxController(this.PlayerBuildingData);
			presentBoxController.ShowPresentBox(this.gameObject, false);

			if (this.Sprite != null) {
				UpdateSpriteParameters();
				// The sprite is unloaded and disabled until completion, while the present box
				// stands in for the building.
				this.Sprite.Unload();
				this.Sprite.enabled = false;
			}

			StartCoroutine(StartConstructionTimer());
			
			int waitTime = this.PlayerBuildingData.GetRemainConstructionTime();
			SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotification(
				NotifyType.UpgadeBuilding, this.PlayerBuildingData.Id, this.PlayerBuildingData.Name, waitTime);
			
			SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
			LSGameManager.Instance.SavePlayerData();
			
			if (this.OnBuildingUpgradeStarted != null) {
				this.OnBuildingUpgradeStarted(this.PlayerBuildingData);
			}
			
			APISingletonModel<LogActionAPI>.Instance.LogBuildingUpgradingStarted((buildings_id)this.PlayerBuildingData.BuildingId);
			
		}).Finally(() => {
			if (loadingAnim != null)
			{
				loadingAnim.Dismiss();
			}
		});
	}
	
	
	/// <summary>
	/// Same shape as the upgrade, without a payment step. After the target level's assets download,
	/// the record is switched to that level, the present box for that level is shown, the timer
	/// starts, a notification is registered and the data is saved. Finally always dismisses the
	/// waiting animation.
	/// </summary>
	public void StartBuildingLevelChange(int level)
	{
		var downloader = new LSBuildingAssetBundleDownloader();
		var prompt = downloader.DownloadForMyStreet(this.PlayerBuildingData.Building, level);
		
		var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		
		prompt.Then(callback => {
			this.PlayerBuildingData.LevelChange(level);
			var presentBoxController = BuildingManager.Instance.GetPresentBoxController(this.PlayerBuildingData, level);
			presentBoxController.ShowPresentBox(this.gameObject, false);
			
			if (this.Sprite != null) {
				UpdateSpriteParameters();
				this.Sprite.Unload();
				this.Sprite.enabled = false;
			}

			StartCoroutine(StartConstructionTimer());

			int waitTime = this.PlayerBuildingData.GetRemainConstructionTime();
			SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotification(
				NotifyType.LevelChangeBuilding, this.PlayerBuildingData.Id, this.PlayerBuildingData.Name, waitTime);

			SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
			
			LSGameManager.Instance.SavePlayerData();
			callback.OnSuccess();
		}).Finally(() => {
			loadingAnim.Dismiss();
		});
	}
	
	/// <summary>
	/// Called from ConstructionEndProcess while the status is still UnderUpgrading. It records the
	/// level-up, saves, then logs.
	/// </summary>
	private void EndBuildingUpgrade()
	{
		LSGameManager.GameContext.Street.PlayerActivities.BuildingLevelUp(this.PlayerBuildingData.BuildingData, this.PlayerBuildingData.ConstructionCompletedAt, 1);
		LSGameManager.Instance.SavePlayerData();
		
		APISingletonModel<LogActionAPI>.Instance.LogBuildingUpgradingCompleted((buildings_id)this.PlayerBuildingData.BuildingId);
	}
	
	/// <summary>
	/// スプライトにフィットするように建物の当たり判定を調整する
	/// </summary>
	public void FitColliderToSprite()
	{
		if (!this.useBuildingSprite) return;
		if (this.Sprite == null) {
			Debug.LogWarning("Sprite not yet generated?");
			return;
		}

		this.ReadSpriteBounds();
		if (this.spriteBounds.HasValue == false)
		{
			Debug.LogWarning("Sprite Animation not yet loaded?");
			return;
		}

		// Uses Unity's legacy collider shortcut; only a BoxCollider is resized.
		var collide = this.collider as BoxCollider;
		if (collide == null)
		{
			Debug.LogWarning("Building collide must be BoxCollider");
			return;
		}
		
		Vector3 size = this.spriteBounds.Value.size;
		float width = this.BuildingData.Width * LSSectionManager.SECTION_WIDTH;
		collide.size = new Vector3(width, size.y, 1);
		collide.center = new Vector3(0, this.spriteBounds.Value.center.y, -1);
	}
	
	
	protected virtual void OnSell()
	{
		APISingletonModel<LogActionAPI>.Instance.LogBuildingSold((buildings_id)this.PlayerBuildingData.BuildingId);
	}
	
	/// <summary>
	/// ガチャ建物建設終了後のエフェクト再生
	/// </summary>
	protected virtual void PlayPremiumGachaBuildEffect()
	{
		// The pooled effect is parented under the buildings root, placed at this building and
		// shifted one unit along negative z. It returns itself to the pool when its animation
		// finishes.
		GameObject effect = BuildingManager.Instance.GetPoolObject(ObjectPoolType.PremiumGachaBuildEffect);
		effect.transform.parent = LSGameManager.Instance.buildings.transform;
		SE9UnityTools.InitializeTransform(effect);
		
		effect.transform.position = transform.position;
		effect.transform.localPosition += Vector3.back;		
		SsSprite ect = effect.GetComponentInChildren<SsSprite>();
		ect.ResetAnimationStatus();
		ect.Play();
		ect.AnimationFinished += (s) =>
		{
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.PremiumGachaBuildEffect, effect);
		};
	}
	
	public void OnItemGenerationStarted()
	{
		this.UpdateAnimation();
	}
	
	public void OnItemGenerationCompleted()
	{
		this.UpdateAnimation();
	}

	public void OnColorChanged()
	{
		this.UpdateAnimation();
	}
	
	/// <summary>
	/// Does nothing when no background is shown; otherwise returns it to the pool and clears the
	/// field.
	/// </summary>
	public void HideSectionBackground()
	{
		if (this.validSectionBackground != null) {
			BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionBackground, this.validSectionBackground);
			this.validSectionBackground = null;
		}
	}
	
	/// <summary>
	/// Pixel width at 190 per section, so 3 sections give 570. Before Initialize it logs a warning
	/// and returns 0.
	/// </summary>
	public float GetWidth()
	{
		var data = this.PlayerBuildingData;
		if (data == null) {
			Debug.LogWarning("no player building data");
			return 0;
		}
		return data.Width * 190;
	}
	
	/// <summary>
	/// Default receivers for the SendMessage names above. SendMessage also reaches protected
	/// methods, so overriding these is enough to react.
	/// </summary>
	protected virtual void OnPositionChangeProcessStarted()
	{        
		
	}
	
	protected virtual void OnPutToWarehouse()
	{
		
	}
	
	/// <summary>
	/// 各種アイコンの表示を切り替える
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	public void VisibleIcon(bool visible)
	{
		this.buildingIconController.VisibleIcon(visible);
	}
	
	public void UpdatePutWarehouseIcon(bool visible)
	{
		this.buildingIconController.UpdatePutWarehouseIcon(visible);
	}
	
	/// <summary>
	/// A duration of 0 snaps the building to its recorded section without animation.
	/// </summary>
	public void MoveToCorrectPosition(float duration, Action callback = null)
	{
		BuildingObjectUtility.MoveToCorrectSection(this, duration, callback);
	}
	
	/// <summary>
	/// Removes the Loaded handler added in PrepareBuildingSprite.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (this.Sprite != null)
			this.Sprite.Loaded -= Sprite_Loaded;
	}
	
	public virtual void OnSidePanelShow() { }
	public virtual void OnSidePanelHide() { }
	
	/// <summary>
	/// Chooses the green or red background sprite in ChangeBuildingBackgroundColor.
	/// </summary>
	public enum ValidSectionBackgroundState
	{
		ValidSection = 0,
		InvalidSection= 1
	}
	
	#region IBuildingController implementation		
	
	/// <summary>
	/// The explicit interface members forward to the component's own gameObject and transform.
	/// </summary>
	GameObject IBuildingController.gameObject {
		get {
			return this.gameObject;
		}
	}
	
	Transform IBuildingController.transform {
		get {
			return this.transform;
		}
	}
	
	#endregion
	
	#region IBuiding implementation

	Transform IDeploymentTarget.transform {
		get {
			return this.transform;
		}
	}
	#endregion
}
