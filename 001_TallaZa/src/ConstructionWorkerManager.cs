/*
 * Runs a repeating lottery that decides when the construction worker appears. Awake stores the
 * singleton and reads the interval and the percentage from balance settings. Initialize, called
 * later, finds and hides the worker and schedules ConstructionWorkerLot. A draw shows the worker
 * only in the Loft scene and outside a scene switch. A building must also be under construction
 * and the worker must be Waiting.
 */
using System;
using UnityEngine;

public class ConstructionWorkerManager : MonoBehaviour
{
    /// <summary>
    /// Matches the 3600 that the controller passes to ShortenConstrustWaitTime.
    /// </summary>
    public const int DECREASE_TIME = 3600;
    public ConstructionWorkerController constructionWorkerController;
    private int constructionWorkerLotInterval;
    private int constructionWorkerProbabilityPercentage;
    private LSGameManager gameManager;

    public static ConstructionWorkerManager Instance { get; private set; }

    private void Awake()
    {
        ConstructionWorkerManager.Instance = this;
        this.constructionWorkerLotInterval = LSGameManager.GameContext.BalanceSettings.TimeSpanConstructionWorkerAppeared;
        this.constructionWorkerProbabilityPercentage = LSGameManager.GameContext.BalanceSettings.ConstructionWorkerAppearanceProbabilityPercentage;
        this.gameManager = LSGameManager.Instance;
    }

    public void Initialize()
    {
        // FindObjectOfType returns only active objects, so the worker must still be active here;
        // it is hidden right after.
        this.constructionWorkerController = (UnityEngine.Object.FindObjectOfType(typeof(ConstructionWorkerController)) as ConstructionWorkerController);
        this.constructionWorkerController.gameObject.SetActive(false);
        // The first draw comes after one second, then one every interval seconds.
        base.InvokeRepeating("ConstructionWorkerLot", 1f, (float)this.constructionWorkerLotInterval);
    }

    private void ConstructionWorkerLot()
    {
        if (LSGameManager.CurrentScene != scenes_id.Loft || this.gameManager.IsSwitchingScene)
        {
            return;
        }
        GameObject[] array = GameObject.FindGameObjectsWithTag("underConstruction");
        if (array == null || (array != null && array.Length == 0) || this.constructionWorkerController.state != ConstructionWorkerController.WorkerState.Waiting)
        {
            return;
        }
        // Range(0, 100) gives 0 to 99 and passes when percent <= percentage, so 30 wins 31 of 100
        // rolls and 0 still wins 1 in 100.
        int percent = UnityEngine.Random.Range(0, 100);
        if (percent > this.constructionWorkerProbabilityPercentage)
        {
            return;
        }
        this.constructionWorkerController.gameObject.SetActive(true);
        this.constructionWorkerController.Appear();
        this.ShowMessageToAppear();
    }

    private void ShowMessageToAppear()
    {
        LSPanelTopMessage.EnqueueMessage(Localization.instance.Get("ConstructionWorker_Appear"), 10f);
    }
}
