/*
 * Drives one auto-collector building in the scene from its player data. It reads the current
 * collection and recovery state, picks a sprite motion and icon, and schedules one-shot timers so
 * the view refreshes when a collection finishes or recovery ends. OnCollectorStatusMayBeChanged is
 * the shared refresh path. It is called from Start, from those timers, on resume from pause, on
 * completion of construction, and when the data raises CollectionStarted or CollectionReceived.
 * While a collection runs, a worker generator child object lives under the building and is
 * destroyed when the data reports the collection done. In move mode and while the side panel is
 * open, the building's reach is shown as a scaled frame plus section floor masks.
 */
using UnityEngine;
using System;
using System.Linq;
using TallaZa.BuildingManagerMode;

public class ItemAutoCollectorController : BuildingController
{
    private const string LOCALIZATION_KEY_START_COLLECTION_TITLE = "ItemAutoCollector_StartCollection_Title";
    private const string LOCALIZATION_KEY_START_COLLECTION_MESSAGE = "ItemAutoCollector_StartCollection_Message";

    /// <summary>
    /// Frame object scaled to the collector's reach. It is hidden in Awake and shown only in move
    /// mode or while the side panel is open.
    /// </summary>
    public Transform targetableRangeFrame;

    /// <summary>
    /// Prefab cloned in Start for a resumed collection and in the CollectionStarted handler for a
    /// new one; each clone is parented to this building.
    /// </summary>
    public ItemAutoCollectionWorkerGenerator workerGeneratorPrefab;

    private ItemAutoCollectorBuildingSprite Sprite
    {
        get
        {
            return (ItemAutoCollectorBuildingSprite)base.Sprite;
        }
    }

    /// <summary>
    /// PlayerBuilding を取得するプロパティ
    /// </summary>
    public PlayerItemAutoCollectorBuilding PlayerItemAutoCollector
    {
        get
        {
            return (PlayerItemAutoCollectorBuilding)PlayerBuildingData;
        }
    }

    private ItemAutoCollectorIconController iconController;

    /// <summary>
    /// Clone of workerGeneratorPrefab for the running collection, or null when none has been
    /// created for this component.
    /// </summary>
    private ItemAutoCollectionWorkerGenerator workerGenerator;

    /// <summary>
    /// True from MoveMode_OnModeStarted to MoveMode_OnModeFinished, so that closing the side panel
    /// does not hide the range display that move mode still shows.
    /// </summary>
    private bool inMovingMode;

