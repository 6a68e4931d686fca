/*
 * Shows the player's pet evolution progress as a pooled progress bar on this building. Awake
 * subscribes to PetManager's start and end events and calls StartEvolution right away. While time
 * remains, StartEvolutionTimer attaches a bar, animates it toward 100 and registers a local
 * notification; otherwise it goes straight to EndEvolution. EndEvolution resyncs through
 * UpdateEvolutionTimer and returns the bar to the pool only once PetManager reports no remaining
 * time. UpdateEvolutionTimer also runs when the app resumes, recalculating the bar and
 * notification from PetManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class PetHouseBuildingController : BuildingController
{
    private PetManager petManager;

    private ProgressBar evolveProgressBar;

    /// <summary>
    /// 進化ゲージの補正data
    /// </summary>
    private readonly Vector3 PROGRESS_BAR_LOCAL_POSITION = new Vector3(-100f, 300f, -1.1f);

    protected override void Awake()
    {
        base.Awake();

        petManager = SE9Singleton<PetManager>.Instance;
        // Removed again in OnDestroy so PetManager stops calling into this building.
        petManager.OnStartEvolution += StartEvolution;
        petManager.OnEndEvolution += EndEvolution;

        // Runs even with no evolution in progress. StartEvolutionTimer then calls EndEvolution,
        // which returns early if no ProgressBar exists under this building.
        StartEvolution();
    }

    protected override void OnDestroy()
    {
        petManager.OnStartEvolution -= StartEvolution;
        petManager.OnEndEvolution -= EndEvolution;

        base.OnDestroy();
    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {

            // Only on resume (pauseStatus false), the bar is recalculated from PetManager's
            // elapsed and remaining times.
            UpdateEvolutionTimer();
        }

        base.OnApplicationPause(pauseStatus);
    }

    /// <summary>
    /// 育成施設の進化timerの開始
    /// </summary>
    public void StartEvolution()
    {
        StartCoroutine(StartEvolutionTimer());
    }

    /// <summary>
    /// 育成施設の進化timer
    /// </summary>
    public IEnumerator StartEvolutionTimer()
    {

        // A positive value shows the bar; zero or less goes to EndEvolution.
        int remainTime = petManager.GetRemainEvolutionTime();

        //進行中
        if (remainTime > 0)
        {
            //進化ゲージ
            GameObject progressBarObject = BuildingManager.Instance.GetPoolObject(ObjectPoolType.progressBar);
            // The pooled object is reparented to this building and placed with a fixed scale,
            // offset and zero rotation.
            progressBarObject.transform.parent = transform;
            progressBarObject.transform.localScale = new Vector3(1f, 2f, 1f);
            progressBarObject.transform.localPosition = PROGRESS_BAR_LOCAL_POSITION;
            progressBarObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            evolveProgressBar = progressBarObject.GetComponent<ProgressBar>();

            //プログレス相対位置
            int elapsedTime = petManager.GetElapsedEvolutionTime();
            int totalWaitTime = petManager.GetEvolutionTime();
            float progressBarStartPercentage = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime);
            evolveProgressBar.progressPercentage = progressBarStartPercentage;

            //終了endevolution
            //execの呼び出し回数が多々あるので一度削除する
            evolveProgressBar.OnProgressEnd -= EndEvolution;
            evolveProgressBar.OnProgressEnd += EndEvolution;

            // Animates from the computed start percentage to 100, passing remainTime.
            evolveProgressBar.ExecuteUpdateWithAnimation(progressBarStartPercentage, 100, remainTime);

            //Notification set
            int afterSeconds = Mathf.CeilToInt(remainTime);
            SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.Pet,
                petManager.PlayerEggOrLarva.Id,
                Localization.instance.Get("Pet_LocalNotification_Evolution"),
                afterSeconds,
                true
            );
            // The coroutine ends after one frame, and the bar then runs on its own animation.
            yield return null;
        }
        else
        {
            EndEvolution();
        }
    }

    /// <summary>
    /// 進化の完了通知
    /// </summary>
    /// <param name="sender"></param>
    private void EndEvolution(ProgressBar sender)
    {
        // Adapter that matches ProgressBar.OnProgressEnd's signature.
        EndEvolution();
    }

    private void EndEvolution()
    {
        // Resyncs first. If PetManager still reports time left, the return below keeps the bar.
        UpdateEvolutionTimer();

        if (evolveProgressBar != null)
        {
            int remainTime = petManager.GetRemainEvolutionTime();
            if (remainTime > 0) return;
            evolveProgressBar.OnProgressEnd -= EndEvolution;

            //progressを削除
            BuildingManager.Instance.SavePoolObject(ObjectPoolType.progressBar, evolveProgressBar.gameObject);
            evolveProgressBar = null;
        }
    }

    /// <summary>
    /// 進化timerの再開
    /// </summary>
    public void UpdateEvolutionTimer()
    {
        //dataからtimerアップデート
        if (evolveProgressBar == null)
        {
            // When the field is null, any ProgressBar still under this building is reused.
            evolveProgressBar = gameObject.GetComponentInChildren(typeof(ProgressBar)) as ProgressBar;
            if (evolveProgressBar == null) return;
        }

        int elapsedTime = petManager.GetElapsedEvolutionTime();
        int totalWaitTime = petManager.GetEvolutionTime();
        float progressBarStartPercentage = ProgressBar.GetProgressBarPercentage(totalWaitTime, elapsedTime);

        float remainTime = petManager.GetRemainEvolutionTime();
        if (remainTime <= 0)
        {
            // Clamped so a finished evolution still gets a positive duration. For example, 0
            // becomes 0.1, and CeilToInt gives a 1-second notification.
            remainTime = 0.1f;
        }
        evolveProgressBar.ExecuteUpdateWithAnimation(progressBarStartPercentage, 100, remainTime, true);

        //Notificationの更新
        if (petManager.PlayerEggOrLarva != null)
        {
            int afterSeconds = Mathf.CeilToInt(remainTime);
            SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.Pet,
                petManager.PlayerEggOrLarva.Id,
                Localization.instance.Get("Pet_LocalNotification_Evolution"),
                afterSeconds,
                true
            );
        }
    }
}
