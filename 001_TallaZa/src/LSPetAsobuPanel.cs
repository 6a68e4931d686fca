/*
 * Lets the player play with an owned pet or a visited one through three actions. Patting and
 * poking work in two steps: a button press shows a prompt and arms the pet, and the same press
 * again cancels. Poking completes after a random three to five taps on the pet, when ExecuteActon
 * records the activity, plays the animation and, for a visited pet, reports the action to
 * ActionToOtherPetAPI. Feeding opens a meal dialog instead. The doingAction flag blocks buttons
 * and Close while that dialog is open or a close has begun.
 */
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ペットと遊ぶ画面
/// </summary>
public class LSPetAsobuPanel : SE9UIPanel
{

    private const int PET_TUNTUN_UPPER_COUNT = 5;	// ペットがツンツンしてくる上限回数
    private const int PET_TUNTUN_LOWER_COUNT = 3;	// ペットがツンツンしてくる下限回数

    // UI
    public UILabel petName;			// ペットの名前
    public UILabel[] petAction;		// ペットのアクション名
    public PetSprite petSprite;		// ペット
    public UnityEngine.BoxCollider petBoxCollider;	// ペットバウンティングボックス
    public UnityEngine.GameObject actionLabelArea;	// アクションラベルの有効無効を変更するためのオブジェクト
    public UILabel actionLabel;		// アクションメッセージが表示されるラベル

    public LSPetActionTouchManager touchManager;	// ペットのタッチを管理するオブジェクト

    public LSPetUIFooterController footer; // フッター

    // 内部変数
    private LSAssetBundleSoundContainer crySoundContainer;	// ペットの鳴き声コンテナ

    private PetManager petManager;	// ペットマネージャー
	
    private int petClickCount;		// ペットのタッチした回数
    private int penpenExecutCount;	// ペットがツンツンしてくる回数(3回〜5回のいずれか)
    private int lastActionId;		// 最後に実行したアクションID
    private bool doingAction = false;	// アクション実行中かどうか
    /// <summary>
    /// Must be set before showing; OnShow, InitValue and Close read it without a null check.
    /// </summary>
    public Pet TargetPet { get; set;}

    /// <summary>
    /// インスタンスはここから取れるので表示される
    /// </summary>
    public static LSPetAsobuPanel Instance { get; private set; }

    /// <summary>
    /// 生成時に１度だけ呼ばれる
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Instance holds whichever panel ran Awake last.
        LSPetAsobuPanel.Instance = this;
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public override void Reset()
    {
        this.doingAction = false;
        this.crySoundContainer = null;
        base.Reset();
    }

    public override void Close ()
    {
        // The patting loop sound stops even when the close is then refused.
        this.StopActionSE(PetActionId.NadeNade);
        // Refused while the meal dialog is open or after a first close; doingAction stays true
        // until Reset.
        if(this.doingAction)
        {
            return;
        }

        this.doingAction = true;

        // 訪問中アクションを終了する
        if(!this.TargetPet.IsOwner && this.TargetPet.PlayerPetVisit != null)
        {
            //中断する以上、結果は受け取らない
            APISingletonModel<ActionToOtherPetAPI>.Instance.SendQueue(this.TargetPet.PlayerPetVisit, result => 
            {
            });
        }
        base.Close();

        // Only an owned pet moves the camera back to its x position after the base close.
        if(this.TargetPet.IsOwner)
        {
            // カメラの位置を今のペットの位置に戻す
            SE9Singleton<LSScrollManager>.Instance.SetCameraPositionX(this.TargetPet.transform.localPosition.x);
        }
    }

    /// <summary>
    /// UIウィンドウが開いた時の処理
    /// </summary>
    /// <returns>The show.</returns>
    protected override IEnumerator OnShow()
    {
        // The footer appears only for the player's own pet.
        if (!this.TargetPet.IsOwner) {
            this.footer.gameObject.SetActive (false);
        } else {
            this.footer.gameObject.SetActive (true);
        }

        yield return StartCoroutine(base.OnShow());

        // 初期化
        petClickCount = 0;
        this.actionLabelArea.SetActive(false);
        this.touchManager.IsActive = false;

        // ペットのツンツンしてくる回数を決める
        System.Random rnd = new System.Random();
        // The upper bound of Next is exclusive, so the tap count is 3, 4 or 5.
        penpenExecutCount = rnd.Next(PET_TUNTUN_LOWER_COUNT, PET_TUNTUN_UPPER_COUNT + 1);

        // PetManager取得
        this.petManager = SE9Singleton<PetManager>.Instance;
        this.petManager.GetPlayerPetData();

        // 値をセット
        InitValue();
        // The idle tag is set after InitValue has given the sprite its pet.
        this.petSprite.AnimationTag = PetAnimationTag.WaitOnActionUI;
    }

