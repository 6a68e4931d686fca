/*
 * Drives the panel where the player raises an egg or larva pet. It shows the pet's parameters as
 * percentage bars, gates three care actions and evolution by pet status and timers, and plays the
 * tap, feeding and result animations. OnShow pulls the pet data from the PetManager singleton,
 * subscribes UpdateValue to parameter changes and runs InitValue; Close removes that subscription.
 * UpdateValue rebuilds every area and button color from the active event and the pet status, and
 * the isPlaying flag holds it off while an action animation runs, so the bars can animate from
 * their old values. The tap action flows through ActionButton1OnClicked, OnFlaskClicked counting
 * taps, ExecuteActon, ParameterRiseInActon and finally StartAnimation, which clears isPlaying and
 * redraws.
 */
using System;
using System.Collections;
using System.Linq;
using EVVEVEX.Promise;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Random = System.Random;

/// <summary>
/// UI panel for looking after the player's egg or larva; Instance gives other code access to the
/// panel set in Awake.
/// </summary>
public class LSPetRenkinPanel : SE9UIPanel
{
    /// <summary>
    /// ペットパラメータ進行バー初期値(表示上基準値0%)
    /// </summary>
    private const float PET_PROGRESS_PARAMETER_FIRST_VALUE = 13.7255f;

    /// <summary>
    /// ペットパラメータ進行バー周期パーセント
    /// </summary>
    private const float PET_PROGRESS_PARAMETER_LEVEL_VALUE = 28.7581f;

    /// <summary>
    /// ペットパラメータ最大値
    /// </summary>
    private const int PET_PARAMETER_LEVEL_MAX_VALUE = 300;

    /// <summary>
    /// ペットパラメータレベル1の値
    /// </summary>
    private const int PET_PARAMETER_ONE_LEVEL_VALUE = 100;

    /// <summary>
    /// ペットがつんつんを行う上限回数
    /// </summary>
    private const int PET_TUNTUN_UPPER_COUNT = 5;

    /// <summary>
    /// ペットがつんつんを行う下限回数
    /// </summary>
    private const int PET_TUNTUN_LOWER_COUNT = 3;

    public LSPetRenkinPanel() {

    }

    /// <summary>
    /// Set in Awake; if more than one panel is awakened, the most recent one wins.
    /// </summary>
    public static LSPetRenkinPanel Instance { get; private set; }

    public UILabel petPeriodLabel;
    public UILabel petType;

    /// <summary>
    /// Indexed by parameter id minus one, so these arrays need at least PET_PARAMETER_NUM entries.
    /// </summary>
    public UILabel[] petParameterLabel;
    public UILabel[] petParameterValue;
    public ProgressBar[] petParameterProgress;

    /// <summary>
    /// Index 0 is the tap action, 1 the flask action and 2 the meal action, as set in InitValue;
    /// UpdateValue colors exactly three entries.
    /// </summary>
    public UILabel[] petActionLabel;
    public UISprite[] petActionSprite;

    public PetSprite petSprite;
    public UISprite petEvolutionSprite;
    public UISprite petPersonalitySprite;

    public GameObject petActionButtonArea;
    public GameObject petEvolutionCompleteArea;
    public GameObject petWaitTimeArea;
    public GameObject petInactiveArea;
    public GameObject petGetEggArea;

    public GameObject getEggButton;
    public GameObject buyEggButton;

    public UILabel petEvolutionButtonLabel;
    public UILabel petInactiveLabel;
    public UILabel petWaitTimeLabel;
    public UILabel shortenButtonLabel;
    public UILabel buyEggButtonLabel;

    /// <summary>
    /// Counts down the action wait or the evolution wait; UpdateValue sets its start value from
    /// PetManager.
    /// </summary>
    public SE9CountingLabel timeLabel;
    /// <summary>
    /// Its functionName is switched between OnShortenActionTime and OnShortenEvolveTime, so one
    /// button serves both waits.
    /// </summary>
    public UIButtonMessage shortenButtonMessage;

    public BoxCollider flaskBoxCollider;
    public GameObject mealItem;
    public UISprite mealItemSprite;
    public SsSprite ponPonEffect;

    public GameObject actionLabelArea;
    public UILabel actionLabel;
    public LSPetActionTouchManager touchManager;

    /// <summary>
    /// Marble cost captured when UpdateValue last drew the wait area; the shorten handlers reuse it
    /// rather than asking PetManager again.
    /// </summary>
    private int shortenMarbleNum;

    private PetManager petManager;
    /// <summary>
    /// Blocks the action buttons while the meal dialog is open. After the first Close it also
    /// blocks further closing until Reset clears it.
    /// </summary>
    private bool doingAction = false;
    private bool destroyed = false;
    /// <summary>
    /// True from the moment an action's effect starts until StartAnimation finishes; UpdateValue
    /// returns early while it is set.
    /// </summary>
    private bool isPlaying = false;
    /// <summary>
    /// Flask taps counted for the tap action; reset each time an action is armed.
    /// </summary>
    private int flaskClickCount = 0;
    /// <summary>
    /// Chosen at random between 3 and 5 inclusive; the tap action fires when flaskClickCount
    /// reaches it.
    /// </summary>
    private int tuntunExecutCount = 0;
    /// <summary>
    /// 0 means no action is armed; otherwise this holds the id whose instruction label is showing.
    /// </summary>
    private int lastActionId = 0;
    private LSAssetBundleSoundContainer crySoundContainer;

    // 前回表示時のペットステータス
    private pet_status lastPetStatus;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override IEnumerator OnShow()
    {

        // The base show coroutine finishes before any of the panel's own state is reset.
        yield return StartCoroutine(base.OnShow());

        isPlaying = false;
        mealItem.SetActive(false);
        actionLabelArea.SetActive(false);

        flaskBoxCollider.enabled = false;

        petActionButtonArea.SetActive(false);

        flaskClickCount = 0;
        lastActionId = 0;

        Random rnd = new Random();
        // The upper bound gets plus one because Next excludes the maximum, giving 3, 4 or 5 taps.
        tuntunExecutCount = rnd.Next(PET_TUNTUN_LOWER_COUNT, PET_TUNTUN_UPPER_COUNT + 1);

        petManager = SE9Singleton<PetManager>.Instance;
        // Refreshes the player's pet before InitValue reads it.
        petManager.GetPlayerPetData();
        // Paired with the removal in Close. Parameter changes made elsewhere redraw the panel
        // unless an animation is running.
        petManager.OnParameterChanged += UpdateValue;

        InitValue();
    }

