/*
 * Manages a building placed on the pin lane: it takes the building's data, runs its construction
 * timer and progress bar, loads its sprite animation from an asset bundle, and drives its look
 * while a move or insert mode is active. PlayerBuildingData must be assigned through its property
 * first, because that setter sets the isValid flag that nearly every method checks before doing
 * anything. A move or insert mode calls OnModeStarted, then OnPositionChanged any number of times,
 * then OnModeFinished. The valid-section background is created on start, recoloured on each
 * position change and returned to its pool on finish. When the progress bar runs to its end, or
 * the timer finds no time left, ConstructionEndProcess finalises the building: it sets the status,
 * adds experience, reloads the animation and updates combos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TallaZa;
using UnityEngine;

/// <summary>
/// Implements several building interfaces explicitly so that the building managers can drive it
/// through any of them; the gameObject and transform properties at the end of the class just
/// forward to the component's own.
/// </summary>
public class PinController : MonoBehaviour, IBuildingController, IBuildingInsertModeTarget, IBuildingMoveModeTarget, IDeploymentTarget
{
    public const string MESSAGE_ON_POSITION_CHANGE_PROCESS_STARTED = "OnPositionChangeProcessStarted";
    public const string MESSAGE_ON_PUT_TO_WAREHOUSE = "OnPutToWarehouse";

    private const string VALID_SECTION_BACKGROUND_NAME = "background";
    private const string VALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_green";
    private const string INVALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_red";

    public float initialAnimFrame;
    public SsSprite sprite;
    /// <summary>
    /// Holds a pooled object that exists only between ShowValidSectionBackground and
    /// HideSectionBackground; ChangeBuildingBackgroundColor reads it without a null check.
    /// </summary>
    private   GameObject             validSectionBackground;
    private   LSSectionManager       sectionManager;
    private   LSScrollManager        scrollManager;
    private   BuildingManager        buildingManager;
    private   LSGameManager          gameManager;
    /// <summary>
    /// Becomes true only when a non-null PlayerBuildingData with a non-null Building is assigned
    /// through the property; most methods return early while it is false.
    /// </summary>
    private   bool                   isValid;
    private   LSInvisibleMonoBehaviourDisabler invisibleObjDisabler;
    public    bool                   enableDelayLoading;
    private   LSPanelEvent           lsPanelEvent;

    // 施工/アップグレード残り時間(あと○○秒の数値)が変更された時に呼ばれるデリゲート
    public System.Action OnWaitTimeChanged;
    // 施工完了時に呼ばれるデリゲート(広報画面用)
    public System.Action OnConstructedCompleted;
    // PlayerBuildingの追加時に呼ばれるデリゲート(広報画面用)
    public System.Action<PlayerBuilding> OnPlayerBuildingChanged;

    public PlayerBuilding playerBuildingData;
    private GameObject workPresentBox;
    private ProgressBar workProgressBar;

    /// <summary>
    /// This is a local offset under this transform; StartConstructionTimer applies it to the pooled
    /// progress bar, which is given a local scale of (1, 2, 1).
    /// </summary>
    private readonly UnityEngine.Vector3 PROGRESS_BAR_LOCAL_POSITION = new UnityEngine.Vector3(-100, 300, -1.1f); // 施工中のプログレスバーのpositionカスタマイズ(ビル名ラベルに近い位置に)

    public enum ValidSectionBackgroundState {
        ValidSection = 0,
        InvalidSection = 1,
    }

    public PlayerBuilding PlayerBuildingData 
    {
        get {
            return this.playerBuildingData;
        }
        set {
            // Compares references, not contents, so assigning the same instance again raises no
            // event and does not recompute isValid.
            bool isChanged = !object.ReferenceEquals(this.playerBuildingData, value);
            this.playerBuildingData = value;
            // The event also fires when the new value is null.
            if (isChanged && this.OnPlayerBuildingChanged != null) {
                this.OnPlayerBuildingChanged(value);
            }
            // Assigning null leaves isValid unchanged; writing the public playerBuildingData field
            // directly skips this setter entirely, so neither the event nor isValid is updated.
            if (isChanged && this.playerBuildingData != null) {
                this.isValid = (this.playerBuildingData.Building != null);
            }
        }
    }

    PlayerBuilding IBuildingController.PlayerBuilding {
        get {
            return this.PlayerBuildingData;
        }
    }

    #region IBuildingMoveModeTarget implementation
    void IBuildingMoveModeTarget.OnModeStarted(
            TallaZa.BuildingManagerMode.BuildingMoveMode mode) 
    {
        // A new building coming from the shop gets its own tag and brings the camera to it; an
        // existing building being moved is tagged differently.
        if (mode.IsTargetNewBuilding) {
            this.tag = "underDeployment";
            this.scrollManager.MoveCameraInFrontOf(this.transform, false);
        } else {
            this.tag = "movePin";
        }
        // Sets z to MOVE_LOCALPOSITION_Z (-105), which is restored to -100 when the mode finishes.
        this.transform.SetTransformLocalPositionZ(this.MOVE_LOCALPOSITION_Z);
        // This must run before any OnPositionChanged call, because ChangeBuildingBackgroundColor
        // reads the background object that this creates.
        this.ShowValidSectionBackground(PinController.ValidSectionBackgroundState.ValidSection);

        // Shows which sections the building may go to; OnModeFinished clears masks of the same
        // MoveTarget type.
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

        var panel = SE9UIManager.CreateWindow<LSMovingBuildingPanel>(string.Empty, true);
        if (mode.IsTargetNewBuilding) {
            panel.SetPanel(mode, LSMovingBuildingPanel.MovingType.Shopping);
        } else {
            panel.SetPanel(mode, LSMovingBuildingPanel.MovingType.Moving);
        }
        SE9UIManager.ShowWindow(panel, false, true);
    }
    void IBuildingMoveModeTarget.OnPositionChanged(
            TallaZa.BuildingManagerMode.BuildingMoveMode mode) 
    {
        SoundManager.Instance.PlaySe(SoundManager.SeType.se29);
        // The background turns green or red depending on whether the mode can currently commit at
        // this position.
        if (mode.CanCommit()) {
            this.ChangeBuildingBackgroundColor(PinController.ValidSectionBackgroundState.ValidSection);
        } else {
            this.ChangeBuildingBackgroundColor(PinController.ValidSectionBackgroundState.InvalidSection);
        }
        // Moves to the mode's new left-edge section with a duration of 0, so the building jumps
        // there without animating.
        BuildingObjectUtility.MoveToSection(this, mode.NewLeftEdgeSection, 0, null);
    }
    void IBuildingMoveModeTarget.OnModeFinished(
            TallaZa.BuildingManagerMode.BuildingMoveMode mode,
            bool commited) 
    {
        // The tag goes back to the one the building manager gives for this data; for a new
        // building it is replaced by "Untagged" further down.
        this.tag = this.buildingManager.GetBuildingTag(this.PlayerBuildingData);

        this.transform.SetTransformLocalPositionZ(-100);
        this.HideSectionBackground();
        this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);

        // Snaps the building to the section its data records; if the mode was cancelled, this puts
        // it back where it started.
        BuildingObjectUtility.MoveObjectToCorrectSection(this.PlayerBuildingData, 0, null);

        if (commited) {
            SE9UnityTools.CallAfterFrames(1, this.gameManager.SavePlayerData, this); // transformを適用させたいので、1fだけ次のフレームに回した上で保存する
        }

        // This branch depends only on IsTargetNewBuilding, not on commited: the building is marked
        // UnderConstructing, timestamped with LSDateTime.JapanNow, and its construction timer
        // coroutine is started.
        if (mode.IsTargetNewBuilding) {
            this.tag = "Untagged";
            this.PlayerBuildingData.Status = player_buildings_status.UnderConstructing;
            this.PlayerBuildingData.Modified = LSDateTime.JapanNow;
            this.StartCoroutine(StartConstructionTimer());
            // Read after Status and Modified are set, so the notification is scheduled using the
            // fresh construction start.
            int waitTime = PlayerBuildingData.GetRemainConstructionTime();

            ///プッシュ通知の予約
            SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotification(NotifyType.BuildDeployment, PlayerBuildingData.Id, PlayerBuildingData.BuildingData.Name, waitTime, true);

            SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
        }
    }
    PlayerBuilding[] IBuildingMoveModeTarget.GetPlayerBuildings() {
        return new PlayerBuilding[] {this.PlayerBuildingData};
    }
    #endregion // IBuildingMoveModeTarget implementation

    #region IBuildingInsertModeTarget implementation
    /// <summary>
    /// Stays false while a slide animation started by OnPositionChanged is still running, so the
    /// insert mode can hold off the next move until it ends.
    /// </summary>
    bool IBuildingInsertModeTarget.CanMoveNow {
        get {
            return !this.insertMode_movingObject;
        }
    }

    void IBuildingInsertModeTarget.OnModeStarted(
            TallaZa.BuildingManagerMode.BuildingInsertMode mode) 
    {
        this.tag = "insert";
        this.transform.SetTransformLocalPositionZ(this.MOVE_LOCALPOSITION_Z);
        this.ShowValidSectionBackground(PinController.ValidSectionBackgroundState.ValidSection);

        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

        var panel = SE9UIManager.CreateWindow<LSInsertBuildingPanel>(string.Empty, true);
        panel.SetInsertMode(mode);
        SE9UIManager.ShowWindow(panel, false, true);
    }
    void IBuildingInsertModeTarget.OnPositionChanged(
            TallaZa.BuildingManagerMode.BuildingInsertMode mode) 
    {
        // A single changed building moves instantly (duration 0); when more than one building
        // shifts, they slide over 0.5 seconds.
        float nextDuration = (mode.LastChangedBuildings.Count == 1) ? 0 : 0.5f;
        // Set before MoveObjectToSection, and cleared by its completion callback, so that
        // CanMoveNow reports busy for the whole slide.
        this.insertMode_movingObject = true;
        BuildingObjectUtility.MoveObjectToSection(
                mode.LastChangedBuildings, 
                nextDuration, 
                () => this.insertMode_movingObject = false);
        // The masks are recomputed after every insert step, because the targetable sections change
        // as the buildings shift.
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
    }
    void IBuildingInsertModeTarget.OnModeFinished(
            TallaZa.BuildingManagerMode.BuildingInsertMode mode,
            bool commited) 
    {
        if (commited) {
            SE9UnityTools.CallAfterFrames(1, this.gameManager.SavePlayerData, this); // transformを適用させたいので、1fだけ次のフレームに回した上で保存する
        }

        scenes_id scene = LSGameManager.CurrentScene;
        // Re-snaps every building in this context's pin lane for the current scene, not just this
        // one, since an insert can shift its neighbours.
        BuildingObjectUtility.MoveAllToCorrectSection(this.PlayerBuildingData.Context, 
                                scene, 
                                this.LaneType,
                                0,
                                null);
        this.tag = this.buildingManager.GetBuildingTag(this.PlayerBuildingData);
        this.transform.SetTransformLocalPositionZ(-100);
        this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);
        this.HideSectionBackground();
        SE9UIManager.CloseWindow<LSInsertBuildingPanel>();
    }
    PlayerBuilding[] IBuildingInsertModeTarget.GetPlayerBuildings() {
        return new PlayerBuilding[] {this.PlayerBuildingData};
    }
    #endregion // IBuildingInsertModeTarget implementation

    // この建物が属するレーンの種類
    public BuildingLaneType LaneType {
        get {
            return BuildingLaneType.Pin;
        }
    }

    public int SectionWidth {
        get {
            // Gives the width in sections from the data, or 0 when there is no data; GetWidth
            // gives the same width in world units.
            return this.PlayerBuildingData != null ?
                this.PlayerBuildingData.Width : 0;
        }
    }

    // ビルディングデータ
    public Building BuildingData
    {
        get { 
            return this.PlayerBuildingData == null ? null : this.PlayerBuildingData.BuildingData;
        }
    }
    public bool IsConstructionCompleted
    {
        // Counts as completed when there is no data, so callers treat a building without data as
        // finished.
        get { return this.playerBuildingData == null || this.playerBuildingData.IsConstructed; }
    }

    // MonoBehaviour events
    // ---------------------------------------------------------
    protected virtual void Awake() {
        // May be null; ConstructionEndProcess checks it before use, while StartConstructionTimer
        // does not.
        this.lsPanelEvent = this.GetComponent<LSPanelEvent>();
        // Registers the panel with the disabler, which is component-based; the construction
        // progress bar is added and removed later in the same way.
        this.invisibleObjDisabler = this.gameObject.GetOrAddComponent<LSInvisibleMonoBehaviourDisabler>();
        var panel = this.GetComponent<UIPanel>();
        this.invisibleObjDisabler.AddTarget(panel);

        // Caches the manager singletons that the mode callbacks use; methods called before Awake
        // would find these fields null.
        this.gameManager = LSGameManager.Instance;
        this.sectionManager = LSSectionManager.Instance;
        this.scrollManager = LSScrollManager.Instance;
        this.buildingManager = BuildingManager.Instance;
    }


    protected virtual void Start() {
        
    }

    /// <summary>
    /// アプリケーションがPauseになったとき呼ばれます
    /// </summary>
    void OnApplicationPause(bool isPause) {
        // アプリケーションの再開時,建設完了時間の更新 
        if (!isPause) {
            // Passes no decrement, which re-applies the stored wait time and refreshes the bar and
            // notification after the app resumes.
            this.ShortenConstrustWaitTime();
        }
    }

    /// <summary>
    /// 残り待たなければならない時間を短縮する
    /// </summary>
    public void ShortenConstrustWaitTime(int decreamentTime = 0)
    {
        // Worked example: with a stored wait of 300 and decreamentTime 60, SetWaitTime receives
        // 240. Statuses other than UnderConstructing and UnderUpgrading are ignored, and the out
        // value from SetWaitTime is not used.
        if (!this.isValid) {
            return;
        }

        player_buildings_status curStatus = this.PlayerBuildingData.Status;
        if (curStatus == player_buildings_status.UnderConstructing || 
            curStatus == player_buildings_status.UnderUpgrading) {
            // 待ち時間の更新
            int waitTime = this.PlayerBuildingData.GetWaitTime();
            waitTime -= decreamentTime;

            int newValue;
            this.PlayerBuildingData.SetWaitTime(waitTime, out newValue);

            // プログレスバーの更新
            this.UpdateUnderConstructionStatusBar();
        }
    }

    /// <summary>
    /// 施工タイマーを開始する
    /// </summary>
    public IEnumerator StartConstructionTimer()
    {
        // Runs as a coroutine that yields only once, after setting up the bar; the bar's own
        // animation then counts down the remaining time and calls ConstructionEndProcess through
        // OnProgressEnd.
        if (!this.isValid) {
            yield break;
        }

        int remainTime = this.PlayerBuildingData.GetRemainConstructionTime();
        if (remainTime > 0) {
            // ゲームオブジェクトのタグを「未完成」に設定
            this.gameObject.tag = "underConstruction";

            var presentController = this.GetComponentInChildren<PresentBoxController>();
            if (presentController != null) {
                presentController.StartAnimation();
            }

            // UIの取得
            GameObject workObject = BuildingManager.Instance.GetPoolObject(ObjectPoolType.progressBar);
            workObject.transform.parent   = this.transform;
            workObject.transform.localScale = new Vector3(1f, 2f, 1f);
            workObject.transform.localPosition = this.PROGRESS_BAR_LOCAL_POSITION;
            workObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            this.workProgressBar = workObject.GetComponent<ProgressBar>();
            this.invisibleObjDisabler.AddTarget(workProgressBar.GetComponent<UIPanel>());

            // 全体の施工時間とその経過時間を取得し
            // プログレスバーの初期表示サイズを算出
            int wait_time = this.PlayerBuildingData.GetWaitTime();
            int elapsedTime = this.PlayerBuildingData.GetElapsedConstructionTime();
            int totalWaitTime = this.PlayerBuildingData.NowLevelData.WaitTime.Value;
            // The elapsed part passed in is the real elapsed time plus any time already shortened;
            // for example, with a total of 600, a stored wait of 400 and 100 seconds elapsed, the
            // second argument is 100 + 200 = 300.
            float progressBarStartPercentage = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime + (totalWaitTime - wait_time));
            this.workProgressBar.progressPercentage =  progressBarStartPercentage;
            // Removing the handler before adding it keeps the handler attached only once if the
            // timer is started again on the same bar.
            this.workProgressBar.OnProgressEnd -= this.ConstructionEndProcess;
            this.workProgressBar.OnProgressEnd += this.ConstructionEndProcess;
            // Animates from the starting percentage to 100 over the remaining seconds.
            this.workProgressBar.ExecuteUpdateWithAnimation(progressBarStartPercentage, 100f, remainTime, false);

            lsPanelEvent.panelType = PanelType.PinBuildTime;
            yield return null;
        } else {
            // すでに完成している場合
            this.ConstructionEndProcess();
        }
    }

    /// <summary>
    /// 建設完了時の処理
    /// </summary>
    private void ConstructionEndProcess(ProgressBar sender = null)
    {
        if (!this.isValid) {
            return;
        }

        // 最初の状態からFinishedの状態で生成されたら音声を鳴らさないようにするための処理
        bool isFinishedAtStart = false;
        // A null sender means a direct call from StartConstructionTimer; the progress bar event
        // always passes itself as the sender.
        if (sender == null) {
            isFinishedAtStart = true;
        }

        buildings_building_type baseCategory = this.PlayerBuildingData.BuildingType;

        // The bar is detached from the event, returned to its pool and unregistered before the
        // field is cleared, so a later timer start takes a fresh bar.
        if (this.workProgressBar != null) {
            this.workProgressBar.OnProgressEnd -= this.ConstructionEndProcess;
            BuildingManager.Instance.SavePoolObject(ObjectPoolType.progressBar, workProgressBar.gameObject);
            this.invisibleObjDisabler.RemoveTarget(workProgressBar.GetComponent<UIPanel>());
            this.workProgressBar = null;
        }

        // プレゼントボックスの表示を消す
        var presentBoxController = this.GetComponentInChildren<PresentBoxController>();
        if (presentBoxController != null) {
            presentBoxController.HidePresentBox();
            BuildingManager.Instance.SavePoolObject(ObjectPoolType.PresentBox, presentBoxController.gameObject);
        }

        if (!isFinishedAtStart) {
            SoundManager.Instance.PlaySe(SoundManager.SeType.se28);
        }
        APISingletonModel<LogActionAPI>.Instance.LogBuildingCompleted((buildings_id)this.PlayerBuildingData.BuildingId);

        if (this.lsPanelEvent != null) {
            this.lsPanelEvent.panelType = PanelType.Pin;
        }

        // ここからビルの見栄えを更新
        // ゲームオブジェクトのステータスを「完成」に設定
        this.PlayerBuildingData.Status = player_buildings_status.ConstructCompleted;

        // ゲームオブジェクトのタグを「完成」に設定
        if (this.tag.Equals("underConstruction")) {
            this.tag = BuildingManager.Instance.GetBuildingTag(this.PlayerBuildingData);

        }

       //経験値加算処理
        if (LSGameManager.CurrentData == DataType.Player) {
            // Experience equals the building level: a building already finished when loaded adds
            // it straight to the player, otherwise one star per level is launched from the
            // building, so level 3 launches 3 stars.
            int experience = this.PlayerBuildingData.Level;
            if (isFinishedAtStart) {
                LSGameManager.GameContext.Player.AddExperience(experience);
            } else {
                for (int i = 0; i < this.PlayerBuildingData.Level; i++) {
                    FlyingStatusObjectManager.StartFlyingFrom(this.gameObject,FlyingObjectType.Star,null,null,null);
                }
            }
        }
        
        LSGameManager.GameContext.Street.PlayerActivities.ConstructBuilding(
                this.PlayerBuildingData.BuildingData,
                this.PlayerBuildingData.ConstructionCompletedAt,
                1);

        // 施工完了に伴ってアニメーション情報を再取得
        if (OnConstructedCompleted != null) {
            OnConstructedCompleted();
        }
        // A forced reload swaps the present box or construction look for the finished animation
        // unless loading is deferred through enableDelayLoading.
        if (!this.enableDelayLoading) {
            this.LoadAnimation(true);
        }

        // SSAが変更されたことをPinViewに通知し、アニメーションサイズの変化に追随させるために必要
        this.SendMessage("OnSpriteChanged", SendMessageOptions.DontRequireReceiver);

        // コンボ情報の更新
        ComboManager.Instance.UpdateComboMap();
		//釣りの場合ゲームを開始する
        if(this.PlayerBuildingData.BuildingId == 59 && FishGameManager.Instance != null) {
			FishGameManager.Instance.StartGame();
		}
    }

    /// <summary>
    /// The z used while a move or insert mode is active; the finish handlers set it back to -100.
    /// </summary>
    private float MOVE_LOCALPOSITION_Z = -105f;
    /// <summary>
    /// The background sits at z +1, which places it behind the building's sprite at z 0.
    /// </summary>
    private readonly Vector3 VALID_SECTION_BACKGROUND_POSITION = new Vector3(0, 0, 1);

    /// <summary>
    /// 工事中のバーを更新する
    /// </summary>
    public void UpdateUnderConstructionStatusBar()
    {
        if (!this.isValid) {
            return;
        }

        // Finds the bar among the children rather than using workProgressBar, and returns quietly
        // when there is none.
        var progressBar = this.gameObject.GetComponentInChildren(typeof(ProgressBar)) as ProgressBar;
        if (progressBar == null) {
            return;
        }

        // 全体の施工時間とその経過時間を取得し
        // プログレスバーのサイズ(Rectの幅)を算出
        int totalWaitTime = this.PlayerBuildingData.NowLevelData.WaitTime.Value;
        int elapsedTime = this.PlayerBuildingData.GetElapsedConstructionTime();
        int waitTime = this.PlayerBuildingData.GetWaitTime();
        int computedWaitTime = totalWaitTime - waitTime;
        float toValue = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime + computedWaitTime);

        float remainTime = this.PlayerBuildingData.GetRemainConstructionTime();
        // Worked example: with no time left, remainTime becomes 0.1, so the bar still animates to
        // 100 and the notification is scheduled at CeilToInt(0.1) = 1 second.
        if(remainTime<=0) { //0秒だと更新されないので秒数をごまかす
            remainTime = 0.1f;
        }
        progressBar.ExecuteUpdateWithAnimation(toValue, 100f, remainTime, true);
        if(this.OnWaitTimeChanged != null) {
            this.OnWaitTimeChanged();
        }

        ///プッシュ通知の予約
        NotifyType notifyType =  NotifyType.BuildDeployment;
        // The notification type follows the status, so an upgrade reschedules an upgrade
        // notification rather than a build notification.
        if(this.PlayerBuildingData.Status == player_buildings_status.UnderUpgrading) {
            notifyType = NotifyType.UpgadeBuilding;
        }
        int remainSeconds = Mathf.CeilToInt(remainTime);
        SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotificationAndUpdateNotificationOnPlaying(notifyType, PlayerBuildingData.Id, PlayerBuildingData.Name, remainSeconds, true);
    }

    /// <summary>
    /// 有効セクションの背景を表示する
    /// </summary>
    public void ShowValidSectionBackground(PinController.ValidSectionBackgroundState isValid)
    {
        // Inside this method, isValid is the parameter that selects the colour, while this.isValid
        // is the field holding the data check.
        if (!this.isValid) {
            return;
        }

        validSectionBackground = BuildingManager.Instance.GetPoolObject(ObjectPoolType.validSectionBackground);
        validSectionBackground.transform.parent = this.transform;
        validSectionBackground.transform.localScale = Vector3.one;
        validSectionBackground.transform.localRotation = Quaternion.Euler(Vector3.zero);
        validSectionBackground.transform.localPosition = VALID_SECTION_BACKGROUND_POSITION;

        ChangeBuildingBackgroundColor(isValid);

        var background = this.validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME);

        // 建物の広さを取得し
        //敷地の幅を施設の幅に合わせて方形に長く変更する
        float Magnification_height = 500;
        float width = this.GetWidth();

        if(this.PlayerBuildingData.IsConstructed) {
            TryGetAnimationHeight(out Magnification_height);
        } else {
            var presentBoxController = this.GetComponentInChildren<PresentBoxController>();

            if (presentBoxController != null && presentBoxController.TryGetAnimationHeight(out Magnification_height)) {
                // The present box height is measured at its own unscaled size, so it is multiplied
                // by the x scale applied to the box to match the building.
                Magnification_height *= presentBoxController.scaleAdjust.x;
            }
        }

        // The width is the building's section count times LSSectionManager.SECTION_WIDTH, and the
        // current z scale is kept.
        background.localScale    = new Vector3(width, Magnification_height, background.localScale.z);          
    }

    /// <summary>
    /// 有効セクションの背景色を変更する
    /// </summary>
    public void ChangeBuildingBackgroundColor(PinController.ValidSectionBackgroundState isValid)
    {
        // Requires ShowValidSectionBackground to have run first; the colour changes by swapping
        // the sprite name on the background child.
        UISprite background = this.validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME).GetComponent<UISprite>();
        if (background != null) {
            switch(isValid) {
            case PinController.ValidSectionBackgroundState.ValidSection:
                background.spriteName = VALID_SECTION_BACKGROUND_SPRITE_NAME;
                break;
            case PinController.ValidSectionBackgroundState.InvalidSection:
                background.spriteName = INVALID_SECTION_BACKGROUND_SPRITE_NAME;
                break;
            }
        }
    }

    /// <summary>
    /// アニメーションを読み込む
    /// </summary>
    /// <param name="force">強制的に再読み込みするか</param>
    public virtual void LoadAnimation(bool force = false)
    {
        this.LoadAnimationTo(this.sprite, force);
    }

    public virtual void LoadAnimationTo(SsSprite sprite, bool force = false) 
    {
        // GetAnimationNameCandidates is an iterator, so none of its body runs until the loop in
        // TryLoadAnimationWithCandidateNames enumerates it, which happens after the null checks
        // below.
        var animNames = this.GetAnimationNameCandidates();
        
        // アニメーションが必要でないのならなにもしない
        if (this.PlayerBuildingData == null || !this.isValid || sprite == null) {
            return;
        }

        if(this.PlayerBuildingData.BuildingId == 58 ) {
            return;
        }

        // すでにロード済みであれば、何もしない
        if (!force && sprite.Animation != null) {
            return;
        }

        LSSmartAssetBundleRef assetBundleRef = this.playerBuildingData.LoadAnimationAssetBundle();
        if (assetBundleRef == null) {
            Debug.LogError("loading asset bundle failed!" + this.playerBuildingData.Name);
            return;
        }

        if (this.TryLoadAnimationWithCandidateNames(
                    assetBundleRef,
                    animNames,
                    sprite,
                    fallbackIfCannotLoad: true)) {
            // 読み込みに成功したらアニメーションにフレームを設定して
            
            sprite.AnimFrame = initialAnimFrame;
            // Stores the sprite's height at unit scale by dividing the world bounds height by the
            // transform's lossy y scale; ShowValidSectionBackground uses this height.
            if (sprite.renderer != null) {
                this.animationHeight = sprite.renderer.bounds.size.y / sprite.transform.lossyScale.y;
            }
            this.FixedSizeBuildingCollider(sprite.gameObject);
            
        } else {
            // Clears the animation on failure, so the next call without force tries to load it
            // again.
            sprite.Animation = null;
        }
    }

    /// <summary>
    /// アニメーションを読み込む
    /// </summary>
    /// <param name="animName">ファイル名</param>
    /// <returns>成功するか</returns>
    protected bool LoadAnimation(string animName)
    {
        if (this.PlayerBuildingData == null || !this.isValid || this.sprite == null) {
            return false;
        }

        LSSmartAssetBundleRef assetBundleRef = this.playerBuildingData.LoadAnimationAssetBundle();
        if (assetBundleRef == null) {
            Debug.LogError("loading asset bundle failed!" + this.playerBuildingData.Name);
            return false;
        }

        return assetBundleRef.LoadSsAnimation(animName, this.sprite);
    }

    protected virtual bool TryLoadAnimationWithCandidateNames(
            LSSmartAssetBundleRef assetBundleRef,
            IEnumerable<string> animNameCandidates,
            SsSprite sprite,
            bool fallbackIfCannotLoad = true) 
    {
        // Candidates are tried in order; a name missing from the bundle is skipped without an
        // attempt to load it, and the first successful load wins.
        foreach (var name in animNameCandidates) {
            if (!assetBundleRef.Contains(name)) {
                continue;
            }
            if (assetBundleRef.LoadSsAnimation(name, sprite)) {
                return true;
            }
        }

        if (fallbackIfCannotLoad) {
            Debug.LogWarning("building animation fallback!" + this.PlayerBuildingData.BuildingData.Name);
            if (this.LoadFallbackAnimation(assetBundleRef, sprite)) {
                return true;
            }
        }

        Debug.LogWarning("animation load failed: " + this.PlayerBuildingData.BuildingData.Name);
        return false;
    }

    protected virtual bool LoadFallbackAnimation(
            LSSmartAssetBundleRef abRef,
            SsSprite sprite) 
    {
        var fallbackPattern = "({0}_)?{1}_([a-zA-Z]+_)?ssa";
        // Worked example: building id 12 at level 3 gives the pattern "(12_)?3_([a-zA-Z]+_)?ssa";
        // IsMatch is unanchored, so a match anywhere in an animation's name counts.
        var pattern = string.Format(fallbackPattern, this.PlayerBuildingData.BuildingId,
                                                     this.PlayerBuildingData.Level);
        var regex = new Regex(pattern);
        return abRef.LoadMatchedSsAnimation((anim) => {
            return regex.IsMatch(anim.name);
        }, sprite);
    }

    /// <summary>
    /// 読み込む候補のファイル名
    /// </summary>
    /// <returns>ファイル名</returns>
    protected virtual IEnumerable<string> GetAnimationNameCandidates()
    {
        PlayerBuilding playerBuilding = this.PlayerBuildingData;
        PlayerHouseBuilding playerHouse = playerBuilding as PlayerHouseBuilding;

        // Only a house building with a colour adds its colour name plus an underscore; all other
        // buildings use an empty string.
        string colorStr = playerHouse == null || playerHouse.Color == null ?
            string.Empty : (playerHouse.Color.Name + "_");

        // Worked example: level 3, building id 12 and no colour give "3_ssa" first, then
        // "12_3_ssa"; with a colour named c, they give "3_c_ssa" and "12_3_c_ssa".
        yield return string.Format(
                "{0}_{1}ssa",
                playerBuilding.Level,
                colorStr);

        yield return string.Format(
                "{0}_{1}_{2}ssa",
                playerBuilding.BuildingId,
                playerBuilding.Level,
                colorStr);
    }

    /// <summary>
    /// アニメーションをアンロードする
    /// </summary>
    public virtual void UnloadAnimation()
    {
        if (this.sprite == null || this.sprite.Animation == null) {
            return;
        }

        // The sprite and its renderer are disabled before the bundle is released, so that nothing
        // draws from the unloaded assets.
        this.sprite.Animation = null;
        this.sprite.enabled = false;
        this.sprite.renderer.enabled = false;

        this.PlayerBuildingData.UnloadAnimationAssetBundleIfNoReferences();
    }

    /// <summary>
    /// Colliderのサイズを建物のサイズにフィックスする
    /// </summary>
    public void FixedSizeBuildingCollider(GameObject ssSpriteGo = null)
    {
        if (ssSpriteGo == null) {
            // With no argument, the first SsSprite found in the children is used.
            ssSpriteGo = this.GetComponentInChildren<SsSprite>().gameObject;
        }
        // The collider on the sprite object serves only to measure the sprite; Unity fits a newly
        // added BoxCollider to the renderer bounds.
        var ssSpriteCollider = ssSpriteGo.GetOrAddComponent<BoxCollider>();

        var boxCollider = this.GetComponent<BoxCollider>();
        if (boxCollider != null && ssSpriteCollider != null) {
            // The width comes from the building's section count; the height and the y/z centre
            // come from the measured sprite, and x is centred at 0.
            float width = this.BuildingData.Width * LSSectionManager.SECTION_WIDTH;

            boxCollider.size = new Vector3(width, ssSpriteCollider.size.y, 1.0f);

            var center = ssSpriteCollider.center;
            var newCenter = new Vector3(0, center.y, center.z);
            boxCollider.center = newCenter;            
        }

        // Removes the measuring collider so that only the root BoxCollider receives hits; Unity
        // destroys the collider at the end of the frame.
        UnityEngine.Object.Destroy(ssSpriteCollider);
        ssSpriteCollider = null;
    }

    /// <summary>
    /// スプライトの高さが変わった際に呼ばれます
    /// </summary>
    protected void OnSpriteHeightChanged(SsSprite sprite)
    {
        if (sprite != null && sprite.renderer != null) {
            this.animationHeight = sprite.renderer.bounds.size.y / sprite.transform.lossyScale.y;
        }
    }


    protected virtual void OnSell()
    {
        APISingletonModel<LogActionAPI>.Instance.LogBuildingSold((buildings_id)this.PlayerBuildingData.BuildingId);
    }

    /// <summary>
    /// セクション背景を非表示にする
    /// </summary>
    public void HideSectionBackground()
    {
        // Returns the background to the pool but leaves the field pointing at it;
        // ChangeBuildingBackgroundColor should not be called again until
        // ShowValidSectionBackground has run.
        BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionBackground, validSectionBackground);
    }

    public bool TryGetAnimationHeight(out float height)
    {
        height = 0;

        // -1 is the initial value and means that no animation has been measured yet.
        if (animationHeight < 0) {
            return false;
        }
        height = animationHeight;
        return true;
    }

    public float GetWidth()
    {
        PlayerBuilding pb = this.PlayerBuildingData;

        if (pb == null) {
            Debug.LogWarning("no player building data");
            return 0;
        }
        // Converts the width in sections to world units, for example 2 sections gives 2 ×
        // SECTION_WIDTH.
        return pb.Width * LSSectionManager.SECTION_WIDTH;
    }

    protected virtual void OnPositionChangeProcessStarted()
    {
    }

    public virtual void OnSidePanelShow()
    {
    }

    public virtual void OnSidePanelHide()
    {
    }


	private bool insertMode_movingObject;

    protected float animationHeight = -1;


    GameObject           IBuildingController.gameObject  { get { return this.gameObject; } }
    Transform            IBuildingController.transform   { get { return this.transform; } }
    Transform            IDeploymentTarget.transform     { get { return this.transform; } }
}
