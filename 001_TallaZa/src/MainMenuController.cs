/*
 * Drives the slide-out main menu. A tap toggles it, and each open or close moves the panel between
 * two local Y positions, spins the cogwheel tweens, fades the buttons and plays a sound. Menu
 * buttons close the menu before opening their windows. Whether the menu counts as open is read
 * from the arrow sprite's name, which changes only when the position tween finishes; State tracks
 * the Opening, Opened, Closing and Closed phases. Badges are reset at the start of each move and
 * refreshed when it ends and whenever a UI window opens or closes, and OnMainMenuToggled fires
 * after each completed move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    private const float FADE_IN_MENU_LOCATION_Y = 0f;
    private const float FADE_OUT_MENU_LOCATION_Y = 556f;
    private const string UP_SPRITE_NAME = "menu_yazirushi_up";
    private const string DOWN_SPRITE_NAME = "menu_yazirushi";
    private const float ROTATION_DURATION = 0.6f;
    private const float ARROW_POSITION_Y = 25f;

    /// <summary>
    /// Rotation targets for the cogwheel tweens: +180 degrees on Z for one direction and -180 for
    /// the other.
    /// </summary>
    private Vector3 rightRotation = new Vector3( 0f, 0f, 180f );
    private Vector3 leftRotation = new Vector3( 0f, 0f, -180f );

    public UISprite arrowSprite;
    public List<BoxCollider> menuColliders;
    public GameObject[] menuButtons;
    public GameObject underRollSprite;
    public UITexture menuBackGround;
    public TweenRotation[] rightRotationCogwheel;
    public TweenRotation[] leftRotationCogwheel;
    public TweenRotation[] carnivalBigCogwheel;
    public TweenRotation[] carnivalMinimumCogwheel;

    /// <summary>
    /// The bage container
    /// </summary>
    private LSMainMenuBadgesContainer badgesContainer;
    private LSGameManager gameManager;

    public event Action OnMainMenuToggled;

    public static MainMenuController Instance { get; set; }

    public MainMenuState State { get; private set; }

    /// <summary>
    /// Sliding speed in local units per second. The move always covers 556 units, so the default of
    /// 3000 gives 556 / 3000 ≈ 0.185 s.
    /// </summary>
    public float MoveValuePerSecond = 3000f;

    /// <summary>
    /// Sets the static Instance and starts closed, with the background hidden and every menu
    /// collider disabled until an opening move finishes.
    /// </summary>
    void Awake()
    {
        Instance = this;
        State = MainMenuState.Closed;

        menuBackGround.enabled = false;
        MenuContentsEnable( false );

        badgesContainer = GetComponent<LSMainMenuBadgesContainer>();

        gameManager = LSGameManager.Instance;
        gameManager.OnSceneSwitched += OnSceneSwitched;
    }

    void Start()
    {
        badgesContainer.UpdateBadges();

        // Refreshes badges on every window open and close reported by the static UI manager
        // events.
        SE9UIManager.OnWindowOpened += delegate( SE9UIWindow w )
        {
            badgesContainer.UpdateBadges();
        };

        SE9UIManager.OnWindowClosed += delegate( SE9UIWindow w )
        {
            badgesContainer.UpdateBadges();
        };
    }

    void OnDestroy()
    {
        if ( gameManager != null )
        {
            gameManager.OnSceneSwitched -= OnSceneSwitched;
        }
    }

    private void OnSceneSwitched()
    {
        if ( IsMenuOpen() )
        {
            // シーンが切り替わったら閉じる.
            FadeOutMenu();
        }
    }

    private void MenuRoll_Tap()
    {
        if ( !IsMenuOpen() )
        {
            FadeInMenu();
        }
        else
        {
            FadeOutMenu();
        }
    }

    /// <summary>
    /// UP_SPRITE_NAME is set when an opening move finishes and DOWN_SPRITE_NAME when a closing move
    /// finishes, so during a move this still reports the state from before the move.
    /// </summary>
    public bool IsMenuOpen()
    {
        return arrowSprite.spriteName == UP_SPRITE_NAME;
    }

    private void MenuContentsEnable( bool isEnable )
    {
        foreach ( var menuCollider in menuColliders )
        {
            menuCollider.enabled = isEnable;
        }
    }

    /// <summary>
    /// Opening turns the right-hand cogwheels to +180 and the left-hand ones to -180; FadeOutMenu
    /// reverses both. The colliders stay disabled until the move ends.
    /// </summary>
    public void FadeInMenu()
    {
        State = MainMenuState.Opening;
        menuBackGround.enabled = true;

        RotationStart( rightRotationCogwheel, true );
        RotationStart( leftRotationCogwheel, false );

        SoundManager.Instance.PlaySe( SoundManager.SeType.se39 );

        badgesContainer.ResetBadges();

        Transform tf = transform;
        Vector3 beginPos = new Vector3(
            tf.localPosition.x,
            FADE_IN_MENU_LOCATION_Y,
            tf.localPosition.z );

        this.MoveMenuLocation( beginPos, false, delegate()
        {
            State = MainMenuState.Opened;
    
            badgesContainer.UpdateBadges();

            if ( OnMainMenuToggled != null )
            {
                OnMainMenuToggled();
            }
        } );
    }

    public void FadeOutMenu()
    {
        // Colliders are disabled and the under-roll sprite is shown before the slide starts, not
        // when it ends.
        State = MainMenuState.Closing;
        underRollSprite.SetActive( true );
        MenuContentsEnable( false );

        RotationStart( rightRotationCogwheel, false );
        RotationStart( leftRotationCogwheel, true );

        badgesContainer.ResetBadges();

        SoundManager.Instance.PlaySe( SoundManager.SeType.se39 );

        Transform tf = transform;
        Vector3 beginPos = new Vector3(
            tf.localPosition.x,
            FADE_OUT_MENU_LOCATION_Y,
            tf.localPosition.z );

        this.MoveMenuLocation( beginPos, true, delegate()
        {
            State = MainMenuState.Closed;
            badgesContainer.UpdateBadges();
            menuBackGround.enabled = false;

            if ( OnMainMenuToggled != null )
            {
                OnMainMenuToggled();
            }
        } );
    }

    /// <summary>
    /// Each tween gets the target for the chosen direction and the duration (default 0.6 s), then
    /// is enabled and reset so it plays again from its start.
    /// </summary>
    public void RotationStart( TweenRotation[] rotationObjects, bool isRightRotation, float duration = ROTATION_DURATION )
    {
        foreach ( var rotationObject in rotationObjects )
        {
            if ( isRightRotation )
            {
                rotationObject.to = rightRotation;
            }
            else
            {
                rotationObject.to = leftRotation;
            }

            rotationObject.duration = duration;
            rotationObject.enabled = true;
            rotationObject.Reset();
        }
    }

    private void MoveMenuLocation( Vector3 pToPos, bool fadeOut, Action onFinished = null )
    {
        // The distance between the two menu positions, 556 - 0, sets the duration for both
        // directions.
        float menuWidth = FADE_OUT_MENU_LOCATION_Y;
        float duration = menuWidth / this.MoveValuePerSecond;

        var positionTween = TweenPosition.Begin( this.gameObject, duration, pToPos );
        for ( int i = 0; i < this.menuButtons.Length; i++ )
        {
            // Buttons fade to alpha 0 when closing and to alpha 1 when opening, over the same
            // duration as the slide.
            TweenAlpha.Begin( this.menuButtons[i].gameObject, duration, fadeOut ? 0 : 1 );
        }

        positionTween.onFinished = delegate( UITweener tween )
        {
            // Runs after the slide. A menu that was open becomes closed, with the down arrow at
            // the origin. A closed menu enables its colliders, hides the under-roll sprite and
            // shows the up arrow 25 units higher. onFinished runs after either branch.
            if ( IsMenuOpen() )
            {
                arrowSprite.transform.localPosition = new Vector3(
                    arrowSprite.transform.localPosition.x, 0f, arrowSprite.transform.localPosition.z );
                arrowSprite.transform.localPosition = Vector3.zero;
                arrowSprite.spriteName = DOWN_SPRITE_NAME;
            }
            else
            {
                MenuContentsEnable( true );
                underRollSprite.SetActive( false );
                arrowSprite.transform.localPosition = Vector3.up * ARROW_POSITION_Y;
                arrowSprite.spriteName = UP_SPRITE_NAME;
            }

            if ( onFinished != null )
            {
                onFinished();
            }
        };
    }

    /// <summary>
    /// ショップボタンの処理
    /// </summary>
    private IEnumerator ShopMenu_Click( GameObject sender )
    {
        // The menu starts closing while the shop panel is created and prepared behind a loading
        // animation.
        this.FadeOutMenu();
        var shopMenuPanel = SE9UIManager.CreateWindow<LSShopMenuMainPanel>();
        bool succeeded = false;

        var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        // succeeded stays false unless Prepare reports true through the callback. The wait happens
        // only when StartCoroutine returned a handle.
        Coroutine co = StartCoroutine( shopMenuPanel.Prepare( s => { succeeded = s; } ) );
        if (co != null)
        {
            yield return co;
        }

        loadingAnim.Dismiss();

        // shopのassetBundleのロード中に失敗したときの処理
        if ( !succeeded )
        {
            // A failed preparation shows the common localized error dialog and ends without
            // showing the shop panel.
            LSShowDialog.DialogOptions errDialogOpts = new LSShowDialog.DialogOptions
            {
                Error = "Shop menu asset bundle download failed.",
                UseHelpButton = true,
                UseSysFontIfNotFontLoaded = true,
            };

            LSShowDialog.ShowErrorDialogFromLocalizeKey( "CommonErrorDialogTitle", "CommonErrorDialogMessage", errDialogOpts );
            yield break;
        }

        SE9UIManager.ShowWindow( shopMenuPanel, false, true );
    }

    private void FriendsMenu_Click( GameObject sender )
    {
        this.FadeOutMenu();
        var dialog = SE9UIManager.CreateWindow<LSGoFriendAndInviteListDialog>();
        SE9UIManager.ShowWindow( dialog, false, true );
    }

    private void MapMenu_Click( GameObject sender )
    {
        this.FadeOutMenu();
        var mapPanel = SE9UIManager.CreateWindow<LSPanelMapContent>();
        SE9UIManager.ShowWindow( mapPanel, false, true );
    }

    private void ItemMenu_Click( GameObject sender )
    {
        this.FadeOutMenu();
        var itemsPanel = SE9UIManager.CreateWindow<LSPanelItems>();
        SE9UIManager.ShowWindow( itemsPanel, false, true );
    }

    private void OtherMenu_Click( GameObject sender )
    {
        this.FadeOutMenu();
        ShowStartingPanel();
    }

    public void ShowStartingPanel()
    {
        StartCoroutine( _ShowStartingPanel() );
    }

    private IEnumerator _ShowStartingPanel()
    {
        var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        var startingPanel = SE9UIManager.CreateWindow<LSStartingPanel>();

        // The profile is loaded before the panel prepares. Then the panel is shown, and one frame
        // passes before the loading animation is dismissed.
        yield return StartCoroutine( LSMyProfileController.Instance.Load() );

        yield return StartCoroutine( startingPanel.Prepare( false ).Wait() );

        SE9UIManager.ShowWindow( startingPanel, false, true );
        yield return null;

        loadingAnim.Dismiss();
    }
}