    /// <summary>
    /// Resolves at once when the current form's bundles are already present. Otherwise it downloads
    /// them, optionally behind a waiting animation that Finally dismisses on success and failure
    /// alike. In both cases the cry sound container is loaded ahead of the first cry.
    /// </summary>
    private IPromise PrepareAssets(bool showLoading)
    {
        if (IsAssetBundleDownloaded()) {
            WarmCrySoundContainer();
            return Promise.Resolve();
        }

        LoadingAnimationMetaData loadingAnim = null;
        if (showLoading) {
            loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        }

        return DownloadAssetBundle()
        .Then(() => {
            WarmCrySoundContainer();
        })
        .Finally(() => {
            if (showLoading) {
                loadingAnim.Dismiss();
            }
        });
    }

    /// <summary>
    /// While the wait area is showing, once both the action wait and the evolution wait reach zero,
    /// UpdateValue redraws the panel. That redraw hides the wait area unless a wait still applies.
    /// </summary>
    private void LateUpdate()
    {
        // playerPetの情報更新用およびアクション終了直後更新用
        if (petWaitTimeArea.activeSelf) {
            if (petManager.GetActionTime() == 0 && petManager.GetRemainEvolutionTime() == 0) {
                UpdateValue();
            }
        }
    }

    public override void Close()
    {
        // The sound-stop call sits before the guard, so it runs on every call, even a repeated
        // one.
        StopActionSE(2);

        if (doingAction) {
            return;
        }
        // The first Close marks the panel busy so later calls return early; Reset clears the flag
        // for the next show.
        doingAction = true;

        if (petManager != null) {
            petManager.OnParameterChanged -= UpdateValue;
        }

        base.Close();
    }

    public override void Reset()
    {
        doingAction = false;
        // Clearing the remembered status makes the next UpdateValue prepare assets again.
        lastPetStatus = pet_status.None;
        // Unloads asset bundles that have no references left, before the base reset runs.
        SE9Singleton<LSAssetBundleManager>.Instance.UnloadAllWithNoReferences();
        base.Reset();
    }

    /// <summary>
    /// 初期化(パネル作成時)
    /// </summary>
    public void InitValue()
    {
        // The period label is written only while an event is active; the dates use a localized
        // format string.
        PetEvent petEvent = petManager.GetActiveEvent();
        if (petEvent != null) {
            string start = petEvent.StartDatetime.ToString(Localization.instance.Get("Pet_Event_Period_Time"));
            string end = petEvent.EndDatetime.ToString(Localization.instance.Get("Pet_Event_Period_Time"));
            petPeriodLabel.text = string.Format(Localization.instance.Get("Pet_Event_Period"), start, end);
        }

        // パラメータ名置き換え
        for (int id = 1; id <= petManager.PET_PARAMETER_NUM; id++) {
            petParameterLabel[id - 1].text = petManager.GetParameterName(id);
        }

        // アクション名置き換え
        petActionLabel[0].text = petManager.GetActionName(PetManager.ACTION_TSUNTSUN);
        petActionLabel[1].text = petManager.GetActionName(PetManager.ACTION_FLASK);
        petActionLabel[2].text = petManager.GetActionName(PetManager.ACTION_GIVE_MEAL);

        UpdateValue();
    }

