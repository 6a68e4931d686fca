/*
 * Chooses each next movement aim for one resident: going home, visiting a building, strolling
 * inside an allowed section range, or a ResidentGoingBushToDieAim when the resident must have a
 * home but has none. Start resolves the resident model and the carnival singleton, places the
 * object at a random x inside the movable range and subscribes to carnival changes; OnDestroy
 * removes that subscription. It overrides the base controller's DecideMovingAim and GetSpeedType
 * hooks. When a carnival opens, the current aim is reset, a new aim is reserved, and a Skip
 * animation plays. Two counters of actions and shopping trips since the last trip home carry state
 * from one DecideMovingAim call to the next.
 */
using System;
using UnityEngine;

/// <summary>
/// 住人の移動コントローラクラス。
/// </summary>
[RequireComponent(typeof(ResidentSprite))]
[RequireComponent(typeof(ResidentObjectCore))]
[RequireComponent(typeof(ResidentShopper))]
public class ResidentMove : CharacterMoveControllerBase
{
    private PlayerCharacter playerResident;
    private Carnival carnival;
    /// <summary>
    /// Aims decided since the last trip home; at 5 the resident goes home unless a carnival is
    /// open.
    /// </summary>
    private int countActionOutOfHome;
    /// <summary>
    /// Building visits since the last trip home, checked against the limit from
    /// ChooseNextVistTarget only when shopping from budget.
    /// </summary>
    private int countShoppingOutOfHome; // for Carnival
    /// <summary>
    /// The map minimum, raised to the home's left section minus MovableRange for a resident with a
    /// home. Example: map minimum 0, LeftSection 10, range 3 gives max(0, 7) = 7.
    /// </summary>
    public int MinMovableSection
    {
        get
        {
            var manager = LSSectionManager.Instance;

            var min = manager.MinimumSectionNumber;

            // 家有り＆キャラ住民だったら動くれる範囲を設定する
            if (playerResident != null && playerResident.Home != null)
            {
                min = Mathf.Max(min, playerResident.Home.LeftSection - playerResident.MovableRange);
            }

            return min;
        }
    }
    /// <summary>
    /// Mirror of MinMovableSection: the map maximum, lowered to RightSection plus MovableRange,
    /// e.g. map maximum 40, RightSection 12, range 3 gives 15.
    /// </summary>
    public int MaxMovableSection
    {
        get
        {
            var manager = LSSectionManager.Instance;

            var max = manager.MaxSectionNumber;

            // 家有り＆キャラ住民だったら動くれる範囲を設定する
            if (playerResident != null && playerResident.Home != null)
            {
                max = Mathf.Min(max, playerResident.Home.RightSection + playerResident.MovableRange);
            }

            return max;
        }
    }
    /// <summary>
    /// Finds the resident's game object through CharacterObjectManager, then reads its component; a
    /// missing object gives null.
    /// </summary>
    public static ResidentMove Get(PlayerCharacter resident)
    {
        var residentObject = CharacterObjectManager.Instance.Get(resident);
        return Get(residentObject);
    }
    public static ResidentMove Get(GameObject residentObject)
    {
        if (residentObject == null)
            return null;
        return residentObject.GetComponent<ResidentMove>();
    }
    protected override void Awake()
    {
        base.Awake();
        // The sprite starts hidden; LateUpdate updates its visibility on each frame after that.
        sprite.SetVisibility(false);
    }
    protected override System.Collections.IEnumerator Start()
    {
        var cm = CharacterObjectManager.Instance;
        playerResident = cm.GetModel<PlayerCharacter>(gameObject);
        carnival = Carnival.Instance;
        // The handler is removed in OnDestroy, so the singleton does not go on calling a destroyed
        // resident.
        carnival.OnCarnivalStateChanged += OnCarnivalStateChanged;

        // 初期表示位置を決める
        float section_max = LSMoveObjectUtil.ConvertSectionNumberToXPosition(MaxMovableSection);
        float section_min = LSMoveObjectUtil.ConvertSectionNumberToXPosition(MinMovableSection);

        Vector3 localPos = transform.localPosition;
        localPos.x = UnityEngine.Random.Range(section_min, section_max);
        transform.localPosition = localPos;

        RegisterToVisibilityNotifier();

        return base.Start();
    }

    protected override void LateUpdate()
    {
        UpdateSpriteVisibility();
    }

