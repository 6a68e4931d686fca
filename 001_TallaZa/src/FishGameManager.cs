/*
 * Runs a timed fishing minigame whose remaining attempts and next start time live in the street's
 * OtherStatus, so they persist with the game context. Start begins play only when the active
 * street has a FishField, then BeginOrInvokeGame calls StartGame at once or schedules it. Each
 * round picks a fish by weight, shows the rod and activates the fish after a random delay. Taps
 * arrive through OnTapRiver and OnTapOutOfRiver, and OnFishTakenProcessEnd awards the catch,
 * spends an attempt and shows a dialog. When CanFishing turns false, a FishingHouse-based cooldown
 * schedules the next StartGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FishGameManager : MonoBehaviour
{
    static FishGameManager()
    {
        // Registered once for the type: whenever the game state changes to anything but Playing,
        // every OnFishActivated subscriber is dropped, because the event is static and would
        // otherwise keep handlers across sessions.
        LSGameManager.OnGameStateChanged += (state) =>
        {
            if (state != LSGameState.Playing)
            {
                OnFishActivated = null;
            }
        };
    }

    /// <summary>
    /// Assigned in Awake; if several managers exist, Instance returns the last one awakened.
    /// </summary>
    static FishGameManager instance;

    /// <summary>
    /// 釣り竿のオブジェクト
    /// </summary>
    public FishRodManager fishRodManager;
    /// <summary>
    /// 魚のオブジェクト
    /// </summary>
    public GameObject fish;
    /// <summary>
    /// 魚のスクリプト
    /// </summary>
    public Fish fishScript;

    /// <summary>
    /// 魚の検査スクリプト
    /// </summary>
    public FishDetector fishDetector;

    /// <summary>
    /// 出現時間最小値
    /// </summary>
    public float timeApparitionMin;

    /// <summary>
    /// 出現時間最大値
    /// </summary>
    public float timeApparationMax;

    /// <summary>
    /// 次の魚が出現するまでの時間
    /// </summary>
    public float respawnTime;


    /// <summary>
    /// 魚を釣って、獲得を待っている釣った魚の識別ID
    /// </summary>
    Item nowFishData;

    public static event Action OnFishActivated;

    public event Action<FishGameManager> StatusChanged;

    /// <summary>
    /// Local position handed to the catch dialog for the fish image in EndOneGame.
    /// </summary>
    readonly Vector3 fishImagePosition = new Vector3(0, -50, -1);

    public static FishGameManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Never negative: for example, with the next start at 10:00:30 and now 10:00:00 it returns 30
    /// seconds, and once that time is reached it returns zero.
    /// </summary>
    public TimeSpan TimeToNext
    {
        get
        {
            if (LSDateTime.JapanNow >= NextScheduledTime)
            {
                return new TimeSpan(0);
            }
            return NextScheduledTime - LSDateTime.JapanNow;
        }
    }
    public DateTime NextScheduledTime
    {
        get
        {
            return LSGameManager.GameContext.Street.OtherStatus.FishingNextGameTime;
        }
        private set
        {
            LSGameManager.GameContext.Street.OtherStatus.FishingNextGameTime = value;
        }
    }
    public int FishingRemainingNum
    {
        get
        {
            return LSGameManager.GameContext.Street.OtherStatus.FishingRemainingNum;
        }
        private set
        {
            LSGameManager.GameContext.Street.OtherStatus.FishingRemainingNum = value;
        }
    }

    /// <summary>
    /// Needs both an attempt left and the scheduled time reached; two attempts left with
    /// NextScheduledTime a minute ahead still gives false.
    /// </summary>
    public bool CanFishing
    {
        get
        {
            return FishingRemainingNum > 0 && NextScheduledTime <= LSDateTime.JapanNow;
        }
    }

    /// <summary>
    /// Runs a full weighted pick and discards the fish; the result is true only when no active fish
    /// item exists for the player's language.
    /// </summary>
    public bool NoFishData
    {
        get
        {
            return GetFishIDByProbability() == null;
        }
    }

    /// <summary>
    /// この釣りオブジェクトのタップイベントが優先かどうか
    /// </summary>
    public bool SwipePriority { get; set; }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // 開始時は釣り竿は見えないはず。
        fishRodManager.gameObject.SetActive(false);
        if (fish)
        {
            fish.SetActive(false);
        }


        //釣り場をもっている場合のみ開始する
        if (LSGameManager.GameContext.ActiveStreet.PlayerBuildings.CountByBuildingId(buildings_id.FishField) > 0)
        {
            BeginOrInvokeGame();
        }
    }

    void BeginOrInvokeGame()
    {
        // Removes any pending timer so a second call does not schedule StartGame twice.
        CancelInvoke("StartGame");
        // A stored time already passed starts play at once; otherwise the wait becomes seconds for
        // Invoke, e.g. 90 seconds ahead runs StartGame after 90 s.
        if (LSDateTime.JapanNow >= NextScheduledTime)
        {
            StartGame();
            return;
        }
        float second = (float)(NextScheduledTime - LSDateTime.JapanNow).TotalSeconds;
        Invoke("StartGame", second);
    }

    /// <summary>
    /// Refills to 3 attempts only when none are left, so a partly used count is kept; moving the
    /// time to now satisfies the time test in CanFishing, and StatusChanged listeners are notified.
    /// </summary>
    public void ResetGameStatus()
    {
        if (FishingRemainingNum == 0)
        {
            FishingRemainingNum = 3;
        }
        NextScheduledTime = LSDateTime.JapanNow;
        OnStatusChanged();
    }

    public void StartGame()
    {
        // Resetting first makes CanFishing true, which StartOneGame needs before it schedules the
        // fish.
        ResetGameStatus();
        StartOneGame();
    }

    void OnStatusChanged()
    {
        if (this.StatusChanged != null)
        {
            this.StatusChanged(this);
        }
    }

    void StartOneGame(GameObject sender = null)
    {
        // The fish is chosen before anything is shown; with no fish data the round stops here and
        // the rod is not shown.
        nowFishData = GetFishIDByProbability();
        if (nowFishData == null)
        {
            return;
        }

        // 開始時にはアクティブに、捕れた魚の取得後は非アクティブにする。
        if (fishRodManager.gameObject.activeSelf == false)
        {
            fishRodManager.gameObject.SetActive(true);
        }

        if (CanFishing)
        {
            // Float Random.Range includes both ends, so with min 2 and max 5 the fish appears 2 to
            // 5 seconds later; the detector is prepared right away.
            float apparitionHandicap = UnityEngine.Random.Range(this.timeApparitionMin, this.timeApparationMax);
            this.Invoke("ActivateFish", apparitionHandicap);

            fishDetector.Initialize();
        }
    }

    private void ActivateFish()
    {
        // Shows the fish, lets it reset itself through the RespawnFish message, then notifies
        // static subscribers.
        this.fish.SetActive(true);
        this.fish.SendMessage("RespawnFish");

        if (OnFishActivated != null)
        {
            OnFishActivated();
        }
    }

    #region ON_FISH

    /// <summary>
    /// 川をタップされたとき
    /// </summary>
    /// <param name="pos"></param>
    public void OnTapRiver(Vector3 pos)
    {
        Debug.Log("Did tap river..");

        // While fishing is possible a tap only matters if the fish is visible, making it flee from
        // the tap point; otherwise the rod is reset.
        if (CanFishing)
        {
            if (fish.gameObject.activeSelf)
            {
                fishScript.Escape(pos);
            }
        }
        else
        {
            fishRodManager.Initialize();
        }
    }

    /// <summary>
    /// 川以外（陸）をタップした場合
    /// </summary>
    public void OnTapOutOfRiver()
    {
        fishRodManager.Initialize();
    }

    /// <summary>
    /// 魚が取られ終わった時
    /// </summary>
    public void OnFishTakenProcessEnd()
    {
        this.EndOneGame();
    }

    #endregion

    /// <summary>
    /// 幾つかの処理を行って魚が取られたことを知らせる
    /// </summary>
    private void EndOneGame()
    {
        // Rewards come first: the fish item is added to the player's items, logged, and one
        // attempt spent, which can turn CanFishing false for the checks further down.
        var itemId = nowFishData.Id;
        LSGameManager.GameContext.Street.PlayerItems.IncrementItem(itemId);
        LogActionAPI logApi = APISingletonModel<LogActionAPI>.Instance;
        logApi.LogFishing(itemId);
        FishingRemainingNum -= 1;

        // Fish, rod and detector return to their idle state, and the rod stays hidden until
        // StartOneGame shows it again.
        fish.SendMessage("Initialize");

        // 他の処理と共存させないため
        SwipePriority = false;

        fishRodManager.Initialize();

        fishRodManager.gameObject.SetActive(false);

        fishDetector.Reset();

        SoundManager.Instance.PlaySe(SoundManager.SeType.se34);

        LSFishDialog dialog = SE9UIManager.CreateWindow<LSFishDialog>(String.Empty);

        // The dialog is filled from nowFishData before it is cleared below; the OK handler does
        // not read it, because StartOneGame picks a new fish.
        var atlas = nowFishData.Sprite.Atlas;
        dialog.SetImage(atlas, LSGameManager.GameContext.Sprites.Get(nowFishData.ImageSpriteId).Name, fishImagePosition);
        dialog.SetTitle(Localization.instance.Get("Forest_SakanaGet"));
        dialog.SetMessage(string.Format(Localization.instance.Get("Forest_Turetayo"), nowFishData.Name));

        dialog.OnOkClick = _ =>
        {
            //まだ釣りが可能でインスタンスが残っていればスタートさせる
            if (CanFishing)
            {
                StartOneGame();
            }
        };

        SE9UIManager.ShowWindow(dialog);
        nowFishData = null;

        // With no attempts left, the cooldown is the first FishingHouse building's current level
        // RecoveryTime in seconds; it is stored as NextScheduledTime and also scheduled by Invoke,
        // so a value of 600 restarts play ten minutes later with ResetGameStatus refilling 3
        // attempts.
        if (!CanFishing)
        {
            var fishingHouse = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.
                GetByBuildingId(buildings_id.FishingHouse).FirstOrDefault();
            int recoveryTime = fishingHouse.NowLevelData.RecoveryTime;
            NextScheduledTime = LSDateTime.JapanNow.AddSeconds(recoveryTime);
            Invoke("StartGame", recoveryTime);
        }
    }

    /// <summary>
    /// アイテムIDを確率的に計算する
    /// </summary>
    /// <returns></returns>
    private Item GetFishIDByProbability()
    {
        // Collects the fish items active for the player's language, sums their weights truncated
        // to int, rolls an int in [0, total) and walks the list subtracting each weight until the
        // roll falls inside one.
        var listItems = new List<Item>();
        IEnumerable<Item> itemsData = LSGameManager.GameContext.Items;
        var player = LSGameManager.GameContext.Player;

        var lang = player.Language;
        foreach (var fItem in itemsData.Where(i => i.IsActiveWithLanguage(lang)))
        {
            if (fItem.IsFish)
            {
                listItems.Add(fItem);
            }
        }

        //魚のデータがなかったらnullを返す
        if (listItems.Count == 0)
        {
            SE9Logger.LogWarning(" THERE IS NOT FISH DATA ");
            return null;
        }

        //魚の出現の全体の重さを算出
        var totalApparitionWeight = 0;
        foreach (var fishItem in listItems)
        {
            totalApparitionWeight += (int) fishItem.FieldItemAppearedWeight;
        }

        //魚選出ロジック
        var selectFishNum = UnityEngine.Random.Range(0, totalApparitionWeight);
        foreach (var fishse in listItems)
        {
            if (selectFishNum < fishse.FieldItemAppearedWeight)
            {
                return fishse;
            }

            selectFishNum -= (int) fishse.FieldItemAppearedWeight;
        }

        //重さがおかしくなった時にしるもの
        return listItems.Last();
    }

    private void NextApparition()
    {
    }

    void OnDestroy()
    {
        //アプリケーションが終了した時はクールタイムを停止しない
        if (!LSGameManager.applicationQuit)
        {
            // Drops pending StartGame and ActivateFish timers; NextScheduledTime stays stored, so
            // a later Start with a FishField reschedules through BeginOrInvokeGame.
            CancelInvoke();
        }
    }
}