    /// <summary>
    /// 値の更新
    /// </summary>
    public void UpdateValue()
    {
        // While an action animation runs, the redraw is deferred; StartAnimation calls this again
        // once it clears isPlaying.
        if (isPlaying) {
            return;
        }

        PetEvent petEvent = petManager.GetActiveEvent();
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        Localization loc = Localization.instance;

        // Every area starts hidden and the evolve label is reset, so each branch below turns on
        // only what applies.
        petEvolutionCompleteArea.SetActive(false);
        petWaitTimeArea.SetActive(false);
        petInactiveArea.SetActive(false);
        petGetEggArea.SetActive(false);
        petEvolutionButtonLabel.text = loc.Get("Pet_Evolve");

        bool actionEnable = false;
        bool evolveActive = false;

        // With no active event, a pet waiting to finish evolving can still complete it, any other
        // pet is shown read-only with the inactive message, and no pet shows blanks.
        if (petEvent == null) {
            if (playerPet != null) {
                // イベント終了、かつ進化待機中の場合
                if (playerPet.Status == pet_status.EvolveWaitingForLarva || playerPet.Status == pet_status.EvolveWaitingForPet) {
                    InputPetInfoValue();

                    evolveActive = true; // 進化ボタンを活性化(発光)させる
                    petEvolutionCompleteArea.SetActive(true);
                    petEvolutionButtonLabel.text = loc.Get("Pet_Evolve_Complete");
                } else {
                    petInactiveArea.SetActive(true);
                    petInactiveLabel.text = loc.Get("Pet_LarvaDialog_InactiveMessage");

                    InputPetInfoValue();
                }
            } else {
                petInactiveArea.SetActive(true);
                petInactiveLabel.text = loc.Get("Pet_LarvaDialog_InactiveMessage");

                InputPetInfoBlankValue();
            }
        } else {
            // With an event active but no pet, the panel offers a free egg if any remain,
            // otherwise the paid egg at the event's marble price, or the limit message when no
            // eggs remain at all.
            if (playerPet == null) {
                InputPetInfoBlankValue();
                if (petManager.GetRestEggsNum() > 0) {
                    petGetEggArea.SetActive(true);
                    if (petManager.GetRestFreeEggsNum() > 0) {
                        getEggButton.SetActive(true);
                        buyEggButton.SetActive(false);
                    } else {
                        getEggButton.SetActive(false);
                        buyEggButton.SetActive(true);
                        buyEggButtonLabel.text = string.Format(Localization.instance.Get("SidePanel_PetBuyEggButton"), petEvent.EggMarblePrice);
                    }
                } else {
                    petInactiveArea.SetActive(true);
                    petInactiveLabel.text = loc.Get("Pet_EggLimit_Message");
                }
            } else {
                InputPetInfoValue();

                // ペットのアクション時間待ち
                if (petManager.GetActionTime() > 0) {
                    petWaitTimeArea.SetActive(true);
                    petWaitTimeLabel.text = Localization.instance.Get("SidePanel_PetActionTime");

                    shortenMarbleNum = petManager.GetShortenActionTimeMarbleNum();
                    shortenButtonLabel.text = string.Format(loc.Get("SidePanel_PetShortenActionTime"), shortenMarbleNum);
                    shortenButtonMessage.functionName = "OnShortenActionTime";

                    StartActionCountDown();
                // ペットの孵化を待っている
                } else if (playerPet.Status == pet_status.EvolveForLarva || playerPet.Status == pet_status.EvolveForPet) {
                    petWaitTimeArea.SetActive(true);
                    petWaitTimeLabel.text = Localization.instance.Get("SidePanel_PetHatchTime");

                    shortenMarbleNum = petManager.GetShortenEvolveTimeMarbleNum();
                    shortenButtonLabel.text = string.Format(loc.Get("SidePanel_PetShortenEvolveTime"), shortenMarbleNum);
                    shortenButtonMessage.functionName = "OnShortenEvolveTime";

                    StartEvolveCountDown();
                // 進化待機中の場合
                } else if (playerPet.Status == pet_status.EvolveWaitingForLarva || playerPet.Status == pet_status.EvolveWaitingForPet) {
                    evolveActive = true; // 進化ボタンを活性化(発光)させる
                    petEvolutionCompleteArea.SetActive(true);
                    petEvolutionButtonLabel.text = loc.Get("Pet_Evolve_Complete");
                } else {
                    // アクションボタン活性化
                    actionEnable = true;
                }

                // Assets are prepared only when the status differs from the last one drawn, so
                // repeated redraws for the same form do not start new downloads.
                if (lastPetStatus != playerPet.Status) {
                    lastPetStatus = playerPet.Status;
                    PrepareAssets(true)
                    .Catch(error => {
                        // Closeされてたりと色々な状態を考慮
                        if (this.gameObject == null || State != SE9UIWindowState.Opened) {
                            return;
                        }
                        // If the panel is still open, a failed download shows an error dialog and
                        // then closes the panel.
                        ShowDownloadErrorDialog(error);
                        Close();
                    });
                }
            }
        }

        // Disabled elements are tinted dark gray and partly transparent; enabled ones are plain
        // white.
        Color disableColor = new Color(0.2353f, 0.2353f, 0.2353f / 1.0f, 0.784314f / 1.0f);
        Color enableColor = new UnityEngine.Color(1.0f, 1.0f, 1.0f / 1.0f, 1.0f / 1.0f);

        // actionEnable is true only in the branch whose status is neither waiting state, so here
        // the button lights when IsEvolutionPossible returns true; otherwise it follows
        // evolveActive.
        if (playerPet != null && actionEnable == true && (
            petManager.IsEvolutionPossible() == true ||
                playerPet.Status == pet_status.EvolveWaitingForLarva ||
                playerPet.Status == pet_status.EvolveWaitingForPet)) {
            petEvolutionSprite.color = enableColor;
            petEvolutionButtonLabel.color = enableColor;
        } else {
            petEvolutionSprite.color = evolveActive ? enableColor : disableColor;
            petEvolutionButtonLabel.color = evolveActive ? enableColor : disableColor;
        }

        // All three action buttons share one enabled state.
        for (int i = 0; i < 3; i++) {
            petActionSprite[i].color = actionEnable ? enableColor : disableColor;
            petActionLabel[i].color = actionEnable ? enableColor : disableColor;
        }

        // The button area stays hidden from OnShow until this first redraw has colored it.
        petActionButtonArea.SetActive(true);
    }

    /// <summary>
    /// Draws the no-pet state: no sprite, blank placeholders in the type label, no personality
    /// icon, and every bar at its base position showing 0%.
    /// </summary>
    public void InputPetInfoBlankValue()
    {
        Localization loc = Localization.instance;

        petSprite.Pet = null;

        petType.text = string.Format(loc.Get("Pet_Renkin_Type_Label"), "      ", "      ");
        petPersonalitySprite.atlas = null;

        for (int id = 1; id <= petManager.PET_PARAMETER_NUM; id++) {
            petParameterProgress[id - 1].progressPercentage = PET_PROGRESS_PARAMETER_FIRST_VALUE;
            petParameterValue[id - 1].text = "0%";
        }
    }

    /// <summary>
    /// Draws the current pet: its sprite and an animation chosen by status, the type label with the
    /// favorite name, the personality icon, and each parameter bar.
    /// </summary>
    public void InputPetInfoValue()
    {
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        PetData petData = playerPet.CurrentFormMasterData;
        PetParameterLevelSet petParameterLevels = LSGameManager.GameContext.PetParameterLevels;
        Localization loc = Localization.instance;

        if (playerPet == null && petData == null) {
            return;
        }

        petSprite.Pet = petData;

        // Evolving forms, forms ready to finish evolving, and all other statuses each get their
        // own idle animation.
        switch (playerPet.Status)
        {
            case pet_status.EvolveForLarva:
            case pet_status.EvolveForPet:
                petSprite.AnimationTag = PetAnimationTag.EvolvingOnAlchemyUI;
                break;
            case pet_status.EvolveWaitingForLarva:
            case pet_status.EvolveWaitingForPet:
                petSprite.AnimationTag = PetAnimationTag.EvolutionCompletableOnAlchemyUI;
                break;
            default:
                petSprite.AnimationTag = PetAnimationTag.WaitOnAlchemyUI;
                break;
        }

        string favorite = petManager.GetFavoriteName(petData.PetFavoriteId);
        petType.text = string.Format(loc.Get("Pet_Renkin_Type_Label"), petData.GetName(), favorite);

        // 性格
        PetPersonality personality = LSGameManager.GameContext.PetPersonalities.Get(playerPet.PetPersonalityId);
        LSSpriteImage personalitySprite = personality.PersonalitySprite;
        petPersonalitySprite.atlas = personalitySprite.Atlas;
        petPersonalitySprite.spriteName = personalitySprite.Name;

        for (int id = 1; id <= petManager.PET_PARAMETER_NUM; id++) {
            int paramValue = GetParameterValue(id);
            // For example, a value of 150 gives 13.7255 + 86.2745 * 0.5 = 56.86%, and a value of
            // 300 fills the bar at 100%.
            float paramPercentage = PET_PROGRESS_PARAMETER_FIRST_VALUE + 86.2745f * ((float)paramValue / PET_PARAMETER_LEVEL_MAX_VALUE);

            petParameterValue[id - 1].text = paramValue.ToString() + "%";
            petParameterProgress[id - 1].progressPercentage = paramPercentage;
        }
    }

