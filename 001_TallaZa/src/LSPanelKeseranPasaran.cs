/*
 * Side panel for the keseran-pasaran bottle building. It shows a countdown to the next game and,
 * outside a game session, a button that spends marbles to shorten the wait. PanelSettings takes
 * the building data and subscribes to the game manager's StatusChanged event and the shorten
 * button's click. Hide removes both subscriptions and stops the countdown. Status changes and
 * display both redraw through UpdatePanel.
 */
using TallaZa.Data;
using UnityEngine;


public class LSPanelKeseranPasaran : LSRightPanelBase
{

    [SerializeField] GameObject uiTimeArea;
    [SerializeField] SE9CountingLabel uiTimeToNext;
    [SerializeField] GameObject uiShortenTimeButton;
    [SerializeField] LSUILabel uiShortenTimeLabel;

    PlayerBuilding keseranPasaranBottle;
    KeseranPasaranGameManager keseranPasaranGameManager;

    public override void Start()
    {
        base.Start();

        type = PanelType.KeseranPasaranPanel;
        id = LSPanelHelper.GetId(type);
        LSPanelController.Instance.RegisterPanel(id, this);

        // The game manager is found once in the scene at start; PanelSettings, Hide and
        // UpdatePanel all rely on it being present.
        keseranPasaranGameManager = FindObjectOfType(typeof(KeseranPasaranGameManager)) as KeseranPasaranGameManager;
    }

    public override void Show(GameObject go = null)
    {
        base.Show(go);
    }

    protected override void PanelSettings()
    {
        base.PanelSettings();

        keseranPasaranBottle = controller.PlayerBuildingData;

        keseranPasaranGameManager.StatusChanged += OnGameStatusChanged;

        UIEventListener.Get(uiShortenTimeButton).onClick += OnShortenTimeButtonClicked;
    }

    protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha)
    {
        base.DisplaySettings(uiPanelAlpha);

        UpdatePanel();
    }

    public override void Hide()
    {
        keseranPasaranGameManager.StatusChanged -= OnGameStatusChanged;

        UIEventListener.Get(uiShortenTimeButton).onClick -= OnShortenTimeButtonClicked;
        uiTimeToNext.StopCount();

        base.Hide();
    }

    #region UIEvent

    void OnGameStatusChanged(KeseranPasaranGameManager keseranPasaranGameManager)
    {
        UpdatePanel();
    }

    /// <summary>
    /// 短縮ボタン押下時の挙動。
    /// </summary>
    private void OnShortenTimeButtonClicked(GameObject button)
    {
        // The marble cost comes from the bottle's current level data; after the marbles are
        // consumed, the game is begun through the manager's singleton.
        var marbles = keseranPasaranBottle.NowLevelData.MarbleToShortenRecoveryTime.Value;
        var context = LSGameManager.GameContext;
        
            var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("Common_Confirmation"),
            string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", marbles),
            new LSMarbleKeseranPasaranAction(context, marbles)
            );

        // マーブル短縮によって時間経過が0になった場合処理。
        wizard.OnMarbleConsumed += _ =>
        {
            KeseranPasaranGameManager.Instance.BeginGame();
        };

        wizard.Start();

    }

    #endregion

    #region private method

    private void UpdatePanel()
    {
        // The cast truncates, so a count with 59.9 seconds left starts at 59.
        uiTimeToNext.Value = (int)keseranPasaranGameManager.TimeToNext.TotalSeconds;
        uiTimeToNext.StartCount();

        int marbles;

        // During a session the time area, including the shorten label, is hidden.
        if(keseranPasaranGameManager.InSession)
        {
            uiTimeArea.SetActive(false);
        }
        else
        {
            uiTimeArea.SetActive(true);
            marbles = keseranPasaranBottle.NowLevelData.MarbleToShortenRecoveryTime.Value;
            uiShortenTimeLabel.text = string.Format(Localization.instance.Get("Common_JikanTansyku"), marbles);
        }
    }

    #endregion
}