    protected override void Awake()
    {
        base.Awake();

        if (targetableRangeFrame != null)
        {
            targetableRangeFrame.gameObject.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();

        this.iconController = this.GetComponent<ItemAutoCollectorIconController>();

        // A collection loaded with the player data may still be running, so its status is brought
        // up to date first and the workers are resumed rather than started anew.
        PlayerItemAutoCollection current = PlayerItemAutoCollector.GetCurrentCollection();

        if (current != null)
        {
            current.UpdateStatus(LSDateTime.JapanNow);

            if (!current.IsDone)
            {
                this.workerGenerator = ItemAutoCollectionWorkerGenerator.Instantiate(
                    this.workerGeneratorPrefab, current);

                this.workerGenerator.transform.parent = this.transform;

                SE9UnityTools.InitializeTransform(this.workerGenerator.transform);

                this.workerGenerator.OnCollectionResumed();
            }
        }

        // Reads iconController, so it must stay after the GetComponent call above.
        this.OnCollectorStatusMayBeChanged();

        this.PlayerItemAutoCollector.CollectionStarted += PlayerItemAutoCollector_CollectionStarted;
        this.PlayerItemAutoCollector.CollectionDone += PlayerItemAutoCollector_CollectionDone;
        this.PlayerItemAutoCollector.CollectionReceived += PlayerItemAutoCollector_CollectionReceived;

        // 作りかけだったら自分が作り終わるタイミングで状態を更新する
        if (!PlayerBuildingData.IsConstructed)
        {
            // The icon controller hides its icon while construction is unfinished, and this
            // refresh lets it re-evaluate once construction completes.
            this.OnConstructedCompleted += () => this.OnCollectorStatusMayBeChanged();
        }
    }

    /// <summary>
    /// A current collection gives Collecting or CollectionDone, otherwise recovery gives
    /// Recovering, otherwise Waiting. Progress is set only while a collection exists and is 0
    /// otherwise.
    /// </summary>
    protected override void UpdateSpriteParameters()
    {
        if (this.Sprite != null)
        {
            ItemAutoCollectorBuildingSprite.Motions motion;
            float progress = 0f;
            PlayerItemAutoCollection current = PlayerItemAutoCollector.GetCurrentCollection();

            if (current != null)
            {
                if (current.IsDone)
                {
                    motion = ItemAutoCollectorBuildingSprite.Motions.CollectionDone;
                }
                else
                {
                    motion = ItemAutoCollectorBuildingSprite.Motions.Collecting;
                }

                // Remaining time over the full collection time, so the value falls as the
                // collection proceeds: 30 minutes left of a 120-minute collection gives 0.25.
                var remaining = (current.DoneDatetime - LSDateTime.JapanNow);
                progress = (float)(remaining.TotalSeconds / PlayerItemAutoCollector.ItemAutoCollector.CollectionTime.TotalSeconds);
            }
            else if (PlayerItemAutoCollector.IsRecovering)
            {
                motion = ItemAutoCollectorBuildingSprite.Motions.Recovering;
            }
            else
            {
                motion = ItemAutoCollectorBuildingSprite.Motions.Waiting;
            }

            this.Sprite.Motion = motion;
            this.Sprite.CollectionProgress = progress;
        }
        
        base.UpdateSpriteParameters();
    }

    /// <summary>
    /// Schedules one Invoke for the next expected change, either the end of a running collection or
    /// else the next recovery time. Nothing is scheduled when idle or when the collection is
    /// already done.
    /// </summary>
    private void UpdateInvokeTimers()
    {
        PlayerItemAutoCollection current = PlayerItemAutoCollector.GetCurrentCollection();
        if (current != null && !current.IsDone)
        {
            var remaining = current.DoneDatetime - LSDateTime.JapanNow;
            // Invoke finds the method by its name string, so renaming the target method breaks
            // this without a compile error.
            Invoke("OnCollectionRemainingTimeElapsed", (float)remaining.TotalSeconds);
        }
        else if (PlayerItemAutoCollector.IsRecovering)
        {
            var remaining = PlayerItemAutoCollector.NextRecoveredTime - LSDateTime.JapanNow;
            Invoke("OnRecoverRemainingTimeElapsed", (float)remaining.TotalSeconds);
        }
    }

    private void OnCollectionRemainingTimeElapsed()
    {
        OnCollectorStatusMayBeChanged();
    }

    private void OnRecoverRemainingTimeElapsed()
    {
        OnCollectorStatusMayBeChanged();
    }

    /// <summary>
    /// Deadlines may have passed while the app was paused, so the state is re-read on resume only,
    /// before the base handler runs.
    /// </summary>
    protected override void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            OnCollectorStatusMayBeChanged();
        }
        base.OnApplicationPause(pauseStatus);
    }

    /// <summary>
    /// Status is updated against the current Japan time first, so that IsDone is current before the
    /// timers, sprite and icon read it.
    /// </summary>
    internal void OnCollectorStatusMayBeChanged()
    {
        Debug.Log("ItemAutoController.OnCollectorStatusMayBeChanged");

        PlayerItemAutoCollection current = PlayerItemAutoCollector.GetCurrentCollection();
        if (current != null)
        {
            current.UpdateStatus(LSDateTime.JapanNow);
        }

        UpdateInvokeTimers();

        UpdateSpriteParameters();
        if (this.Sprite != null)
        {
            this.Sprite.UpdateAnimation();
        }

        this.iconController.UpdateIcon();
    }

    /// <summary>
    /// Refreshes the view, then creates a worker generator for the new collection and calls
    /// OnCollectionStarted, where Start calls OnCollectionResumed for a restored one.
    /// </summary>
    private void PlayerItemAutoCollector_CollectionStarted()
    {
        this.OnCollectorStatusMayBeChanged();
        this.workerGenerator = ItemAutoCollectionWorkerGenerator.Instantiate(
            this.workerGeneratorPrefab, PlayerItemAutoCollector.GetCurrentCollection());

        this.workerGenerator.transform.parent = this.transform;

        SE9UnityTools.InitializeTransform(this.workerGenerator.transform);

        this.workerGenerator.OnCollectionStarted();
    }


    /// <summary>
    /// The generator is notified before its GameObject is destroyed. When no generator exists,
    /// nothing happens.
    /// </summary>
    private void PlayerItemAutoCollector_CollectionDone()
    {
        if (this.workerGenerator != null)
        {
            this.workerGenerator.OnCollectionDone();
            Destroy(this.workerGenerator.gameObject);
        }
    }

    private void PlayerItemAutoCollector_CollectionReceived()
    {
        this.OnCollectorStatusMayBeChanged();
    }

    /// <summary>
    /// Opens a confirmation dialog; the collection starts only from its OK callback.
    /// </summary>
    internal void OnCollectionStartRequested()
    {
        LSConfirmDialog window = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty);

        Localization lz = Localization.instance;
        window.SetTitle(lz.Get(LOCALIZATION_KEY_START_COLLECTION_TITLE));
        window.SetMessage(lz.Get(LOCALIZATION_KEY_START_COLLECTION_MESSAGE));
        window.SetDialogType(ConfirmDialogType.Normal);
        window.OnOkClick += _ =>
        {
            // The dialog can outlive this building, so the callback checks that the component is
            // not destroyed, using Unity's overloaded null check, and is still active.
            if (this != null && this.isActiveAndEnabled)
            {
                SoundManager.Instance.PlaySe(SoundManager.SeType.se20);
                this.PlayerItemAutoCollector.StartCollection();
                APISingletonModel<LogActionAPI>.Instance.LogItemAutoCollectionStarted(this.PlayerItemAutoCollector.Building);
            }
        };
        window.Show();
    }

    /// <summary>
    /// Removes the three handlers added in Start, so the player data no longer calls into this
    /// destroyed component.
    /// </summary>
    protected override void OnDestroy()
    {
        if (this.PlayerItemAutoCollector != null)
        {
            this.PlayerItemAutoCollector.CollectionStarted -= PlayerItemAutoCollector_CollectionStarted;
            this.PlayerItemAutoCollector.CollectionDone -= PlayerItemAutoCollector_CollectionDone;
            this.PlayerItemAutoCollector.CollectionReceived -= PlayerItemAutoCollector_CollectionReceived;
        }
        base.OnDestroy();
    }


    #region ターゲット可能範囲の表示
    /// <summary>
    /// Shows the frame and the floor mask at the current position when moving begins.
    /// </summary>
    protected override void MoveMode_OnModeStarted(BuildingMoveMode mode)
    {
        this.inMovingMode = true;

        this.ShowTargetableRangeFrame();
        this.ShowTargetableRangeFloorMask();

        base.MoveMode_OnModeStarted(mode);
    }

    /// <summary>
    /// Re-masks the sections around the candidate left edge each time the position changes.
    /// </summary>
    protected override void MoveMode_OnPositionChanged(BuildingMoveMode mode)
    {
        this.ShowTargetableRangeFloorMask(mode.NewLeftEdgeSection);

        base.MoveMode_OnPositionChanged(mode);
    }

    protected override void MoveMode_OnModeFinished(BuildingMoveMode mode, bool commited)
    {
        this.inMovingMode = false;

        // Skips hiding when the component is destroyed or inactive, for example during teardown.
        if (this != null && this.isActiveAndEnabled)
        {
            this.HideTargetableRangeFrame();
            this.HideTargetableRangeFloorMask();
        }
        base.MoveMode_OnModeFinished(mode, commited);
    }

    /// <summary>
    /// Reach is the building width plus OneSideSectionCount on each side. A width-2 building with 3
    /// sections per side covers 8 sections, which gives an x scale of 1520.
    /// </summary>
    private void ShowTargetableRangeFrame()
    {
        int oneSideSectionCount = this.PlayerItemAutoCollector.ItemAutoCollector.OneSideSectionCount;
        int targetableWidth = PlayerItemAutoCollector.Width + oneSideSectionCount * 2;
        Vector3 scale = targetableRangeFrame.localScale;
        scale.x = 190 * targetableWidth;
        targetableRangeFrame.localScale = scale;
        targetableRangeFrame.gameObject.SetActive(true);
    }

    private void HideTargetableRangeFrame()
    {
        targetableRangeFrame.gameObject.SetActive(false);
    }

    private void ShowTargetableRangeFloorMask()
    {
        this.ShowTargetableRangeFloorMask(PlayerItemAutoCollector.LeftSection);
    }

    /// <summary>
    /// Masks targetableWidth sections starting OneSideSectionCount left of leftSection. With
    /// leftSection 10, width 2 and 3 per side, sections 7 through 14 are masked.
    /// </summary>
    private void ShowTargetableRangeFloorMask(int leftSection)
    {
        int oneSideSectionCount = this.PlayerItemAutoCollector.ItemAutoCollector.OneSideSectionCount;
        int targetableWidth = PlayerItemAutoCollector.Width + oneSideSectionCount * 2;
        var sectionManager = LSSectionManager.Instance;
        sectionManager.SetSectionMasks(
            System.Linq.Enumerable.Range(
                leftSection - oneSideSectionCount,
                targetableWidth),
            LSSectionManager.MaskType.ItemAutoCollectorTarget);
    }

    /// <summary>
    /// Clears every mask of the ItemAutoCollectorTarget type, whatever position it was set for.
    /// </summary>
    private void HideTargetableRangeFloorMask()
    {
        var sectionManager = LSSectionManager.Instance;
        sectionManager.ClearSectionMasks(LSSectionManager.MaskType.ItemAutoCollectorTarget);
    }

    public override void OnSidePanelShow()
    {
        this.ShowTargetableRangeFrame();
        this.ShowTargetableRangeFloorMask();
        
        base.OnSidePanelShow();
    }

    /// <summary>
    /// Hiding is skipped while move mode still shows the range, and also when the component is gone
    /// or a level is loading.
    /// </summary>
    public override void OnSidePanelHide()
    {
        if (!inMovingMode
            && this != null
            && this.isActiveAndEnabled
            && !Application.isLoadingLevel)
        {
            this.HideTargetableRangeFrame();
            this.HideTargetableRangeFloorMask();
        }

        base.OnSidePanelHide();
    }
    #endregion
}