    /// <summary>
    /// Returns the displayed value, from 0 to 300, of a parameter, optionally as if addExp
    /// experience were added, without changing stored data. ParameterRiseInActon and
    /// ParameterRiseInMeal call it with and without addExp to get the change. Level and experience
    /// are rolled up or down across thresholds taken from PetParameterLevels for the pet's current
    /// status. The value is then 100 per level plus the fraction of the next level's requirement,
    /// truncated by integer division.
    /// </summary>
    public int GetParameterValue(int paramId, int addExp = 0)
    {
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        PetParameterLevelSet petParameterLevels = LSGameManager.GameContext.PetParameterLevels;

        int paramLevel = petManager.GetParameterLevel(paramId);
        int paramExp = petManager.GetExperienceValue(paramId) + addExp;

        // Rising: leftover experience carries into the next levels while it exceeds that level's
        // requirement. For example, level 1 with exp 30, addExp 50 and a level 2 requirement of 60
        // gives 80 > 60, so level 2 with 20 left; a level 3 requirement of 100 then stops the
        // loop. Experience exactly equal to a requirement does not level up.
        if (addExp > 0) { // 上昇の場合
            for (int level = paramLevel; level < petManager.PET_PARAMETER_LEVEL_MAX; level++) {
                PetParameterLevel petParameterLevel = LSGameManager.GameContext.PetParameterLevels.GetPetParameterLevel(playerPet.Status, (level + 1), paramId);
                if (paramExp > petParameterLevel.ExperienceValue) {
                    paramLevel++;
                    paramExp -= petParameterLevel.ExperienceValue;
                } else {
                    break;
                }
            }
        } else if (addExp < 0 && paramExp < 0) { // 下降の場合
            // At level 0 there is nothing to give back, so experience clamps to 0.
            if (paramLevel <= 0) {
                paramExp = 0;
            }
            for (int level = paramLevel; level > 0; level--) {
                PetParameterLevel petParameterLevel = LSGameManager.GameContext.PetParameterLevels.GetPetParameterLevel(playerPet.Status, (level), paramId);
                if (paramExp < 0) {
                    paramLevel--;
                    paramExp += petParameterLevel.ExperienceValue;
                    // Dropping through level 0 with experience still negative clamps at zero and
                    // stops.
                    if (paramLevel <= 0 && paramExp < 0) {
                        paramExp = 0;
                        break;
                    }
                } else {
                    break;
                }
            }
        }

        float paramPercentage = PET_PROGRESS_PARAMETER_FIRST_VALUE;
        int paramValue = 0;

        // At the top level the value is fixed and leftover experience is dropped, so the result
        // never exceeds 300.
        if (paramLevel == petManager.PET_PARAMETER_LEVEL_MAX) { // Lv3 MAX 固定
            paramValue = PET_PARAMETER_LEVEL_MAX_VALUE;
            paramExp = 0;
        } else if (paramLevel != 0) {
            paramValue = paramLevel * PET_PARAMETER_ONE_LEVEL_VALUE;
        }

        // Partial progress uses the next level's requirement. In the rising example this gives 200
        // + 100 * 20 / 100 = 220; in the falling one, 100 + 100 * 30 / 60 = 150.
        if (paramExp != 0) {
            PetParameterLevel petParameterLevel = petParameterLevels.GetPetParameterLevel(playerPet.Status, paramLevel + 1, paramId);
            if (petParameterLevel != null) { // 無い場合はMAXだから、ここには来ないと思われる
                paramValue += PET_PARAMETER_ONE_LEVEL_VALUE * paramExp / petParameterLevel.ExperienceValue;
            }
        }

        return paramValue;
    }
    /// <summary>
    /// Applies an armed action only if its instruction label is still showing for the same id.
    /// Hiding the label and setting isPlaying happen before the first yield, so taps that arrive
    /// during the half-second pause cannot start a second run. The result is saved after the
    /// parameter change.
    /// </summary>
    IEnumerator ExecuteActon(int actionId)
    {
        if (actionLabelArea.activeSelf && lastActionId == actionId) {

            isPlaying = true;
            touchManager.IsActive = false;
            flaskBoxCollider.enabled = false;
            actionLabelArea.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            ParameterRiseInActon(actionId);

            TallaZa.Data.GameContext context = LSGameManager.GameContext;
            context.SaveChanges();
        }
    }

    /// <summary>
    /// Disarms any armed action: touch input and the flask tap area are turned off, the label is
    /// hidden, and the action id is cleared.
    /// </summary>
    private void ResetTouchMode()
    {
        touchManager.IsActive = false;
        flaskBoxCollider.enabled = false;
        actionLabelArea.SetActive(false);
        lastActionId = 0;
    }

    /// <summary>
    /// Pressing the tap button while it is already armed disarms it; otherwise the button arms it.
    /// The press is ignored during an animation or while the meal dialog is open.
    /// </summary>
    private void ActionButton1OnClicked()
    {
        if (isPlaying || doingAction) {
            return;
        }
        if (actionLabelArea.activeSelf && lastActionId == PetManager.ACTION_TSUNTSUN) {
            ResetTouchMode();
        } else {
            lastActionId = PetManager.ACTION_TSUNTSUN;
            ActionButtonOnClicked(PetManager.ACTION_TSUNTSUN);
        }
    }

