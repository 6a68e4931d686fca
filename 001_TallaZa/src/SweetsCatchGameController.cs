/*
 * Connects the scene to one SweetsCatchGame round. StartGame checks that no round runs, the
 * building's recovery time has passed and the scene allows play. It then creates a round, runs its
 * Start coroutine, subscribes to catches and finishing, and sets the next allowed start from the
 * building level's recovery time. Catches add hearts or one item to the street context. Finishing
 * opens the result dialog unless a level is loading, records one play and raises StatusChanged. A
 * scene switch or destroying the component finishes a running round.
 */
using System;
using TallaZa.Data;
using TallaZa.SweetsCatchGame;
using UnityEngine;

/// <summary>
/// ミニゲーム「お菓子を取ろう」のコントローラーです。
/// </summary>
public class SweetsCatchGameController : MonoBehaviour
{
    public Action<SweetsCatchGameController> StatusChanged;
    public SweetsCatchSettings settings;

    public bool debug;
    private PlayerBuilding playerBuilding;
    private LSGameManager gameManager;
    private TallaZa.SweetsCatchGame.SweetsCatchGame activeGame;

    /// <summary>
    /// Set in Awake, so the static InSession check looks at the last awakened controller.
    /// </summary>
    public static SweetsCatchGameController Instance { get; private set; }

    public static bool InSession
    {
        get
        {
            return Instance != null && Instance.activeGame != null && Instance.activeGame.InSession;
        }
    }

    /// <summary>
    /// Returns DateTime.MinValue when there is no building data or no recovery time, so
    /// TimeToNextGame is zero and play is allowed.
    /// </summary>
    public DateTime NextGameWillStartAt
    {
        get
        {
            if (playerBuilding != null && playerBuilding.NextRecoveredTime.HasValue)
            {
                return playerBuilding.NextRecoveredTime.Value;
            }
            return DateTime.MinValue;
        }
    }

    public TimeSpan TimeToNextGame
    {
        get
        {
            // Uses the same clock as StartGame uses when it sets NextRecoveredTime, so the two
            // values compare directly.
            DateTime now = LSDateTime.JapanNow;

            if (NextGameWillStartAt > now)
                return NextGameWillStartAt - now;
            else
                return TimeSpan.FromSeconds(0);
        }
    }

    #region Unity messages

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        gameManager = LSGameManager.Instance;
        if (gameManager != null)
        {
            gameManager.OnSceneSwitched += OnSceneSwitched;
        }

        settings = LSGameManager.GameContext.SweetsCatchSettings;

        {
            var controller = GetComponent<BuildingController>();
            if (controller != null)
            {
                this.playerBuilding = controller.PlayerBuildingData;
            }
        }
    }

    public bool CanStartGame()
    {
        return !InSession && TimeToNextGame.Ticks <= 0 && TallaZa.SweetsCatchGame.SweetsCatchGame.CanStartGame();
    }

    public void StartGame()
    {
        if (!CanStartGame()) return;

        activeGame = new TallaZa.SweetsCatchGame.SweetsCatchGame(settings);
        // StartCoroutine runs Start up to its first yield, the camera move, so the handlers below
        // are attached before any sweet is shot.
        StartCoroutine(activeGame.Start());

        activeGame.OnOneSweetCatched += OnOneSweetCatched;
        activeGame.Finished += OnGameFinished;

        LSPopItemCollectionPanel p = LSPopItemCollectionPanel.Instance;

        if (p != null)
        {
            p.SetContentsActivation();
            ContinuousCollectionIconController c = FindObjectOfType(typeof(ContinuousCollectionIconController)) as ContinuousCollectionIconController;
            if (c != null)
            {
                c.SetIcon();
            }
        }

        if (playerBuilding != null)
        {
            int RecoveryTime = playerBuilding.NowLevelData.RecoveryTime;
            // Example: a RecoveryTime of 600 allows the next round ten minutes after this one
            // starts.
            playerBuilding.NextRecoveredTime = LSDateTime.JapanNow.AddSeconds(RecoveryTime);
        }

        if (StatusChanged != null) StatusChanged(this);
    }

    private void OnOneSweetCatched(TallaZa.SweetsCatchGame.SweetsCatchGame game, SweetsCatchGameSweet sweet)
    {
        if (sweet == null)
        {
            Debug.LogWarning("sweet is null.");
            return;
        }

        StreetContext street = LSGameManager.GameContext.Street;

        // Other sweet types give no reward.
        switch (sweet.Type)
        {
            case SweetType.Heart:
                street.Player.AddHeart(game.Settings.HeartMultipler);
                break;
            case SweetType.Item:
                street.PlayerItems.IncrementItem(game.Settings.SweetItem, 1);

                break;
            default:
                break;
        }
    }


    private void OnGameFinished(TallaZa.SweetsCatchGame.SweetsCatchGame game)
    {
        if (!Application.isLoadingLevel)
            LSSweetsCatchResultDialog.Open(game);

        LSGameManager.GameContext.Street.PlayerActivities.PlaySweetsCatch(1);
        
        if (StatusChanged != null) StatusChanged(this);
    }

    private void OnSceneSwitched()
    {
        // The IsFinished guard avoids Finish's warning when the round already ended.
        if (activeGame != null && !activeGame.IsFinished)
            activeGame.Finish();
    }

    void OnDestroy()
    {
        if(InSession)
            activeGame.Finish();

        if (gameManager != null)
            gameManager.OnSceneSwitched -= OnSceneSwitched;
    }

    #endregion
}