    /// <summary>
    /// 値をセットするメソッド
    /// </summary>
    /// <returns></returns>
    public void InitValue()
    {
        // petData stays null when the visit or owned-pet record is missing; the labels then keep
        // their old text and no cry sounds load.
        PetData petData = null;
        if(!this.TargetPet.IsOwner)
        {
            PlayerPetVisit ppv = this.TargetPet.PlayerPetVisit;
            // ペットがnullなどのイレギュラー対応
            if (ppv != null)
            {
                // A visited pet takes its model from the pet table by PetId and its name from the
                // visit record, while an owned pet uses its adult master data.
                petData = this.petManager.GetPetTableItem (ppv.PetId);
                // ペットの成体情報からモデルと名前を取る
                petSprite.Pet = petData;
                petName.text = ppv.PetName;

                // 行動内容をセット
                petAction[0].text = this.petManager.GetOtherPetActionName(PetActionId.NadeNade);
                // petAction needs at least three labels, in pat, poke and meal order.
                petAction[1].text = this.petManager.GetOtherPetActionName(PetActionId.PenPen);
                petAction[2].text = this.petManager.GetOtherPetActionName(PetActionId.GiveMeal);
			
            }
        }
        else
        {
            PlayerPet playerPet = this.TargetPet.PlayerPet;
            // ペットがnullなどのイレギュラー対応
            if(playerPet != null)
            {
                // ペットの成体情報からモデルと名前を取る
                petData = playerPet.AdultMasterData;
                this.petSprite.Pet = petData;
                petName.text = playerPet.Name;

                // 行動内容をセット
                petAction[0].text = this.petManager.GetActionName(PetActionId.NadeNade);
                petAction[1].text = this.petManager.GetActionName(PetActionId.PenPen);
                petAction[2].text = this.petManager.GetActionName(PetActionId.GiveMeal);
            }
        }

        //クリーチャー固有の鳴き声
        if(petData != null)
        {
            // The callback is true only while this panel still exists and the loaded container is
            // still the one stored here, so a load from an earlier InitValue call gives false.
            this.crySoundContainer = petData.LoadSEContainer(loadedContainer => 
                this != null && loadedContainer == crySoundContainer
            );
        }
    }

    /// <summary>
    /// アクションを実行する
    /// </summary>
    private IEnumerator ExecuteActon(int actionId)
    {
        // Runs only while the prompt for this same action is still shown; because the prompt is
        // hidden at once, later calls such as extra taps do nothing.
        if(this.actionLabelArea.activeSelf && this.lastActionId == actionId)
        {
            this.touchManager.IsActive = false;
            this.petBoxCollider.enabled = false;
            this.actionLabelArea.SetActive(false);

            // アクション実行時はアクティビティを反映させる
            if(actionId == PetActionId.NadeNade)
            {
                // Patting adds 1 through PetAction5 and poking adds 1 through PetAction6; meals
                // are not counted here.
                LSGameManager.GameContext.Street.PlayerActivities.PetAction5(1);
            }
            else if(actionId == PetActionId.PenPen)
            {
                LSGameManager.GameContext.Street.PlayerActivities.PetAction6(1);
            }

            yield return new UnityEngine.WaitForSeconds(0.5f);
            this.PlayActionAnimation(actionId);

            // 訪問中アクションを送る
            if(!this.TargetPet.IsOwner && this.TargetPet.PlayerPetVisit != null)
            {
                // For a visited pet with a visit record, the action id is sent only after the
                // animation has started.
                APISingletonModel<ActionToOtherPetAPI>.Instance.Call(this.TargetPet.PlayerPetVisit, actionId, result => 
                {
                }, false);
            }
        }
    }