    /// <summary>
    /// 住人視点で行動を決める。
    /// </summary>
    /// <returns></returns>
    protected override CharacterMovingAim DecideMovingAim()
    {
        // The aim from before this decision; it is read below to pass the last visited building to
        // ChooseNextVistTarget.
        CharacterMovingAim aim = this.aim;

        if (playerResident == null)
        {
            Debug.LogError("playerResident null");
            return null;
        }

        // 改修しなくてはいけない住民
        if (playerResident.CanBeHomeLess == false && playerResident.Home == null)
        {
            return new ResidentGoingBushToDieAim(playerResident);
        }

        // 家に帰る
        if (playerResident.Home != null && playerResident.Home.BuildingObject != null &&
            5 <= countActionOutOfHome &&
            playerResident.Home != null &&
            Carnival.Instance.IsCarnivalOpen == false)
        {
            // カーニバル中以外で家へ帰るタイミングが来たら家へ帰る
            countActionOutOfHome = countShoppingOutOfHome = 0;
            return new ResidentGoingHomeAim(playerResident);
        }

        // 行動回数を更新
        countActionOutOfHome++;

        // お買い物へ行くかどうかを決める
        var isNeedToAccessShop = false;
        var isConsideringBudget = false;
        // Checked in order: a carnival, then a guest scene, then budget. Only the budget path sets
        // isConsideringBudget, so the trip limit applies only to that path.
        if (Carnival.Instance.IsCarnivalOpen == true)
        {
            // カーニバル中はお金に関係無く買い物する
            isNeedToAccessShop = true;
        }
        else if (LSGameManager.IsPlayerScene == false)
        {
            // ゲスト滞在中：アクセス
            isNeedToAccessShop = true;
        }
        else if (playerResident.Budget > 0)
        {
            // お財布が空じゃなかったら買い物する
            isNeedToAccessShop = true;
            isConsideringBudget = true;
        }

        // 建物へ行く
        if (isNeedToAccessShop == true)
        {
            // 次の行き先を取得
            PlayerBuilding prevTarget = null;
            if (aim is ResidentVisitToBuildingAim)
            {
                prevTarget = ((ResidentVisitToBuildingAim)aim).Target;
            }
            int maxCountOutOfHome;
            var target = playerResident.ChooseNextVistTarget(LSGameManager.CurrentScene, prevTarget, out maxCountOutOfHome);
            // Example: with maxCountOutOfHome 3 and three visits already made, target becomes null
            // and the resident strolls instead.
            if (isConsideringBudget == true && maxCountOutOfHome <= countShoppingOutOfHome)
            {
                // 連続で家の外に出すぎた場合は寝る
                target = null;
            }

            // 行き先が見つかった場合、建物へ行く移動指針を作成して返す（建物が配置されている場合）
            if (target != null && target.BuildingObject != null)
            {
                countShoppingOutOfHome++;
                return new ResidentVisitToBuildingAim(playerResident, target, false);
            }
        }

        // 建物へ行けなかった場合はブラブラ歩く
        return new ResidentStrollingToSpecifiedPointAim(
            playerResident,
            UnityEngine.Random.Range(MinMovableSection + 0.5f,
                                     MaxMovableSection - 0.5f),
            Lane.lane0);
    }

    /// <summary>
    /// 移動指針がダッシュを要求していたら走る
    /// </summary>
    /// <returns></returns>
    protected override CharacterMoveControllerBase.SpeedType GetSpeedType()
    {
        // Dash whenever the aim asks for it; otherwise Normal.
        if (aim.RequiresDash) {
            return CharacterMoveControllerBase.SpeedType.Dash;
        }

        return CharacterMoveControllerBase.SpeedType.Normal;
    }

    // カーニバルの開始・終了を通知
    private void OnCarnivalStateChanged(bool open)
    {
        // 住人活性化
        if (open && gameObject != null && gameObject.activeInHierarchy)
        {
            // The current aim is reset before a new aim, decided while the carnival is open, is
            // reserved.
            ResetAim();

            ReserveNextAim(DecideMovingAim());

            // 一回だけ踊る
            StartCoroutine(
                sprite.PlayAnimationAndWaitUntil(
                    CharacterMotionType.Skip,
                    () => { return carnival == null || !carnival.IsCarnivalOpen; },
                    true));
        }
    }

    /// <summary>
    /// Raised only through RaiseOnRestAtHome, which passes this resident's object.
    /// </summary>
    public event System.Action<GameObject> OnRestAtHome;

    protected void OnDestroy()
    {
        if (carnival != null)
        {
            carnival.OnCarnivalStateChanged -= OnCarnivalStateChanged;
        }
    }

    public void RaiseOnRestAtHome()
    {
        if (OnRestAtHome != null)
        {
            OnRestAtHome(gameObject);
        }
    }

	/// <summary>
	/// Stops this resident's walking for an event. The request is made at once, so the resident
	/// stays put from the next frame; Release the returned lock when the event ends.
	/// </summary>
	public Interrupter Lock(InterruptablePriority priority)
	{
		var interrupter = CreateInterrupter();
		interrupter.AcquireLock();
		return interrupter;
	}

	/// <summary>
	/// Plays the character's own voice for unique characters and a random voice for others. Does
	/// nothing until Start has set playerResident.
	/// </summary>
	void OnClick(){
		if (playerResident != null) {
			if (playerResident is PlayerUniqueCharacterTableItem) {
				var playerUCItem = (PlayerUniqueCharacterTableItem)playerResident;
				SoundManager.Instance.PlayNpcVoice(playerUCItem.CharacterId, 0.15f);
			} else {
				SoundManager.Instance.PlayRandomVoice();
			}
		}
	}
}