    /// <summary>
    /// The same toggle as the tap button, for the flask action.
    /// </summary>
    private void ActionButton2OnClicked()
    {
        if (isPlaying || doingAction) {
            return;
        }
        if (actionLabelArea.activeSelf && lastActionId == PetManager.ACTION_FLASK) {
            ResetTouchMode();
        } else {
            lastActionId = PetManager.ACTION_FLASK;
            ActionButtonOnClicked(PetManager.ACTION_FLASK);
        }
    }

    /// <summary>
    /// Arms an action after checking that no action wait is running, that the pet exists and is an
    /// Egg or Larva, and that the action's parameter can still move in its direction. A
    /// non-negative rise is refused at the maximum level; a negative one only when both level and
    /// experience are already 0. A refused action shows a dialog naming the parameter and stays
    /// unarmed.
    /// </summary>
    private void ActionButtonOnClicked(int actionId)
    {

        if (petManager.GetActionTime() > 0) {
            Debug.LogWarning("Need more time to do action.");
            return;
        }

        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        PetAction petAction = LSGameManager.GameContext.PetActions.Get(actionId);
        int paramRiseValue = petAction.ParameterRiseValue;
        int paramId = petAction.PetParameterId;
        Localization loc = Localization.instance;
        string errorMsg = string.Empty;

        if (playerPet == null) {
            return;
        }

        if (playerPet.Status != pet_status.Egg && playerPet.Status != pet_status.Larva) {
            Debug.LogWarning("Invalid pet state: " + playerPet.Status);
            return ;
        }

        bool isParamMax = false;
        if (paramRiseValue >= 0) {
            if (petManager.GetParameterLevel(paramId) >= petManager.PET_PARAMETER_LEVEL_MAX) {
                errorMsg += string.Format(loc.Get("Pet_Param_Max_Error_Energy_Max_Message"), petManager.GetParameterName(paramId));
                isParamMax = true;
            }
        } else if (paramRiseValue <= 0) {
            if (petManager.GetParameterLevel(paramId) <= 0 &&
                petManager.GetExperienceValue(paramId) <= 0) {
                errorMsg += string.Format(loc.Get("Pet_Param_Min_Error_Energy_Max_Message"), petManager.GetParameterName(paramId));
                isParamMax = true;
            }
        }

        if (isParamMax) {
            errorMsg += loc.Get("Pet_Param_Max_Error_Message");
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
            dialog.SetTitle(loc.Get("Pet_Param_Max_Error_Title"));
            dialog.SetMessage(errorMsg);
            dialog.SetDialogType(ConfirmDialogType.Simple);
            dialog.Show();
            return;
        }

        // Each arming draws a fresh tap target of 3 to 5 and restarts the count.
        flaskClickCount = 0;
        Random rnd = new Random();
        tuntunExecutCount = rnd.Next(PET_TUNTUN_LOWER_COUNT, PET_TUNTUN_UPPER_COUNT + 1);

        actionLabelArea.SetActive(true);
        flaskBoxCollider.enabled = true;
        string actionMessage = string.Empty;

        // The tap action counts flask taps through OnFlaskClicked; the flask action turns on the
        // touch manager instead.
        if (actionId == PetManager.ACTION_TSUNTSUN) {
            touchManager.IsActive = false;
            actionMessage = string.Format(loc.Get("Pet_Action_Frask1"), petAction.Name);
        } else if (actionId == PetManager.ACTION_FLASK) {
            touchManager.IsActive = true;
            actionMessage = string.Format(loc.Get("Pet_Action_Frask2"), petAction.Name);
        }
        actionLabel.text = actionMessage;
    }

    /// <summary>
    /// Stops the flask loop sound, disarms any action and opens the meal dialog. doingAction stays
    /// set until the dialog's OnClose fires, which blocks the other buttons in the meantime.
    /// </summary>
    private void GiveMealButtonOnClicked()
    {
        if (isPlaying || doingAction) {
            return;
        }

        StopActionSE(PetManager.ACTION_FLASK);
        ResetTouchMode();
        var dialog = SE9UIManager.CreateWindow<LSPetGiveMealDialog>(string.Empty, true);
        if (dialog != null) {

            doingAction = true;
            dialog.IsEggOrLarva = true;
            dialog.OnClose += () => {
                doingAction = false;
            };
            SE9UIManager.ShowWindow(dialog, false, true);
        }
    }

    /// <summary>
    /// A pet waiting to finish evolving goes to the larva dialog or the naming dialog. Otherwise
    /// evolution starts only after confirmation, or an error dialog says it is not yet possible.
    /// </summary>
    private void EvolutionOnClicked()
    {
        if (isPlaying) {
            return;
        }

        ResetTouchMode();

        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        if (playerPet == null) {
            return;
        }
        PetData petData = playerPet.CurrentFormMasterData;
        Localization loc = Localization.instance;

        if (playerPet.Status == pet_status.EvolveWaitingForLarva) {
            ShowCompEvolveLarvaDialog();
        } else if (playerPet.Status == pet_status.EvolveWaitingForPet) {
            ShowCompEvolvePetDialog();
        } else {
            if (petManager.IsEvolutionPossible()) {
                var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
                dialog.SetDialogType(ConfirmDialogType.Normal);
                dialog.SetTitle(loc.Get("Pet_Evolution_confirm_title"));
                dialog.SetMessage(string.Format(loc.Get("Pet_Evolution_confirm_message"), petData.GetName()));
                dialog.OnOkClick = _ => {
                    petManager.StartEvolution();

                    // 進化開始SE再生
                    PetSoundEffectTag seTag = PetSoundEffectTag.None;
                    // The status is read after StartEvolution, so the sound follows whatever
                    // status that call leaves; any other status keeps the tag None.
                    if (playerPet.Status == pet_status.EvolveForLarva) {
                        seTag = PetSoundEffectTag.StartOfEvolutionToLarva;
                    } else if (playerPet.Status == pet_status.EvolveForPet) {
                        seTag = PetSoundEffectTag.StartOfEvolutionToAdult;
                    }
                    PetUtility.PlaySE(seTag);

                    TallaZa.Data.GameContext context = LSGameManager.GameContext;
                    context.SaveChanges();
                };
                dialog.Show();
            } else {
                var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
                dialog.SetTitle(loc.Get("Pet_Evolve_Error_Title"));
                dialog.SetMessage(loc.Get("Pet_Evolve_Error_Message"));
                dialog.SetDialogType(ConfirmDialogType.Simple);
                dialog.Show();
            }
        }
    }

