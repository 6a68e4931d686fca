/*
 * Side panel for an item auto-collector building. It reads the building state and shows one of
 * four layouts (collecting, collection done, recovering, or waiting to start), along with level
 * stars, upgrade controls and a target-range display. Show stores the building taken from the
 * shown object, and UpdateUI picks the layout. The collecting and recovering layouts schedule an
 * Invoke for when their remaining time runs out, and that Invoke calls UpdateUI again while the
 * panel is shown. Hide clears the building and cancels pending Invokes, and resuming the
 * application also redraws. The buttons open a marble confirmation wizard, ask the controller to
 * start a collection, or open the result panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TallaZa.Data;

public class LSPanelItemAutoCollector : LSRightPanelBase
{
    /// <summary>
    /// The buttons exist before the panel's events run, so their click listeners are added here,
    /// once per panel instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // イベント前に生成されているオブジェクトので、ここでリスナーを追加
        UIEventListener.Get(uiShortenRecoveryTimeButton).onClick += this.UIShortenRecoveryTimeButton_OnClick;
        UIEventListener.Get(uiStartCollectionButton).onClick += this.UIStartCollectionButton_OnClick;
        UIEventListener.Get(uiCollectionResultButton).onClick += this.UICollectionResultButton_OnClick;
    }

    /// <summary>
    /// Null until Show stores a building, and null again after Hide.
    /// </summary>
    public TallaZa.Data.StreetContext Context
    {
        get
        {
            if (itemAutoCollector == null)
            {
                return null;
            }

            return itemAutoCollector.Context;
        }
    }

    /// <summary> 回収中に表示するコンポーネント </summary>
    [Tooltip("回収中に表示するコンポーネント")]
    public GameObject uiCollectingComponent;

    /// <summary> 回収完了までの残り時間 </summary>
    public SE9CountingLabel uiTimeToCollectionDone;

    /// <summary> 次の回収が可能になるまでの待機中に表示するコンポーネント </summary>
    [Tooltip("次の回収が可能になるまでの待機中に表示するコンポーネント")]
    public GameObject uiRecoveryComponent;

    /// <summary> 回収に戻れるまでの残り時間を表示する </summary>
    public SE9CountingLabel uiTimeToRecoveryDone;

    /// <summary> 回収の回復短縮ボタン </summary>
    public GameObject uiShortenRecoveryTimeButton;

    /// <summary> 回収の回復短縮ボタンのメッセージ </summary>
    public LSUILabel uiShortenRecoveryTimeButtonLabel;

    /// <summary> 回収範囲表示コンポーネント: レベルコンポーネントがアクティブな時 </summary>
    public UITargetRangeComponent uiTargetRangeComponent_ForActiveLevelComponent;

    /// <summary> 回収範囲表示コンポーネント: レベルコンポーネントがインアクティブな時 </summary>
    public UITargetRangeComponent uiTargetRangeComponent_ForInactiveLevelComponent;

    /// <summary> レベルコンポーネント </summary>
    public GameObject uiLevelComponent;

    /// <summary> レベルを示す星アイコン </summary>
    public UISprite[] uiLevelStars;

    public GameObject uiUpgradeButton;
    public GameObject uiLevelChangeButton;

    /// <summary> 回収開始ボタン（次回が回収可能時のみ有効） </summary>
    public GameObject uiStartCollectionButton;

    /// <summary> 回収結果表示ボタン（回収完了のみ有効） </summary>
    public GameObject uiCollectionResultButton;

    /// <summary>
    /// Active and inactive sprites for the status icons, passed to whichever target-range component
    /// is drawn.
    /// </summary>
    public StatusSpriteSet statusSprites;

    public bool showDebugGUI;

    /// <summary> 自動回収機 </summary>
    private PlayerItemAutoCollectorBuilding itemAutoCollector;

    /// <summary>
    /// type is set after base.Start and before the id lookup, and the panel starts fully
    /// transparent through its UIPanelAlpha.
    /// </summary>
    public override void Start()
    {
        base.Start();
        type = PanelType.LSPanelItemAutoCollector;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);

        uiPanelAlpha = GetComponent<UIPanelAlpha>();
        uiPanelAlpha.alpha = 0;
    }

    public override void Show(GameObject go = null)
    {
        // go is required despite its null default, and it must carry a BuildingController whose
        // data is an item auto-collector, or the cast throws.
        itemAutoCollector = (PlayerItemAutoCollectorBuilding)go.GetComponent<BuildingController>().PlayerBuildingData;
        base.Show(go);
        // Applies the alpha at once so the panel is drawn before UpdateUI switches its parts.
        uiPanelAlpha.UpdateImmediately();

        UpdateUI();

        GetComponent<UIPanel>().Refresh();
    }

    public override void Hide()
    {
        itemAutoCollector = null;
        // Cancels every pending Invoke on this component, so the collection and recovery timers do
        // not fire for a building that is no longer stored.
        CancelInvoke();
        base.Hide();
    }

    #region UI

#pragma warning disable 618 // 「obsolete な機能を呼んでいます」の警告を消す
    /// <summary> UIを最新の状態に更新する </summary>
    private void UpdateUI()
    {
        // 英語には未対応
        if (Context.Player.Language.Code != LSUserLanguageCode.ja)
        {
            // For any language other than Japanese, every collection-related part, including the
            // level stars and both target-range containers, is hidden and no timer is scheduled.
            this.DisableCollectionComponents();
            return;
        }

        // An existing collection takes priority over recovery, so a collecting building is drawn
        // as collecting or done, never as recovering; with neither, the building is waiting.
        var collection = itemAutoCollector.GetCurrentCollection();
        if (collection != null)
        {
            if (collection.IsDone)
            {
                UpdateUI_CollectionDone();
            }
            else
            {
                UpdateUI_Collecting();
            }
        }
        else if (itemAutoCollector.IsRecovering)
        {
            UpdateUI_Recovering();
        }
        else
        {
            UpdateUI_Waiting();
        }
    }
#pragma warning restore 618

    private void DisableCollectionComponents()
    {
        this.uiCollectingComponent.SetActive(false);
        this.uiRecoveryComponent.SetActive(false);
        this.uiStartCollectionButton.SetActive(false);
        this.uiCollectionResultButton.SetActive(false);
        this.UpdateLevelComponent(false);
        this.uiTargetRangeComponent_ForActiveLevelComponent.container.SetActive(false);
        this.uiTargetRangeComponent_ForInactiveLevelComponent.container.SetActive(false);
    }

    #region 状態に応じた描画

    /// <summary> 「回収待機中」の場合の描画 </summary>
    private void UpdateUI_Waiting()
    {
        // region visible/invisible
        uiCollectingComponent.SetActive(false);
        uiRecoveryComponent.SetActive(false);
        // The start button appears only when the building allows a new collection.
        uiStartCollectionButton.SetActive(itemAutoCollector.CanStartCollection);
        uiCollectionResultButton.SetActive(false); // 「回収中」からの遷移時はOnCollectionRemainingTimeElapsed()内で切り替え

        // 各区画
        this.UpdateLevelComponent(true);
        this.UpdateTargetRangeComponent(true);
    }

    /// <summary> 「回収中」の場合の描画 </summary>
    private void UpdateUI_Collecting()
    {
        // region visible/invisible
        uiCollectingComponent.SetActive(true);
        uiRecoveryComponent.SetActive(false);
        uiStartCollectionButton.SetActive(false);
        uiCollectionResultButton.SetActive(false);

        // 各区画
        this.UpdateLevelComponent(false);
        this.UpdateTargetRangeComponent(false);

        // 回収完了までの残り時間
        var remainTimeToDone = itemAutoCollector.GetCurrentCollection().DoneDatetime - LSDateTime.JapanNow;
        // The label shows rounded whole seconds, while the Invoke waits the exact time. Example:
        // with 90.4 seconds left, the label starts at 90 and UpdateUI runs again after 90.4
        // seconds.
        uiTimeToCollectionDone.Value = (int)Math.Round(remainTimeToDone.TotalSeconds);
        uiTimeToCollectionDone.StartCount();
        // Invoke finds the handler by its name string, so this text must match the method name
        // OnCollectionRemainingTimeElapsed.
        Invoke("OnCollectionRemainingTimeElapsed", (float)remainTimeToDone.TotalSeconds);
    }

    /// <summary> 「回収完了」の場合の描画 </summary>
    private void UpdateUI_CollectionDone()
    {
        // region visible/invisible
        uiCollectingComponent.SetActive(false);
        uiRecoveryComponent.SetActive(false);
        uiStartCollectionButton.SetActive(false);
        // In the done state only the result button is visible.
        uiCollectionResultButton.SetActive(true);

        // 各区画
        this.UpdateLevelComponent(false);
        this.UpdateTargetRangeComponent(false);
    }

    /// <summary> 「マーブル回復待機中」の場合の描画 </summary>
    private void UpdateUI_Recovering()
    {
        // region visible/invisible
        uiCollectingComponent.SetActive(false);
        uiRecoveryComponent.SetActive(true);
        uiStartCollectionButton.SetActive(false);
        uiCollectionResultButton.SetActive(false);

        // 各区画
        this.UpdateLevelComponent(false);
        this.UpdateTargetRangeComponent(false);

        // 回復完了までの残り時間
        var remainTimeToRecovered = itemAutoCollector.NextRecoveredTime - LSDateTime.JapanNow;
        uiTimeToRecoveryDone.Value = (int)Math.Round(remainTimeToRecovered.TotalSeconds);
        uiTimeToRecoveryDone.StartCount();

        // 短縮に必要なマーブル数
        var marblesToShorten = itemAutoCollector.ItemAutoCollector.RequiredMarblesToShorten;
        // The localized text takes the marble cost as its placeholder argument.
        uiShortenRecoveryTimeButtonLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), marblesToShorten);

        // When the recovery time is up, UpdateUI reads the state again so the panel can leave the
        // recovering layout.
        Invoke("OnRecoverRemainingTimeElapsed", (float)remainTimeToRecovered.TotalSeconds);
    }

    /// <summary> 性能コンポーネントの描画 </summary>
    private void UpdateLevelComponent(bool active)
    {
        // Only the waiting layout passes true; every other state hides the whole level component.
        if (active)
        {
            int maxLevel = itemAutoCollector.MaxLevel;
            int currentLevel = itemAutoCollector.Level;
            for (int i = 0; i < uiLevelStars.Length; i++)
            {
                // 存在しない星は隠す
                if (i < maxLevel)
                {
                    uiLevelStars[i].enabled = true;
                }
                else
                {
                    uiLevelStars[i].enabled = false;
                    continue;
                }

                // Stars below the current level are on. Example: level 2 of max 3 with four stars
                // gives stars 0 and 1 on, star 2 off and star 3 hidden.
                uiLevelStars[i].spriteName = i >= currentLevel ? OFF_LEVEL_STAR_SPRITE : ON_LEVEL_STAR_SPRITE;
            }

            // Warehouse buildings, sleep buildings and single-level collectors show neither
            // button; at max level only level change shows; otherwise only upgrade shows. Example:
            // level 2 of 3 shows upgrade, and level 3 of 3 shows level change.
            if (itemAutoCollector.IsWarehouseBuilding || itemAutoCollector.IsSleepBuilding || maxLevel == 1)
            {
                uiUpgradeButton.SetActive(false);
                uiLevelChangeButton.SetActive(false);
            }
            else if (currentLevel == maxLevel)
            {
                uiUpgradeButton.SetActive(false);
                uiLevelChangeButton.SetActive(true);
            }
            else
            {
                uiUpgradeButton.SetActive(true);
                uiLevelChangeButton.SetActive(false);
            }

            this.uiLevelComponent.SetActive(true);
        }
        else
        {
            this.uiLevelComponent.SetActive(false);
        }
    }

    /// <summary> レベルに応じた各区画の描画 </summary>
    private void UpdateTargetRangeComponent(bool levelComponentIsActive)
    {
        // Exactly one of the two containers is active afterwards, and only that one is redrawn.
        UITargetRangeComponent component;

        // 「性能」コンポーネントが有効な時はもう一つのコンポーネントを非表示にする
        if (levelComponentIsActive)
        {
            component = this.uiTargetRangeComponent_ForActiveLevelComponent;
            this.uiTargetRangeComponent_ForActiveLevelComponent.container.SetActive(true);
            this.uiTargetRangeComponent_ForInactiveLevelComponent.container.SetActive(false);
        }
        // 「性能」コンポーネントが非アクティブな時はもう一つのコンポーネントをアクティブにする
        else
        {
            component = this.uiTargetRangeComponent_ForInactiveLevelComponent;
            this.uiTargetRangeComponent_ForActiveLevelComponent.container.SetActive(false);
            this.uiTargetRangeComponent_ForInactiveLevelComponent.container.SetActive(true);
        }

        component.UpdateUI(itemAutoCollector, this.statusSprites);
    }


    [Serializable]
    public class UITargetRangeComponent
    {
        private const string LOCALIZATION_KEY_MESSAGE_ALL_COLLECTABLE = "SidePanel_ItemAutoCollector_TargetRangeMessage_AllCollectable";
        private const string LOCALIZATION_KEY_TARGET_RANGE = "SidePanel_ItemAutoCollector_TargetRange_Value";

        public GameObject container;
        public LSUILabel uiTargetRange;

        public LSUILabel uiMessage_AllCollectable;
        public UISprite[] uiStatusObjectsLeft;
        public UISprite[] uiStatusObjectsRight;
        public Transform uiArrow;
        /// <summary>
        /// Arrow x scales indexed by level minus one, so the array needs one entry for every level
        /// the building can reach.
        /// </summary>
        public float[] arrowScales;

        public void UpdateUI(PlayerItemAutoCollectorBuilding itemAutoCollector, StatusSpriteSet statusSprites)
        {
            // The range text counts both sides together. Example: three sections per side shows 6.
            var oneSideMaxCount = itemAutoCollector.ItemAutoCollector.OneSideSectionCount;

            var localization = Localization.instance;
            uiTargetRange.text = string.Format(localization.Get(LOCALIZATION_KEY_TARGET_RANGE), oneSideMaxCount * 2);

            bool nonCollectableSectionExists;
            // The out flag reports whether any section in range cannot be collected; the
            // all-collectable message is enabled only when none is.
            var targetableSections = itemAutoCollector.GetCurrentTargetableSections(out nonCollectableSectionExists);
            this.uiMessage_AllCollectable.text = string.Format(localization.Get(LOCALIZATION_KEY_MESSAGE_ALL_COLLECTABLE), oneSideMaxCount * 2);
            this.uiMessage_AllCollectable.enabled = !nonCollectableSectionExists;
            // The left side gets the sections ending at LeftSection and the right side those
            // starting at RightSection, and each side has its own icon array.
            UpdateStatusObjects(itemAutoCollector, this.uiStatusObjectsLeft, targetableSections, statusSprites,
                fromSection: itemAutoCollector.LeftSection - oneSideMaxCount, toSection: itemAutoCollector.LeftSection, baseSection: itemAutoCollector.LeftSection - 1);
            UpdateStatusObjects(itemAutoCollector, this.uiStatusObjectsRight, targetableSections, statusSprites,
                fromSection: itemAutoCollector.RightSection, toSection: itemAutoCollector.RightSection + oneSideMaxCount, baseSection: itemAutoCollector.RightSection);

            var arrowScale = this.uiArrow.localScale;
            // Level 1 reads arrowScales[0].
            arrowScale.x = this.arrowScales[itemAutoCollector.Level - 1];
            this.uiArrow.localScale = arrowScale;
        }

        /// <summary> 回収区画上に配置されるステータスアイコン配列を元に、ステータスアイコンを最新化する </summary>
        private void UpdateStatusObjects(
            PlayerItemAutoCollectorBuilding itemAutoCollector,
            UISprite[] uiStatusObjects, HashSet<int> targetableSections, StatusSpriteSet statusSprites, int fromSection, int toSection, int baseSection)
        {
            // Icons up to Level + 1 are marked active and the rest inactive, and both loops stop
            // at the array length. Example: Level 2 with five icons gives icons 0 to 2 active and
            // icons 3 and 4 inactive.
            int effectiveCount = itemAutoCollector.Level + 1;

            for (int i = 0; i < effectiveCount && i < uiStatusObjects.Length; i++)
            {
                uiStatusObjects[i].SetSpriteImage(statusSprites.active);
            }
            // Mathf.Min keeps the start index within the array; when effectiveCount exceeds the
            // length, this loop does nothing.
            for (int i = Mathf.Min(effectiveCount, uiStatusObjects.Length); i < uiStatusObjects.Length; i++)
            {
                uiStatusObjects[i].SetSpriteImage(statusSprites.inactive);
            }
        }
    }

    [Serializable]
    public class StatusSpriteSet
    {
        public LSSpriteImage inactive;
        public LSSpriteImage active;
    }

    #endregion

    #region Event Handlers

    /// <summary> 「回収中」で回収完了までの時間が経過した </summary>
    private void OnCollectionRemainingTimeElapsed()
    {
        // The check keeps a timer from redrawing a panel that is not shown.
        if (this.IsShown)
        {
            this.UpdateUI();
        }
    }

    /// <summary> 「マーブル回復中」で回収開始までの時間が経過した </summary>
    private void OnRecoverRemainingTimeElapsed()
    {
        if (this.IsShown)
        {
            this.UpdateUI();
        }
    }

    #endregion

    #endregion

    #region Event Listener

    private void UIShortenRecoveryTimeButton_OnClick(GameObject sender)
    {
        // The marble cost is read at click time and placed in the confirmation text; once the
        // marbles are consumed, the controller is told that the collector status may have changed.
        var marbles = itemAutoCollector.ItemAutoCollector.RequiredMarblesToShorten;

        var context = itemAutoCollector.Context;
        var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Common_Confirmation"),
            string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", marbles),
            new LSMarbleRecoveryTimeShorteningAction(context.GameContext, marbles, itemAutoCollector)
        );
        wizard.OnMarbleConsumed += _ =>
        {
            (controller as ItemAutoCollectorController).OnCollectorStatusMayBeChanged();
        };
        wizard.Start();
    }

    /// <summary>
    /// Starting is left to the controller, which must be an ItemAutoCollectorController for the
    /// cast to give a target.
    /// </summary>
    private void UIStartCollectionButton_OnClick(GameObject sender)
    {
        (controller as ItemAutoCollectorController).OnCollectionStartRequested();
    }

    private void UICollectionResultButton_OnClick(GameObject sender)
    {
        // The result panel is built from the current collection; its button is visible only in the
        // done layout.
        LSItemAutoCollectionResultPanel.Create(itemAutoCollector.GetCurrentCollection()).Show(false);
    }

    #endregion

    #region OS Events

    /// <summary>
    /// On resume (pauseStatus false) time has passed during the pause, so a shown panel redraws to
    /// pick up state changes and restart its counters and timers.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (this.IsShown && !pauseStatus)
        {
            this.UpdateUI();
        }
    }

    #endregion
}