    #region UIイベントハンドラ

    /// <summary>
    /// なでなでボタンを押した時
    /// </summary>
    private void Action1OnClicked()
    {
        if(this.doingAction)
        {
            return;
        }

        // Pressing pat again while its prompt is shown cancels it and clears lastActionId to 0;
        // otherwise pat becomes the selected action. Poke below follows the same toggle.
        if(this.actionLabelArea.activeSelf && this.lastActionId == PetActionId.NadeNade)
        {
            this.touchManager.IsActive = false;
            this.petBoxCollider.enabled = false;
            this.actionLabelArea.SetActive(false);
            this.lastActionId = 0;
        }
        else
        {
            this.lastActionId = PetActionId.NadeNade;
            this.ActionButtonOnClicked(PetActionId.NadeNade);
        }
    }

    /// <summary>
    /// ツンツンボタンを押した時
    /// </summary>
    private void Action2OnClicked()
    {
        if(this.doingAction)
        {
            return;
        }

        if(this.actionLabelArea.activeSelf && this.lastActionId == PetActionId.PenPen)
        {
            this.touchManager.IsActive = false;
            this.petBoxCollider.enabled = false;
            this.actionLabelArea.SetActive(false);
            this.lastActionId = 0;
        }
        else
        {
            this.lastActionId = PetActionId.PenPen;
            this.ActionButtonOnClicked(PetActionId.PenPen);
        }
    }

    /// <summary>
    /// ごはんをあげるボタンを押した時(実装) 
    /// </summary>
    private void Action3OnClicked()
    {
        if(this.doingAction)
        {
            return;
        }

        // 設定されていた場合は次の操作へ行くので、必然的にSEを止める
        this.StopActionSE(PetActionId.NadeNade);
		
        // Any pat or poke prompt is dropped before the meal dialog opens.
        this.touchManager.IsActive = false;
        this.petBoxCollider.enabled = false;
        this.actionLabelArea.SetActive(false);
        this.lastActionId = 0;

        LSPetGiveMealDialog petGiveMealDialog = SE9UIManager.CreateWindow<LSPetGiveMealDialog>();
        if(petGiveMealDialog != null)
        {
            // doingAction stays true until the dialog closes, so pat, poke and Close are ignored
            // meanwhile.
            this.doingAction = true;
            petGiveMealDialog.OnClose += () => 
            {
                this.doingAction = false;
            };
            petGiveMealDialog.IsEggOrLarva = false;
            if(!this.TargetPet.IsOwner && this.TargetPet.PlayerPetVisit != null)
            {
                petGiveMealDialog.SetTargetPetVisitItem(this.TargetPet.PlayerPetVisit);
            }
            SE9UIManager.ShowWindow(petGiveMealDialog);
        }
    }

    /// <summary>
    /// アクション内容表示ボタンを押した時
    /// </summary>
    /// <param name="actionId">アクションID</param>
    private void ActionButtonOnClicked(int actionId)
    {
        Localization local = Localization.instance;

        // 初期化
        this.petClickCount = 0;

        // ペットのツンツンしてくる回数を決める
        System.Random rnd = new System.Random();
        this.penpenExecutCount = rnd.Next(PET_TUNTUN_LOWER_COUNT, PET_TUNTUN_UPPER_COUNT + 1);

        // アクション内容の文字列生成
        this.actionLabelArea.SetActive(true);
        petBoxCollider.enabled = true;
        string message = "";
        PetAction petAction = LSGameManager.GameContext.PetActions.Get(actionId);

        if(actionId == PetActionId.NadeNade)
        {
			
            // Patting turns the touch manager on, while poking turns it off and completes through
            // the taps counted in OnPetClicked.
            this.touchManager.IsActive = true;
            message = string.Format (local.Get("Pet_Action_Pusike1"), petAction.Name);
        }
        else if(actionId == PetActionId.PenPen)
        {
            this.touchManager.IsActive = false;
            message = string.Format (local.Get("Pet_Action_Pusike2"), petAction.Name);
        }

        // For an id other than pat or poke, the label is set to an empty message.
        this.actionLabel.text = message;
    }
    #endregion

