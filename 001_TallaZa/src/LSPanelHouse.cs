/*
 * Side panel for a house building. It shows the house's level stars, its bonus percentage and one
 * face-and-level slot per resident, and it chooses which upgrade controls are visible. Show
 * subscribes to each resident's LevelRaised event and Hide removes the same handler, so a resident
 * level-up rebuilds the slots and upgrade controls while the panel is open. DisplaySettings runs
 * the same refresh when the panel is displayed. The resident click handlers start a coroutine that
 * stops scrolling and moves the camera to the resident in that slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;


public class LSPanelHouse : LSRightPanelBase
{
    /// <summary>
    /// Both the x and y scale of every shown resident face are set to this value, so the range
    /// keeps a face at or below scale 1 on those axes.
    /// </summary>
    [Range(0, 1)]
    public float sizeReduction;

    /// <summary>
    /// Resident slots set in the inspector; the array length fixes how many residents the panel can
    /// show at once.
    /// </summary>
    public SerializedResidentPairInfo[] pairs;

    /// <summary>
    /// Copied from pairs.Length in Start; GetHouseResidents uses it to stop filling slots and to
    /// hide the unused ones.
    /// </summary>
    private int maxResidents;

    private LSUILabel percentLabel;

    public GameObject upgradeButton;
    public GameObject levelChangeButton;

    public UpgradeInfoController upgradeInfoController;

    private LSScrollManager scrollManager;
    private CharacterObjectManager characterObjectManager;

    /// <summary>
    /// Filled in Start from the three Star children under LVBox; PanelSettings assumes exactly
    /// three stars.
    /// </summary>
    private UISprite[] levelStarArray = new UISprite[3];

    /// <summary>
    /// Last list read by GetHouseResidents; the camera coroutine indexes it by slot number, so slot
    /// i shows residents[i].
    /// </summary>
    private List<PlayerCharacter> residents = new List<PlayerCharacter>();

    public override void Start()
    {
        scrollManager = SE9Singleton<LSScrollManager>.Instance;
        characterObjectManager = CharacterObjectManager.Instance;

        id = LSPanelHelper.GetId(PanelType.HousePanel);
        LSPanelController.Instance.RegisterPanel(id, this);

        maxResidents = pairs.Length;

        base.Start();

        percentLabel = transform.Find("PercentLabel").GetComponent<LSUILabel>();
        for (int i = 0; i < 3; i++)
        {
            // Star children are named Star1 to Star3, so index i looks up Star{i+1}.
            levelStarArray[i] = transform.Find(string.Format("LVBox/Star{0}", i + 1)).GetComponent<UISprite>();
        }
    }

    protected override void UpgradeClick(GameObject sender)
    {
        base.UpgradeClick(sender);
    }

    public override void Show(GameObject go)
    {
        base.Show(go);

        // The handler is added to the residents present now; Hide removes it from the residents it
        // finds then, so Show and Hide must be paired or a resident raises the handler twice.
        PlayerHouseBuilding house = controller.PlayerBuildingData as PlayerHouseBuilding;
        foreach (var resident in house.GetResidents())
        {
            resident.LevelRaised += OnResidentLevelUp;
        }
    }

    /// <summary>
    /// The optional parameter lets DisplaySettings call this as a plain refresh; the character
    /// argument is ignored and every slot and the upgrade controls are rebuilt.
    /// </summary>
    private void OnResidentLevelUp(PlayerCharacter character = null)
    {
        GetHouseResidents();

        PlayerHouseBuilding building = controller.PlayerBuildingData as PlayerHouseBuilding;
        UpgradeComponentsSetting(building);
    }

    protected override void PanelSettings()
    {
        base.PanelSettings();

        if (controller == null)
        {
            return;
        }

        PlayerHouseBuilding building = controller.PlayerBuildingData as PlayerHouseBuilding;

        int nowLevel = building.Level;
        int maxLevel = building.MaxLevel;
        // Stars past MaxLevel are hidden, and the rest are on below the current level and off from
        // it. Example: MaxLevel 2, Level 1 gives star 1 on, star 2 off, star 3 hidden.
        for (int i = 0; i < 3; i++)
        {
            if (i < maxLevel)
            {
                levelStarArray[i].enabled = true;
            }
            else
            {
                levelStarArray[i].enabled = false;
                continue;
            }

            if (i < nowLevel)
            {
                levelStarArray[i].spriteName = ON_LEVEL_STAR_SPRITE;
            }
            else
            {
                levelStarArray[i].spriteName = OFF_LEVEL_STAR_SPRITE;
            }
        }

        upgradeInfoController.Initialize();

        UpgradeComponentsSetting(building);

        // A null bonus shows as +0％.
        int bonusPercent = SE9Utility.Instance.ConverNullableInteger(building.Bonus_percent, 0);
        percentLabel.text = string.Format("+{0}％", bonusPercent);
    }

    /// <summary>
    /// Three states: if the residents meet the level condition, only the upgrade button shows;
    /// otherwise, if a next level exists, the info panel shows how many residents meet its required
    /// level out of all residents; otherwise the house is at its last level and the level-change
    /// button appears only above level 1.
    /// </summary>
    private void UpgradeComponentsSetting(PlayerHouseBuilding playerHouseBuilding)
    {
        if (playerHouseBuilding.IsResidentLevelConditionClear())
        {
            upgradeButton.SetActive(true);
            levelChangeButton.SetActive(false);
            upgradeInfoController.gameObject.SetActive(false);

        }
        else
        {
            upgradeButton.SetActive(false);
            LevelBuilding levelBuilding = playerHouseBuilding.NextLevelData;

            if (levelBuilding != null)
            {
                levelChangeButton.SetActive(false);
                upgradeInfoController.gameObject.SetActive(true);
                int condition = levelBuilding.RequiredResidentLevel;
                upgradeInfoController.SetInfo(playerHouseBuilding.GetResidentNumClearLevelCondition(),
                    playerHouseBuilding.GetResidents().Count(), condition);
            }
            else
            {
                upgradeInfoController.gameObject.SetActive(false);
                levelChangeButton.SetActive(playerHouseBuilding.Level > 1);
            }
        }
    }

    protected override void DisplaySettings(UIPanelAlpha uiPanelAlpha)
    {
        base.DisplaySettings(uiPanelAlpha);

        if (controller == null)
        {
            return;
        }

        OnResidentLevelUp();
    }

    private void GetHouseResidents()
    {
        PlayerHouseBuilding building = controller.PlayerBuildingData as PlayerHouseBuilding;
        residents = building.GetResidents().ToList();

        // Residents fill slots in order until the slots run out, and the rest are hidden. Example:
        // three slots and two residents fill slots 0 and 1 and hide slot 2; four residents fill
        // all three and the fourth is not shown.
        if (residents.Count > 0)
        {
            int i = 0;
            foreach (PlayerCharacter resident in residents)
            {
                pairs[i].gameObject.SetActive(true);
                // 住民のレベルを表示
                DisplayResidentLevel(i, resident);

                // 住民の顔を表示
                DisplayResidentHead(i, resident);

                // The pre-increment counts the slot just filled, so i ends as the number of filled
                // slots, which is where hiding starts.
                if (++i == maxResidents)
                {
                    break;
                }
            }

            for (int j = i; j < maxResidents; j++)
            {
                HideResidentObject(j);
            }
        }
        else
        {
            // notificate no residents in the house
            PanelLog("No residents in the house", true);

            for (int i = 0; i < maxResidents; i++)
            {
                HideResidentObject(i);
            }
        }
    }

    private void DisplayResidentLevel(int slot, PlayerCharacter table)
    {
        pairs[slot].label.text = "Lv" + table.Level;
    }

    private void DisplayResidentHead(int slot, PlayerCharacter resident)
    {
        CharacterSprite residentImage = pairs[slot].head;

        residentImage.SetModel(resident);

        SetResidentTransform(pairs[slot].head.transform);

        pairs[slot].head.gameObject.SetActive(true);
    }

    private void HideResidentObject(int slot)
    {
        // The label is cleared as well, so a hidden slot keeps no old level text.
        pairs[slot].label.text = string.Empty;
        pairs[slot].gameObject.SetActive(false);
    }

    private void SetResidentTransform(Transform t)
    {
        // Only x and y are replaced; z keeps its current value.
        Vector3 localScale = t.localScale;
        localScale.x = sizeReduction;
        localScale.y = sizeReduction;
        t.localScale = localScale;
    }

    public override void Hide()
    {
        base.Hide();

        PlayerHouseBuilding house = controller.PlayerBuildingData as PlayerHouseBuilding;
        foreach (var resident in house.GetResidents())
        {
            resident.LevelRaised -= OnResidentLevelUp;
        }
    }

    public override void AddBackgroundLayer()
    {
        base.AddBackgroundLayer();
    }

    public override LSPanel GetPanelComponent()
    {
        return base.GetPanelComponent();
    }

    /// <summary>
    /// Finds every resident of this building on the active street by building id and, for each one
    /// below the next level's required resident level, adds experience until its level passes that
    /// requirement. Residents already at or above it are left alone, and at the last level nothing
    /// happens.
    /// </summary>
    public override void CheatLevelUp()
    {
        StreetContext currentStreet = LSGameManager.GameContext.ActiveStreet;

        // 指定した家に住んでいるキャラクターを取り出す
        EntityLookupResult<PlayerCharacter> residents =
                currentStreet.PlayerCharacters.FindAllByPlayerBuildingId(Controller.PlayerBuildingData.Id);

        LevelBuilding updateData = Controller.PlayerBuildingData.NextLevelData;
        if (updateData == null)
        {
            return;
        }

        int requireMaxLevel = updateData.RequiredResidentLevel;

        // 居住者のキャラクターを取り出す
        foreach (PlayerCharacter character in residents)
        {
            // 居住者のレベルが必要レベル未満ならレベルを上げる
            if (character.Level < requireMaxLevel)
            {
                // The loop runs while the level is at or below the requirement and adds the
                // next-level experience on each pass; with a requirement of 5, a resident at level
                // 3 keeps gaining until its level is above 5.
                while (character.Level <= requireMaxLevel)
                {
                    character.AddExperience(character.ExperienceForNextLevel);
                }
            }
        }
    }

    /// <summary> 指定した住民の前までカメラ移動するコルーチン </summary>
    private IEnumerator MoveCameraInFrontOfResident(int id)
    {
        // A null entry ends the coroutine without moving the camera.
        if (residents[id] == null)
        {
            yield break;
        }

        // The running scroll and any earlier camera move are stopped first, so they do not act
        // against the new move.
        scrollManager.StopScroll();
        scrollManager.CancelMoveCameraCoroutine();

        yield return scrollManager.MoveCameraInFrontOf(characterObjectManager.Get(residents[id]).transform);
    }

    #region callbacks

    /// <summary> 住民1の顔をクリック時の処理 </summary>
    private void OnResident1Clicked()
    {
        // The slot number is used as an index into residents, in the order GetHouseResidents
        // filled the slots.
        StartCoroutine(MoveCameraInFrontOfResident(0));
    }

    /// <summary> 住民2の顔をクリック時の処理 </summary>
    private void OnResident2Clicked()
    {
        StartCoroutine(MoveCameraInFrontOfResident(1));
    }

    /// <summary> 住民3の顔をクリック時の処理 </summary>
    private void OnResident3Clicked()
    {
        StartCoroutine(MoveCameraInFrontOfResident(2));
    }
    #endregion
}

/// <summary> インスペクタで編集する用の住民情報 </summary>
[System.Serializable]
public class SerializedResidentPairInfo
{
    public GameObject gameObject;
    public LSUILabel label;
    public CharacterSprite head;
}