    /// <summary>
    /// Starts the countdown label from PetManager's remaining action time.
    /// </summary>
    private void StartActionCountDown()
    {
        int actionTime = petManager.GetActionTime();
        timeLabel.Value = actionTime;
        timeLabel.StartCount();
    }

    /// <summary>
    /// The same countdown, fed by the remaining evolution time.
    /// </summary>
    private void StartEvolveCountDown()
    {
        int evolveTime = petManager.GetRemainEvolutionTime();
        timeLabel.Value = evolveTime;
        timeLabel.StartCount();
    }

    /// <summary>
    /// Starts the free egg process only while free eggs remain.
    /// </summary>
    private void GetEggButtonOnClicked()
    {
        Localization loc = Localization.instance;
        if (petManager.GetRestFreeEggsNum() > 0) {
            petManager.StartFreeEggGetProcess();
        }
    }

    /// <summary>
    /// Hands the paid egg purchase to PetManager.
    /// </summary>
    private void OnBuyEggWithMarble()
    {
        petManager.StartChargedEggBuyProcess();
    }


    /// <summary>
    /// Opens a marble confirmation wizard whose action shortens the pet's action wait by spending
    /// shortenMarbleNum, the cost last shown on the button.
    /// </summary>
    private void OnShortenActionTime()
    {
        // ペットデータを取得
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        TallaZa.Data.GameContext context = LSGameManager.GameContext;

        var wizard = new LSMarbleConsumptionWizard(Localization.instance.Get("SidePanel_PetShortenActionDialogTitle"), string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", shortenMarbleNum), new LSMarblePetActionTimeShorteningAction(context, shortenMarbleNum, playerPet));
        wizard.Start();
    }

    /// <summary>
    /// The same wizard for the evolution wait; unlike the action version, its action is not given
    /// the pet.
    /// </summary>
    private void OnShortenEvolveTime()
    {
        // ペットデータを取得
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        TallaZa.Data.GameContext context = LSGameManager.GameContext;

        var wizard = new LSMarbleConsumptionWizard(Localization.instance.Get("SidePanel_PetShortenEvolveDialogTitle"), string.Format(Localization.instance.Get("Common_WoTukaukedoiiKana"), "[MARBLE]", shortenMarbleNum), new LSMarblePetEvolveTimeShorteningAction(context, shortenMarbleNum));
        wizard.Start();
    }

    /// <summary>
    /// Logs the meal, then for each parameter in the meal compares the displayed value before and
    /// after the rise. Only parameters whose displayed value actually changes receive experience
    /// and a message line. That line shows the amount as a positive number under an up or down
    /// heading. isPlaying is set before the feeding animation starts and is cleared by
    /// StartAnimation.
    /// </summary>
    public void ParameterRiseInMeal(int itemId, System.Collections.Generic.List<PetMealParameter> riseParameters)
    {
        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        APISingletonModel<LogActionAPI>.Instance.LogPetAction(
            playerPetId: playerPet.Id,
            petId: playerPet.CurrentFormMasterData.Id,
            actionId: PetManager.ACTION_GIVE_MEAL,
            itemId: itemId);

        Localization loc = Localization.instance;
        string message = string.Empty;
        isPlaying = true;

        for (int i = 0; i < riseParameters.Count; i++) {
            PetMealParameter riseParameter = riseParameters[i];
            string paramName = petManager.GetParameterName(riseParameter.PetParameterId.Value);
            int paramValueBefore = GetParameterValue(riseParameter.PetParameterId.Value);
            int paramValueAfter = GetParameterValue(riseParameter.PetParameterId.Value, riseParameter.ParameterRiseValue.Value);
            int paramRiseValue = paramValueAfter - paramValueBefore;

            if (paramRiseValue != 0) {
                string header = paramRiseValue > 0 ? "Pet_ParamRise_Up_Dialog_Message" : "Pet_ParamRise_Down_Dialog_Message";

                message += string.Format(loc.Get(header),
                    paramName,
                    paramRiseValue > 0 ? paramRiseValue : -paramRiseValue);

                petManager.AddExperience(
                    riseParameter.PetParameterId.Value,
                    riseParameter.ParameterRiseValue.Value);
            }
        }

        StartCoroutine(StartGiveMealAnimation(itemId, message));
    }

    /// <summary>
    /// Computes the displayed change before storing the experience, logs the action and records the
    /// player activity, then plays the pet's action animation. The animation's completion callback
    /// starts StartAnimation with the result message. A change of zero uses the down heading, and
    /// the signed difference goes into the message.
    /// </summary>
    public void ParameterRiseInActon(int actionId)
    {
        PetAction petAction = LSGameManager.GameContext.PetActions.Get(actionId);
        int paramRiseValue = petAction.ParameterRiseValue;
        int paramId = petAction.PetParameterId;
        Localization loc = Localization.instance;

        string paramName = petManager.GetParameterName(paramId);
        int paramValueBefore = GetParameterValue(paramId);
        int paramValueAfter = GetParameterValue(paramId, paramRiseValue);
        int paramValueDiff = paramValueAfter - paramValueBefore;

        PlayerPet playerPet = petManager.PlayerEggOrLarva;
        APISingletonModel<LogActionAPI>.Instance.LogPetAction(
            playerPetId: playerPet.Id,
            petId: playerPet.CurrentFormMasterData.Id,
            actionId: actionId);

        if (actionId == PetManager.ACTION_TSUNTSUN) {
            LSGameManager.GameContext.Street.PlayerActivities.PetAction1();
        } else if (actionId == PetManager.ACTION_FLASK) {
            LSGameManager.GameContext.Street.PlayerActivities.PetAction2();
        }

        petManager.AddExperience(paramId, paramRiseValue);

        string header = paramValueDiff <= 0 ? "Pet_ParamRise_Down_Dialog_Message" : "Pet_ParamRise_Up_Dialog_Message";
        string message = string.Format(loc.Get(header), paramName, paramValueDiff);

        PetCrySoundTag cryTag = PetCrySoundTag.None;
        if (actionId == PetManager.ACTION_TSUNTSUN) {
            cryTag = PetCrySoundTag.TsunTsun;
            petSprite.PlayOneTime(PetAnimationTag.EggLarvaActionTsunTsun, (_) => {
                petSprite.AnimationTag = PetAnimationTag.WaitOnAlchemyUI;
                StartCoroutine(StartAnimation(message));
            });
        } else if (actionId == PetManager.ACTION_FLASK) {
            cryTag = PetCrySoundTag.NadeNade;
            petSprite.PlayOneTime(PetAnimationTag.EggLarvaActionNadeNade, (_) => {
                petSprite.AnimationTag = PetAnimationTag.WaitOnAlchemyUI;
                StartCoroutine(StartAnimation(message));
            });
        }
        // The cry plays alongside the animation, using the sound container loaded for the current
        // form.
        ExecuteWithLoadedCrySoundContainer(crySoundContainer => {
            crySoundContainer.Play((int)cryTag);
        });
    }

    /// <summary>
    /// The tap sound plays once, the flask sound loops until StopActionSE, and the meal sound
    /// depends on whether the pet is still an egg.
    /// </summary>
    public void PlayActionSE(int actionId)
    {
        PetSoundEffectTag seTag = PetSoundEffectTag.None;
        if (actionId == PetManager.ACTION_TSUNTSUN) {
            seTag = PetSoundEffectTag.TsunTsun;
            PetUtility.PlaySE(seTag);
        } else if (actionId == PetManager.ACTION_FLASK) {
            seTag = PetSoundEffectTag.KochoKocho;
            PetUtility.LoopPlaySE(seTag);
        }
        else if (actionId == PetManager.ACTION_GIVE_MEAL) {
            PlayerPet playerPet = petManager.PlayerEggOrLarva;
            if (playerPet.CurrentForm == PetForm.Egg) {
                seTag = PetSoundEffectTag.FeedToEgg;
            } else {
                seTag = PetSoundEffectTag.FeedToLarva;
            }
            PetUtility.PlaySE(seTag);
        }
    }

    /// <summary>
    /// Only the flask id maps to a looping sound; other ids pass None to StopLoopSE.
    /// </summary>
    public void StopActionSE(int actionId)
    {
        PetSoundEffectTag seTag = PetSoundEffectTag.None;
        if (actionId == PetManager.ACTION_FLASK) {
            seTag = PetSoundEffectTag.KochoKocho;
        }
        PetUtility.StopLoopSE(seTag);

    }

    /// <summary>
    /// Shows the meal item appearing at the top and bouncing through scales 1.2, 1.0, 1.05 and 1.0.
    /// It then shrinks while sliding into the flask, where the pop effect plays. About 2.9 seconds
    /// in, the pet plays its eating animation, which chains StartAnimation. Without a known item,
    /// only the effect plays.
    /// </summary>
    public IEnumerator StartGiveMealAnimation(int itemId, string message)
    {
        // The pop effect disables itself after its single play.
        ponPonEffect.AnimationFinished = (SsSprite sprite) => {
            ponPonEffect.enabled = false;
        };
        ponPonEffect.AnimFrame = 0.0f;
        ponPonEffect.PlayCount = 1;

        Item item = LSGameManager.GameContext.Items.Get(itemId);
        if (item != null) {
            Vector3 pos = new Vector3(270, 240, 0);
            Vector3 afterPos = new Vector3(175, -116, 0);
            Vector3 scale = new Vector3(1.0f, 1.0f, 1);
            Vector3 firstScale = new Vector3(0.1f, 0.1f, 1);
            Vector3 secondScale = new Vector3(1.2f, 1.2f, 1);
            Vector3 therdScale = new Vector3(1.05f, 1.05f, 1);
            Vector3 afterscale = new Vector3(0.01f, 0.01f, 1);

            // アイテム上下動画
            mealItemSprite.atlas = item.Sprite.Atlas;
            mealItemSprite.spriteName = item.Sprite.Name;
            mealItem.transform.localPosition = pos;
            mealItem.transform.localScale = firstScale;
            mealItem.SetActive(true);

            yield return new WaitForSeconds(0.3f);

            TweenScale.Begin(
                mealItem,
                0.3f,
                secondScale);

            yield return new WaitForSeconds(0.3f);

            PlayActionSE(PetManager.ACTION_GIVE_MEAL);

            TweenScale.Begin(
                mealItem,
                0.13f,
                scale);


            yield return new WaitForSeconds(0.13f);

            TweenScale.Begin(
                mealItem,
                0.13f,
                therdScale);

            yield return new WaitForSeconds(0.13f);

            TweenScale.Begin(
                mealItem,
                0.16f,
                scale);

            // The 0.16 s tween plus 0.2 s of rest before the item moves.
            yield return new WaitForSeconds(0.36f);

            // アイテムフラスコ内に移動
            TweenPosition.Begin(
                mealItem,
                1.2f,
                afterPos);

            // The shrink ends after 0.9 s, so the 1.2 s slide is still moving when the effect
            // starts.
            TweenScale.Begin(
                mealItem,
                0.9f,
                afterscale);

            yield return new WaitForSeconds(0.9f);

            // 環境音開始
            PetUtility.PlaySE(PetSoundEffectTag.FeedAnimationToFlask);
            ponPonEffect.gameObject.SetActive(true);
            ponPonEffect.enabled = true;
            ponPonEffect.Play();

            yield return new WaitForSeconds(0.4f);

            mealItem.SetActive(false);
        } else {
            ponPonEffect.gameObject.SetActive(true);
            ponPonEffect.enabled = true;
            ponPonEffect.Play();
        }

        // This wait applies to both branches before the pet reacts.
        yield return new WaitForSeconds(0.4f);

        petSprite.PlayOneTime(PetAnimationTag.EggLarvaActionItem, (_) => {
            petSprite.AnimationTag = PetAnimationTag.WaitOnAlchemyUI;
            StartCoroutine(StartAnimation(message));
        });

        PetCrySoundTag cryTag = PetCrySoundTag.Feed;
        ExecuteWithLoadedCrySoundContainer(crySoundContainer => {
            crySoundContainer.Play((int)cryTag);
        });
    }

    /// <summary>
    /// Animates each bar over one second to the value now stored, waits for that, shows the result
    /// dialog, then releases isPlaying and redraws. The bars start from the old values that
    /// UpdateValue left before the animation.
    /// </summary>
    public IEnumerator StartAnimation(string message)
    {
        PetUtility.PlaySE(PetSoundEffectTag.FeedAnimationToTube);

        for (int id = 1; id <= petManager.PET_PARAMETER_NUM; id++) {
            int paramValue = GetParameterValue(id);
            float paramPercentage = PET_PROGRESS_PARAMETER_FIRST_VALUE + 86.2745f * ((float)paramValue / PET_PARAMETER_LEVEL_MAX_VALUE);
            petParameterProgress[id - 1].ExecuteUpdateWithAnimation(paramPercentage, 1.0f, true);
        }


        yield return new WaitForSeconds(1.2f);

        ShowParameterRiseDialog(message);

        yield return new WaitForSeconds(0.3f);

        isPlaying = false;
        UpdateValue();
    }

    /// <summary>
    /// パラメータ上昇ダイアログの表示
    /// </summary>
    public void ShowParameterRiseDialog(string message)
    {
        SoundManager.Instance.PlaySe(SoundManager.SeType.se34);

        Localization loc = Localization.instance;
        LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        dialog.SetTitle(loc.Get("Pet_ParamRise_Dialog_Title"));
        dialog.SetMessage(message);
        dialog.SetDialogType(ConfirmDialogType.Simple);
        dialog.Show();
    }

    /// <summary>
    /// Opens the naming dialog for a pet finishing its final evolution, as a new name rather than a
    /// rename.
    /// </summary>
    public void ShowCompEvolvePetDialog()
    {
        var dialog = SE9UIManager.CreateWindow<LSPetNameInputDialog>(string.Empty, true);
        dialog.PlayerPet = petManager.PlayerEggOrLarva;
        dialog.IsRename = false;
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    /// <summary>
    /// Opens the larva evolution dialog and records the hatching activity at the moment it opens.
    /// </summary>
    public void ShowCompEvolveLarvaDialog()
    {
        var dialog = SE9UIManager.CreateWindow<LSPetEvolveLarvaDialog>(string.Empty, true);
        dialog.PlayerPet = petManager.PlayerEggOrLarva;
        SE9UIManager.ShowWindow(dialog, false, true);

        LSGameManager.GameContext.Street.PlayerActivities.Hatcing();
    }

    /// <summary>
    /// Counts taps only while the tap action is armed. Every tap plays its sound, and reaching the
    /// random target starts ExecuteActon, which disarms the action at once.
    /// </summary>
    void OnFlaskClicked()
    {
        if (actionLabelArea.activeSelf && lastActionId == PetManager.ACTION_TSUNTSUN) {
            PlayActionSE(PetManager.ACTION_TSUNTSUN);
            flaskClickCount++;
            if (flaskClickCount >= tuntunExecutCount) {
                StartCoroutine(ExecuteActon(PetManager.ACTION_TSUNTSUN));
            }
        }
    }

    /// <summary>
    /// A missing table item for the current form counts as downloaded; otherwise every required
    /// bundle must be present, and an empty requirement list passes.
    /// </summary>
    private bool IsAssetBundleDownloaded()
    {
        var petData = petManager.EggOrLarvaTableItem;
        if (petData == null) {
            return true;
        }

        return petData.GetAssetBundleRequirements()
            .All(x => x.IsDownloaded());
    }

    /// <summary>
    /// Downloads the current form's required bundles, or resolves at once when there is no current
    /// form.
    /// </summary>
    private IPromise DownloadAssetBundle()
    {
        var petData = petManager.EggOrLarvaTableItem;
        if (petData == null) {
            return Promise.Resolve();
        }

        var downloader = new LSAssetBundleDownloader();
        return downloader.Download(petData.GetAssetBundleRequirements());
    }

    /// <summary>
    /// Loads the cry container with a no-op action so it is ready before the first cry.
    /// </summary>
    private void WarmCrySoundContainer()
    {
        ExecuteWithLoadedCrySoundContainer(_ => { });
    }

    /// <summary>
    /// Loads the current form's sound container through LoadSEContainer, runs the action on it, and
    /// clears the local reference afterwards even if the action throws. Nothing runs when there is
    /// no current form.
    /// </summary>
    private void ExecuteWithLoadedCrySoundContainer(Action<LSAssetBundleSoundContainer> action)
    {
        var petData = petManager.EggOrLarvaTableItem;
        if (petData == null) {
            return;
        }

        LSAssetBundleSoundContainer seContainer = null;
        seContainer = petData.LoadSEContainer(sc => (sc != null && seContainer == sc));
        try {
            action(seContainer);
        } finally {
            seContainer = null;
        }
    }

    /// <summary>
    /// Shows the common localized error dialog on the overlap layer with a help button, carrying
    /// the error's text, or a fixed note when the error is null.
    /// </summary>
    private void ShowDownloadErrorDialog(object error)
    {
        LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions {
            UseOverlapLayer = true,
            UseHelpButton = true,
            Error = error != null ? error.ToString() : "error is null",
        };

        LSShowDialog.ShowErrorDialogFromLocalizeKey(
            "CommonErrorDialogTitle",
            "CommonErrorDialogMessage",
            options);
    }

    /// <summary>
    /// Records destruction in the destroyed field.
    /// </summary>
    void OnDestroy()
    {
        destroyed = true;
    }
}