    /// <summary>
    /// あげるボタンの演出を再生する
    /// 状態遷移の処理を見やすくするため
    /// アイテムIDから演出を変えられる
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public IEnumerator StartGiveMealAnimation(int itemId)
    {		
        this.PlayActionSE(PetActionId.GiveMeal);
        // The meal sound plays one second before the meal animation.
        yield return new UnityEngine.WaitForSeconds(1f);
        this.PlayActionAnimation(PetActionId.GiveMeal);
    }
	
    /// <summary>
    /// 処理の最後に必ず呼ぶ
    /// </summary>
    public void PlayActionAnimation(int actionId)
    {
        // An id other than the three actions keeps the idle tag and the None cry.
        PetAnimationTag animationTag = PetAnimationTag.WaitOnActionUI;
        PetSoundEffectTag effectTag = PetSoundEffectTag.None;	// ペットの動作に応じたサウンドエフェクト
        PetCrySoundTag cryTagNo = PetCrySoundTag.None;					// ペットの動作に応じた鳴き声

        if(actionId == PetActionId.NadeNade)
        {
            animationTag = PetAnimationTag.AdultActionKochoKocho;
            cryTagNo = PetCrySoundTag.KochoKocho;
        }
        else if(actionId == PetActionId.PenPen)
        {
            animationTag = PetAnimationTag.AdultActionPenPen;
            cryTagNo = PetCrySoundTag.PenPen;
        }
        else if(actionId == PetActionId.GiveMeal)
        {
            animationTag = PetAnimationTag.AdultActionItem;
            cryTagNo = PetCrySoundTag.Feed;
        }
		
        this.petSprite.PlayOneTime(animationTag, (pet) => 
        {
            // アイドルアニメーションを再生
            this.petSprite.AnimationTag = PetAnimationTag.WaitOnActionUI;
            // ループ再生
            this.petSprite.SetPlayCount(0);
        });

        // The cry plays only when InitValue stored a cry container for the pet; otherwise the
        // animation runs silent.
        if(this.crySoundContainer != null)
        {
            this.crySoundContainer.Play((int)cryTagNo);
        }
    }

    /// <summary>
    /// アクションの効果音を再生する
    /// なでなでを開始する
    /// </summary>
    /// <param name="actionId">アクションID</param>
    public void PlayActionSE(int actionId)
    {
        PetSoundEffectTag seTag = PetSoundEffectTag.None;	// ペットの動作に応じたサウンドエフェクト

        // Patting starts a looping sound that runs until StopActionSE, while poking and feeding
        // play one-shot sounds.
        if(actionId == PetActionId.NadeNade)
        {
            seTag = PetSoundEffectTag.NadeNade;
            PetUtility.LoopPlaySE(seTag);
        }
        else if(actionId == PetActionId.PenPen)
        {
            seTag = PetSoundEffectTag.PenPen;
            PetUtility.PlaySE(seTag);
        }
        else if(actionId == PetActionId.GiveMeal)
        {
            seTag = PetSoundEffectTag.FeedToAdult;
            PetUtility.PlaySE(seTag);
        }

        PetUtility.PlaySE(seTag);
    }

    /// <summary>
    ///なでなでのSEを止める
    /// </summary>
    /// <param name="actionId">アクションID</param>
    public void StopActionSE(int actionId)
    {
        PetSoundEffectTag seTag = PetSoundEffectTag.None;	// ペットの動作に応じたサウンドエフェクト

        // Only pat has a loop to stop; any other id passes the None tag.
        if(actionId == PetActionId.NadeNade)
        {
            seTag = PetSoundEffectTag.NadeNade;
        }

        PetUtility.StopLoopSE(seTag);
    }

    private void OnPetClicked()
    {
        // Taps count only while the poke prompt is shown. With a target of 4, taps 1 to 3 only
        // play the poke sound, and tap 4 also starts ExecuteActon, which hides the prompt so later
        // taps are ignored.
        if(this.actionLabelArea.activeSelf && this.lastActionId == PetActionId.PenPen)
        {
            this.PlayActionSE(PetActionId.PenPen);
            this.petClickCount++;
            if(this.petClickCount >= this.penpenExecutCount)
            {
                StartCoroutine(this.ExecuteActon(PetActionId.PenPen));
            }
        }
    }
}
