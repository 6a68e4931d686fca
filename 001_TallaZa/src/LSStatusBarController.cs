/*
 * Drives the status bar: coin, marble and heart counts, the star (experience) and onpu (melody)
 * gauges, the level, the scene title and the carnival button. Awake finds child labels and sprites
 * by hierarchy path and hooks Player events. Start lays out the bar for the current scene and
 * hooks scene-switch events, and OnDestroy unhooks them. Player changes route to the Update
 * methods, which rescale bars, rewrite labels and start the FlashBar fade; an onpu update also
 * decides whether the carnival button shows. Scene switches choose which groups, plus buttons and
 * title animation appear, and BringToFront/RevertDepth move the bar's camera depth.
 */
using System;
using UnityEngine;
using System.Collections;

public class LSStatusBarController : MonoBehaviour
{
    // ゲージMaxのScale.x値
    public const float ONPU_MAX_PROGRESS_SCALE_X = 140f;
    public const float STAR_MAX_PROGRESS_SCALE_X = 150f;

    /// <summary>
    /// Time passed to both cogwheel rotations each time the carnival button appears.
    /// </summary>
    private const float WHEEL_ROTATION_DURATION = 2.3f;

    // Title移動距離
    private const float BEFOR_TITLE_LOCATION_Y = -123f;
    private const float AFTER_TITLE_LOCATION_Y = 27f;

    [SerializeField]
    private GameObject rootStar;
    [SerializeField]
    private GameObject rootMelody;
    [SerializeField]
    private GameObject rootMarble;
    [SerializeField]
    private GameObject rootCoin;
    [SerializeField]
    private GameObject rootHeart;
    public GameObject marblePlusButton;
    public GameObject coinPlusButton;
    [SerializeField]
    private GameObject rootTitle;
    [SerializeField]
    private LSUILabel titleLabel;

    /// <summary>
    /// Each label uses its default scale below a count threshold and the smaller scale at or above
    /// it: 1,000,000 for marble, 100,000,000 for coin and heart.
    /// </summary>
    [SerializeField]
    private float marbleLabelDefaultScale = 22;
    [SerializeField]
    private float marbleLabelScaleWithMarblesMoreThan6Columns = 14;
    [SerializeField]
    private float coinLabelDefaultScale = 22;
    [SerializeField]
    private float coinLabelScaleWithCoinsMoreThan8Columns = 18;
    [SerializeField]
    private float heartLabelDefaultScale = 22;
    [SerializeField]
    private float heartLabelScaleWithCoinsMoreThan8Columns = 18;
    
    /// <summary>
    /// These are found by child path in Awake, so renaming or moving those children makes Awake
    /// fail with a null reference.
    /// </summary>
    private LSUILabel coinLabel;
    private LSUILabel marbleLabel;
    private LSUILabel heartLabel;
    
    private LSUILabel onpuValueLabel;
    private LSUILabel starValueLabel;
    private LSUILabel reachingToMaxLevelLabel;
    public event Action OnCarnivalButtonToggled;
    // DMファンフェス用
    public LSUILabel levelValueLabel;

    // メインメニュープログレスバーTransform保持
    private Transform onpuProgressBar;
    private Transform starProgressBar;
    private UISprite onpuFlashSprite;
    private UISprite starFlashSprite;
    private UISprite coinFlashSprite;

    private MainMenuController mainMenuController;
    private TweenPosition carnivalGroupObject;
    private LSGameManager gameManager;
    /// <summary>
    /// Camera depth saved in Awake and restored by RevertDepth after BringToFront changes it.
    /// </summary>
    private float orgCameraDepth;
    /// <summary>
    /// Player captured in Awake; OnDestroy unhooks its events through this same reference.
    /// </summary>
    private Player player;

