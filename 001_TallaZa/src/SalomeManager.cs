/*
 * Schedules Salome's appearances. Awake caches the scene's LSCharacterSalome, hides it, and reads
 * the draw interval and chance from balance settings. Start runs SalomeLot one second later and
 * then every interval seconds. A lot is skipped during the mini game, during a scene switch or
 * outside the player's scenes. It also needs a producing building and a Waiting Salome before it
 * rolls the chance.
 */
using UnityEngine;
using TallaZa.Data;
using System.Linq;

public class SalomeManager : MonoBehaviour
{
    /// <summary>
    /// Passed to ShortenGenerateItemWaitTime each time Salome lowers a workshop's wait.
    /// </summary>
    public const int DECREASE_TIME = 3600;

    private int salomeLotInterval;  //サロメを抽選する間隔
    private int salomeAppearanceProbabilityPercentage;  //サロメ出現確率(%)
    private TallaZa.Data.StreetContext context;
    private LSGameManager gameManager;


    public LSCharacterSalome Salome { get; private set; }

    public static SalomeManager Instance { get; private set; }

    void Awake ()
    {
        Instance = this;

        salomeLotInterval = LSGameManager.GameContext.BalanceSettings.TimeSpanSalomeAppeared;
        salomeAppearanceProbabilityPercentage = LSGameManager.GameContext.BalanceSettings.SalomeAppearanceProbabilityPercentage;

        Salome = FindObjectOfType (typeof(LSCharacterSalome)) as LSCharacterSalome;
        Salome.gameObject.SetActive (false);
        context = LSGameManager.GameContext.Street;
        gameManager = LSGameManager.Instance;
    }

    void Start ()
    {
        this.InvokeRepeating ("SalomeLot", 1f, salomeLotInterval);
    }

    private void SalomeLot ()
    {
		//ミニゲーム中、シーン切り替え中、プレイヤーのシーン以外ではサロメはでない
        if (SweetsCatchGameController.InSession || gameManager.IsSwitchingScene || !LSGameManager.IsPlayerScene)
        {
            return;
        }

        scenes_id currentScene = LSGameManager.CurrentScene;
        //その時画面に並んでいる生産施設
        var buildings = context.PlayerBuildings.GetAllInScene(currentScene, BuildingLaneType.Building);
        var building = buildings.FirstOrDefault(x => { return x.IsGeneratingItem(); });
        if (building == null || Salome.status != LSCharacterSalome.SalomeStatus.Waiting)
        {
            //生産中の施設がなければ出でません
            return;
        }

        int int_result = Random.Range (0, 100);
        // Random.Range(0, 100) yields 0 to 99, and a roll passes when it is no greater than the
        // percentage. So a setting of 30 lets 31 of the 100 values through.
        if (int_result > salomeAppearanceProbabilityPercentage) {
            return;
        }

        //サロメ発見
        Salome.gameObject.SetActive (true);
        Salome.Appear ();
    }


    public void ShowMessageToAppear ()
    {
		LSPanelTopMessage.EnqueueMessage (Localization.instance.Get ("Salome_Appear"), 10f);
    }

	// =========================
	// 終了処理
	// =========================
    void OnDestroy ()
    {
        context = null;
    }
}