    /// <summary>
    /// Carnival button tween endpoints: it slides from y 150 down to y 0 and forward to z -2.
    /// </summary>
    private readonly Vector3 CARNIVAL_BUTTON_INACTIVE_POSITION = new Vector3( 795f, 150f, 0f );     // ボタン非アクティブ時位置
    private readonly Vector3 CARNIVAL_BUTTON_ACTIVE_POSITION = new Vector3( 795f, 0f, -2f );        // ボタンアクティブ時位置
    /// <summary>
    /// Set by PlayTitleAnimation and cleared by SetContentsActivation; a title tween still in its
    /// wait does not move when the flag is false.
    /// </summary>
    private bool IsTitleAnimation;
    private float MoveValuePerSecond = 0.35f;                                                       // タイトルバー移動時間
    private float WaitValuePerSecond = 3;                                                          // タイトルバー移動待ち時間
    /// <summary>
    /// Stays true until the first UpdateOnpuBar that gets past its active check; while it is true,
    /// onpu, star and coin updates skip the flash.
    /// </summary>
    private bool firstStart = true;

    /// <summary>
    /// Assigned in Awake, so it points to the most recently awakened status bar.
    /// </summary>
    public static LSStatusBarController Instance { get; private set; }
    
    #region MonoBehaviourMethod
    void Awake()
    {
        Instance = this;
        
        coinLabel = this.transform.Find("root_coin/CoinLabel").GetComponent<LSUILabel>();
        coinFlashSprite = this.transform.Find("root_coin/Sprite (flash)").GetComponent<UISprite>();

        marbleLabel = this.transform.Find("root_marble/MarbleLabel").GetComponent<LSUILabel>();

        heartLabel = this.transform.Find("root_heart/HeartLabel").GetComponent<LSUILabel>();
        
        onpuValueLabel = this.transform.Find("root_onpu/NowValue").GetComponent<LSUILabel>();
        starValueLabel = this.transform.Find("root_star/NowValue").GetComponent<LSUILabel>();
        reachingToMaxLevelLabel = this.transform.Find("root_star/Label - Reaching To Max Level").GetComponent<LSUILabel>();
        
        // プログレスバー
        onpuProgressBar = this.transform.Find("root_onpu/Sprite (statusbar_onpu_gauge_orange)");
        starProgressBar = this.transform.Find("root_star/Sprite (statusbar_star_gauge_orange)");
        onpuFlashSprite = this.transform.Find("root_onpu/Sprite (flash)").GetComponent<UISprite>();
        starFlashSprite = this.transform.Find("root_star/Sprite (flash)").GetComponent<UISprite>();
        // カーニバルボタン
        carnivalGroupObject = this.transform.Find("root_onpu/CarnivalGroupObject").gameObject.GetComponent<TweenPosition>();
        // When the slide tween started by AppearCarnivalButton finishes, OnCarnivalButtonToggled
        // subscribers are notified.
        carnivalGroupObject.onFinished += _ =>
        {
            if( OnCarnivalButtonToggled != null )
            {
                OnCarnivalButtonToggled();
            }
        };
        mainMenuController = ( MainMenuController )GameObject.FindObjectOfType(typeof(MainMenuController));

        // Depth of the camera drawing this object's layer, read before any BringToFront call can
        // change it.
        var cam = NGUITools.FindCameraForLayer( gameObject.layer );
        orgCameraDepth = cam.depth;
        player = LSGameManager.GameContext.Player;
        // Marble, coin, level-up and property events are hooked here; the heart event is hooked
        // later in Start.
        if (player != null)
        {
            player.OnMarbleChanged += this.Player_OnMarbleChanged;
            player.OnCoinChanged += this.UpdateCoin;
            player.OnLevelUp += this.Player_OnLevelUp;
            player.PropertyChanged += this.Player_PropertyChanged;
        }
    }

    /// <summary>
    /// メロディ・経験値・レベルが変わったとき：そのゲージ（とカーニバルボタン）を更新する
    /// </summary>
    void Player_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Level feeds both gauges because the onpu target and the next experience threshold both
        // come from level data, so a Level change refreshes both bars.
        if (e.PropertyName == "Melody" || e.PropertyName == "Level")
            UpdateOnpuBar();
        if (e.PropertyName == "Experience" || e.PropertyName == "Level")
            UpdateStarBar();
    }

    void Player_OnMarbleChanged(Player sender)
    {
        UpdateMarble();
    }

    /// <summary>
    /// レベルアップ：レベル表示を更新し、レベルアップの演出（報酬のダイアログまで）を出す
    /// </summary>
    void Player_OnLevelUp(Player sender)
    {
        UpdateLevel();
        // The level-up panel is created, told which level to show, then shown.
        var panel = SE9UIManager.CreateWindow<LSPanelLvup>(string.Empty, true);
        panel.LevelToShow = sender.Level;
        SE9UIManager.ShowWindow(panel, false, true);
    }
    /// <summary>
    ///  メインメニュー - プレイヤーステータスのプラスボタン表示制御
    /// </summary>
    void SetPlusButton()
    {
        // In the Warehouse both plus buttons are hidden; elsewhere the coin button shows, and the
        // marble button is hidden when IsBillingExit is true.
        if (LSGameManager.CurrentScene == scenes_id.Warehouse)
        {
            marblePlusButton.SetActive(false);
            coinPlusButton.SetActive(false);
        }
        else
        {
            bool isBillingExit = LSGameManager.GameContext.BalanceSettings.IsBillingExit;
            marblePlusButton.SetActive(!isBillingExit);
            coinPlusButton.SetActive(true);
        }
    }
    /// <summary>
    ///  メインメニュー - カーニバルボタンの表示制御
    /// </summary>
    void SetCarnivalButtonActivation()
    {
        var gameCtx = LSGameManager.GameContext;
        var player = gameCtx.Player;
        var level = player.NowLevelData;
        // The button appears only in the Loft when Melody exactly equals the level's
        // RequiredHeartsForFesta; any other value or scene hides it.
        if (LSGameManager.CurrentScene == scenes_id.Loft && player.Melody == level.RequiredHeartsForFesta)
        {
            // Skipping when the button is already active keeps the slide tween and cogwheel
            // rotation from restarting on every onpu update.
            if (!carnivalGroupObject.gameObject.activeInHierarchy)
            {
                AppearCarnivalButton();
            }
        }
        else
        {
            DisappearCarnivalButton();
        }
    }

    void SetContentsActivation()
    {
        // Clearing the flag keeps a title tween that is still waiting from running after the
        // switch; UpdateTitle below sets it again for the new title.
        IsTitleAnimation = false;
        if (LSGameManager.CurrentScene == scenes_id.Loft)
        {
            // In the Loft the gauges, marble and coin show only when the current data is the
            // Player; heart and title are hidden there in both cases.
            if (LSGameManager.CurrentData == DataType.Player)
            {
                rootStar.SetActive(true);
                UpdateStarBar();
                rootMelody.SetActive(true);
                UpdateOnpuBar();
                
                ChangeCommonStatusAppearance(true);
            }
            else
            {
                rootStar.SetActive(false);
                rootMelody.SetActive(false);
                
                ChangeCommonStatusAppearance(false);
            }
            
            rootHeart.SetActive(false);
            rootTitle.SetActive(false);
        }
        else
        {
            // Outside the Loft the gauges are hidden, while heart, title, marble and coin are
            // shown and refreshed.
            rootStar.SetActive(false);
            rootMelody.SetActive(false);
            rootHeart.SetActive(true);
            UpdateHeart();
            
            rootTitle.SetActive(true);
            UpdateTitle();
            
            ChangeCommonStatusAppearance(true);
        }
    }

    void ChangeCommonStatusAppearance(bool isShow)
    {
        rootMarble.SetActive(isShow);
        rootCoin.SetActive(isShow);
    }

    // Use this for initialization
    void Start( )
    {
        // Layout must come first because UpdateStarBar and UpdateOnpuBar return early while their
        // roots are inactive.
        SetContentsActivation();
        
        UpdateCoin();
        UpdateMarble();
        UpdateStarBar();
        UpdateOnpuBar();
        UpdateLevel();
        // Both value labels start hidden until a bar is clicked.
        StarNowValueVisible(false);
        OnpuNowValueVisible(false);
        
        gameManager = LSGameManager.Instance;
        // These run on every scene switch in this order: carnival button, content layout, then
        // plus buttons.
        gameManager.OnSceneSwitched += SetCarnivalButtonActivation;
        gameManager.OnSceneSwitched += SetContentsActivation;
        gameManager.OnSceneSwitched += SetPlusButton;
        // Heart changes refresh only the heart label.
        LSGameManager.GameContext.Player.OnHeartChanged += this.UpdateStatusBarItems;
    }

    void OnDestroy()
    {
        // Each subscription made in Awake and Start is undone here, so the game manager and player
        // keep no handlers for a destroyed bar.
        if (gameManager != null)
        {
            gameManager.OnSceneSwitched -= SetCarnivalButtonActivation;
            gameManager.OnSceneSwitched -= SetContentsActivation;
            gameManager.OnSceneSwitched -= SetPlusButton;
        }
        if (player != null)
        {
            player.OnHeartChanged -= this.UpdateStatusBarItems;
            player.OnMarbleChanged -= this.Player_OnMarbleChanged;
            player.OnCoinChanged -= this.UpdateCoin;
            player.OnLevelUp -= this.Player_OnLevelUp;
            player.PropertyChanged -= this.Player_PropertyChanged;
        }
    }
    #endregion

    #region プレイヤーステータスボタンメソッド
    /// <summary>
    /// Star Bar クリック
    /// </summary>
    /// <param name="sender"></param>
    private void StarBar_Click(GameObject sender)
    {
        var player = LSGameManager.GameContext.Player;
        // At max level, a simple dialog with a localized title and message replaces the value
        // label.
        if (player.IsReachingToMaxLevel)
        {
            StarNowValueVisible(false);
            var localization = Localization.instance;
            var confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty);
            confirmDialog.SetDialogType(ConfirmDialogType.Simple);
            confirmDialog.SetTitle(localization.Get("PlayerLevel_ReachingToMaxLevelTitle"));
            confirmDialog.SetMessage(localization.Get("PlayerLevel_ReachingToMaxLevelMessage"));
            confirmDialog.Show();
        }
        else
        {
            StarNowValueVisible(true);
        }
    }

    /// <summary>
    /// ふぇすBar クリック
    /// </summary>
    /// <param name="sender"></param>
    private void OnpuBar_Click(GameObject sender)
    {
        // Clicks are ignored while the carnival is open.
        if (Carnival.Instance.IsCarnivalOpen)
        {
            return;
        }
        OnpuNowValueVisible(true);
    }

    // おんぷプログレスバー更新
    public void UpdateOnpuBar()
    {
        // Returns with nothing changed while the onpu group is hidden, so no flash, carnival check
        // or firstStart change happens then.
        if (!rootMelody.activeInHierarchy)
        {
            return;
        }

        var player = LSGameManager.GameContext.Player;
        var level = player.NowLevelData;
        // プログレスバー
        float x = GetProgressValue(ONPU_MAX_PROGRESS_SCALE_X, player.Melody, level.RequiredHeartsForFesta.Value);
        Vector3 newScale = new Vector3(x, onpuProgressBar.localScale.y, onpuProgressBar.localScale.z);
        onpuProgressBar.localScale = newScale;
        // ゲージ数値
        onpuValueLabel.text = string.Format("{0}/{1}", player.Melody, level.RequiredHeartsForFesta);
        // No flash on the first pass, which is the initial layout.
        if (!firstStart)
        {
            StartCoroutine(FlashBar(onpuFlashSprite));
        }

        // カーニバルボタンが見えていたら消える
        SetCarnivalButtonActivation();
        firstStart = false;
    }

    /// <summary>
    /// Scales maxSize by upper/under. A zero or negative divisor or ratio falls back to 0.0001,
    /// which keeps the bar slightly above zero width (140 * 0.0001 = 0.014).
    /// </summary>
    private float GetProgressValue(float maxSize, float upper, float under)
    {
        var val = 0.0001f;
        if (0 < under)
        {
            var result = upper / under;
            if (0 < result) val = result;
        }
        return maxSize * val;
    }

    /// <summary>
    /// Melodyプレイヤーステータスボタンプラスクリック
    /// </summary>
    public void CarnivalButton_Click() 
    {
        // Starts the carnival, resets melody to empty the gauge, then hides the button at once.
        Carnival.Instance.StartCarnival();
        LSGameManager.GameContext.Player.ResetMelody();
        DisappearCarnivalButton();
    }

    /// <summary>
    /// プログレスバーの点滅処理
    /// </summary>
    /// <param name="flashSprite"></param>
    IEnumerator FlashBar(UISprite flashSprite)
    {
        // Fades alpha from 1.0 to 0 in eleven steps of 0.1 with 0.03 s between them, about 0.33 s
        // in all, then disables the sprite.
        var tmpAlpha = 0f;
        flashSprite.enabled = true;
        for (int i = 10; i >= 0; i--)
        {
            flashSprite.alpha = (i * 0.1f);
            tmpAlpha = flashSprite.alpha;
            yield return new WaitForSeconds(0.03f);
            // If alpha rose during the wait, something else, such as a newer FlashBar on the same
            // sprite, restarted it, so this run stops and leaves the sprite to it.
            if (flashSprite.alpha > tmpAlpha) yield break;
        }
        flashSprite.alpha = 0;
        flashSprite.enabled = false;
        yield return null;
    }

    // スタ～プログレスバー更新
    public void UpdateStarBar()
    {
        if (!rootStar.activeInHierarchy)
        {
            return;
        }

        var player = LSGameManager.GameContext.Player;
        // プログレスバー
        float x;
        // At max level the bar is drawn full (150 * 1/1) with no numbers and the max-level label
        // shown; this branch never flashes.
        if (player.IsReachingToMaxLevel)
        {
            x = GetProgressValue(STAR_MAX_PROGRESS_SCALE_X, 1, 1);
            starValueLabel.text = string.Empty;
            reachingToMaxLevelLabel.gameObject.SetActive(true);
        }
        else
        {
            var nextLevel = player.NextLevelData;
            // Without next-level data the divisor is int.MaxValue, so the bar sits at nearly zero
            // width.
            var nextExp = ( nextLevel == null ) ? int.MaxValue : nextLevel.ExperienceOrFillCount;
            x = GetProgressValue(STAR_MAX_PROGRESS_SCALE_X, player.Experience, nextExp);
            // ゲージ数値
            starValueLabel.text = string.Format("{0}/{1}", player.Experience, nextExp);
            reachingToMaxLevelLabel.gameObject.SetActive( false );
            if (!firstStart)
            {
                StartCoroutine(FlashBar(starFlashSprite));
            }              
        }

        Vector3 newScale = new Vector3(x, starProgressBar.localScale.y, starProgressBar.localScale.z);
        starProgressBar.localScale = newScale;
    }

	/// <summary>
	/// Heart-change handler hooked in Start.
	/// </summary>
	private void UpdateStatusBarItems() {
		this.UpdateHeart();
	}

    /// <summary>
    /// Coinコイン数値更新
    /// </summary>
    public void UpdateCoin()
    {
        var currentValue = LSGameManager.GameContext.Player.Coin;        
        
        // Flashes only when the coin count is higher than the number the label currently shows,
        // and only after firstStart has cleared.
        if( !firstStart && currentValue > int.Parse( coinLabel.text ) )
        {
            StartCoroutine( FlashBar( coinFlashSprite ) );
        }
        
        coinLabel.text = currentValue.ToString();
        float newScale;
        // Nine or more digits switch to the smaller scale: with the default values, 99,999,999
        // keeps 22 and 100,000,000 uses 18.
        if ( currentValue >= 100000000 )
        {
            newScale = coinLabelScaleWithCoinsMoreThan8Columns;
        }
        else
        {
            newScale = coinLabelDefaultScale;
        }
        coinLabel.transform.localScale = new Vector3(newScale, newScale, 1);
    }

    /// <summary>
    /// Marbleマーブル数値更新
    /// </summary>
    public void UpdateMarble()
    {
        var currentValue = (int)LSGameManager.GameContext.Player.Marble;

        marbleLabel.text = currentValue.ToString();
        float newScale;
        // Seven or more digits switch to the smaller scale: with the default values, 999,999 keeps
        // 22 and 1,000,000 uses 14.
        if ( currentValue >= 1000000 )
        {
            newScale = marbleLabelScaleWithMarblesMoreThan6Columns;
        }
        else
        {
            newScale = marbleLabelDefaultScale;
        }
        marbleLabel.transform.localScale = new Vector3(newScale, newScale, 1);
    }

    /// <summary>
    /// Heartハート更新
    /// </summary>
    public void UpdateHeart()
    {
        var currentValue = (int)LSGameManager.GameContext.Player.Heart;

        heartLabel.text = currentValue.ToString();
        float newScale;
        // Same nine-digit threshold as coins: 100,000,000 and above use the smaller scale.
        if (currentValue >= 100000000)
        {
            newScale = heartLabelScaleWithCoinsMoreThan8Columns;
        }
        else
        {
            newScale = heartLabelDefaultScale;
        }
        heartLabel.transform.localScale = new Vector3(newScale, newScale, 1);
    }

    public void UpdateTitle()
    {
        var title = string.Empty;
        // Forest, Craft, Sweets and Warehouse get localized titles; any other scene leaves the
        // title empty.
        if (LSGameManager.CurrentScene == scenes_id.Forest)
        {
            title = Localization.instance.Get("Common_Forest");
        }
        else if (LSGameManager.CurrentScene == scenes_id.Craft)
        {
            title = Localization.instance.Get("Common_Craft");
        }
        else if (LSGameManager.CurrentScene == scenes_id.Sweets)
        {
			title = Localization.instance.Get("Common_Sweets");
        }
        else if (LSGameManager.CurrentScene == scenes_id.Warehouse)
        {
            title = Localization.instance.Get("Palette_Souko");
        }
        titleLabel.text = title;

        // タイトルバーの位置初期化後にアニメーション開始
        rootTitle.transform.localPosition = new Vector3(rootTitle.transform.localPosition.x, BEFOR_TITLE_LOCATION_Y, rootTitle.transform.localPosition.z);
        StartCoroutine(PlayTitleAnimation());
    }

    /// <summary>
    /// タイトル移動アニメーション
    /// </summary>
    public IEnumerator PlayTitleAnimation()
    {
        IsTitleAnimation = true;
        // The target is the current Y plus 150, so from the reset -123 it ends at 27.
        var posY = -150f;
        var pos = rootTitle.transform.localPosition;
        pos.y = pos.y - posY;
        // Waits 3 seconds, then tweens over 0.35 seconds.
        yield return new WaitForSeconds(WaitValuePerSecond);
        // 待ち時間中にゲーム内画面遷移した時は、移動しない
        if( IsTitleAnimation )
        {
            TweenPosition.Begin(rootTitle, MoveValuePerSecond, pos);
        }
    }
    #endregion

    public void UpdateLevel()
    {
        // levelValueLabel is set in the Inspector, not found in Awake.
        levelValueLabel.text = LSGameManager.GameContext.Player.Level.ToString();
    }

    // おんぷ表示
    public void OnpuNowValueVisible(bool visible)
    {
        // The text is refreshed before showing, and a coroutine hides the label again after 2
        // seconds.
        if (visible)
        {
            var player = LSGameManager.GameContext.Player;
            var level = player.NowLevelData;
            // ゲージ数値
            onpuValueLabel.text = string.Format("{0}/{1}", player.Melody, level.RequiredHeartsForFesta);
            StartCoroutine(DelayGameObjectVisible(onpuValueLabel.gameObject));
        }
        // Only one value label shows at a time: any call here hides the star label.
        starValueLabel.gameObject.SetActive(false);
        onpuValueLabel.gameObject.SetActive(visible);
    }

    // スタ～変更
    public void StarNowValueVisible(bool visible)
    {
        if (visible)
        {
            StartCoroutine(DelayGameObjectVisible(starValueLabel.gameObject));
        }
        // Any call here hides the onpu label.
        onpuValueLabel.gameObject.SetActive(false);
        starValueLabel.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Hides the given object 2 seconds after the call.
    /// </summary>
    IEnumerator DelayGameObjectVisible(GameObject go)
    {
        yield return new WaitForSeconds(2f);
        go.SetActive(false);
    }

    void AppearCarnivalButton()
    {
        this.carnivalGroupObject.gameObject.SetActive(true);
        this.mainMenuController.RotationStart(mainMenuController.carnivalBigCogwheel, true, duration: WHEEL_ROTATION_DURATION );
        this.mainMenuController.RotationStart(mainMenuController.carnivalMinimumCogwheel, false, duration: WHEEL_ROTATION_DURATION);
        // The tween is reset and its endpoints rewritten before it is enabled, so each appearance
        // slides in from the inactive position and fires onFinished, which raises
        // OnCarnivalButtonToggled.
        this.carnivalGroupObject.Reset();
        this.carnivalGroupObject.from = CARNIVAL_BUTTON_INACTIVE_POSITION;
        this.carnivalGroupObject.to = CARNIVAL_BUTTON_ACTIVE_POSITION;
        this.carnivalGroupObject.enabled = true;
    }

    void DisappearCarnivalButton()
    {
        this.carnivalGroupObject.gameObject.SetActive( false );
        // Snapping back to the inactive position makes the button sit there while hidden.
        this.carnivalGroupObject.transform.localPosition = CARNIVAL_BUTTON_INACTIVE_POSITION;
    }

    /// <summary>
    /// クイズ表示時にStatusBarを表示するためのカメラDepth調整
    /// </summary>
    /// <param name="depth">要素の表示順のComponent.depth</param>
    public void BringToFront( float depth ) 
    {
        if( gameObject == null ) 
        {
            return;
        }

        // Sets the depth of the camera that draws this object's layer; with no such camera nothing
        // changes, and RevertDepth restores the depth saved in Awake.
        var cam = NGUITools.FindCameraForLayer( gameObject.layer);
        if( cam != null )
        {
            cam.depth = depth;
        }
    }

    /// <summary>
    /// クイズ表示時に変更したStatusBarのカメラDepthを元に戻す
    /// </summary>
    public void RevertDepth()
    {
        if( gameObject == null ) 
        {
            return;
        }

        var cam = NGUITools.FindCameraForLayer( gameObject.layer);
        if( cam != null )
        {
            cam.depth = orgCameraDepth;
        }
    }

    #region スタミナメソッド

    void MarblePlusButtonOnClicked()
    {
        GoToMarbleShop(ShopType.MARBLE);
    }
    void CoinPlusButtonOnClicked()
    {
        GoToMarbleShop(ShopType.COIN);
    }
    void HeartPlusButtonOnClicked()
    {
    }

    public enum ShopType
    {
        MARBLE,
        COIN,
    }
    void GoToMarbleShop(ShopType type)
    {
        var currentWindow = SE9UIManager.CurrentWindow;
        var panelItems = currentWindow as LSPanelItems;

        // An open LSPanelItems is closed through its own Close before every window and list view
        // is dismissed.
        if (panelItems != null)
        {
            panelItems.Close();
        }

        SE9UIManager.DismissAllWindow();
        SE9UIManager.DismissAllListView();
        
        // MARBLE opens the purchase menu; any other type opens the coin exchange menu.
        if (type == ShopType.MARBLE)
        {
            LSShopMenuMainPanel.ShowPurchaseMenu();
        }
        else
        {
            LSShopMenuMainPanel.ShowCoinExchangeMenu();
        }
    }
    #endregion
}
