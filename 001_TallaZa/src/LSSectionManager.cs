/*
 * Singleton that manages a scene's horizontal sections. It derives section counts and edge
 * positions from the current PlayerScene's LandX1 and LandX2, runs the land extension purchase
 * flow, and shows pooled masks over chosen sections. OnDialog looks up the requirements for the
 * next expansion and remembers the direction. The marble path passes an
 * LSMarbleSectionExtensionAction to a consumption wizard. The coin path waits for the dialog to
 * close and calls AddSection itself once coins are consumed. Both paths end in SectionAdded, and
 * Awake prepares one SectionMaskDeployer per MaskType.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// このクラスでは、区画アドオンの拡張の実行、区画を区切るための線を表示を行う
/// </summary>
public class LSSectionManager : SE9Singleton<LSSectionManager>
{
    /// <summary>
    /// 1回の拡張で増加するタイル数
    /// </summary>
    public const int EXTENSION_NUMBER = 5;

    /// <summary>
    /// Width of one section in local units; edge positions are count times this value, e.g. 4 right
    /// sections put the right edge at 760.
    /// </summary>
    public const float SECTION_WIDTH = 190f;
	
	public enum MaskType {
		MoveTarget,
		ItemAutoCollectorTarget
	}
	
	[Serializable]
	public class SectionMaskDeployer {
		public GameObject maskPrefab;
		private SE9PrefabObjectPool pool;
		/// <summary>
		/// Masks currently shown, keyed by section number, at most one per section.
		/// </summary>
		private Dictionary<int, GameObject> currentMasks = new Dictionary<int, GameObject>();
		
		public void Initialize()
		{
			pool = SE9PrefabObjectPool.GetPool(this.maskPrefab);
		}
		
		public void DeployMasks(IEnumerable<int> targetSections)
		{
			// create queue from current masks and clear them
			Queue<GameObject> existingMasks =
				new Queue<GameObject>(currentMasks.Values);
			// The map is emptied after its masks are queued, so each call rebuilds the set from
			// the requested sections while still reusing the objects.
			currentMasks.Clear();
			
			// get parent
			Transform parent = LSGameManager.Instance.floor.transform;
			
			// A section number repeated in the input gets only one mask.
			foreach (int maskSection in targetSections) {
				// skip already masked sections
				if (currentMasks.ContainsKey(maskSection))
					continue;
	
				GameObject maskInstance;
				
				// reuse existing mask instances
				if (existingMasks.Count > 0) {
					maskInstance = existingMasks.Dequeue();
				} else {
					maskInstance = (GameObject)pool.Get();
				}
				
				// add to parent
				maskInstance.transform.parent = parent;
					
				// calculate position
				float localPositionX = LSMoveObjectUtil.ConvertSectionNumberToXPosition(maskSection);
				// X comes from the section number. The floor object at that X supplies Y and Z,
				// each shifted by a fixed amount. The mask is then moved right by half a section
				// width.
				GameObject floorObj = SE9Singleton<LSTileGenerator>.Instance.GetFloorObjectFromX(localPositionX);
				float localPositionY, localPositionZ;
				localPositionY = floorObj.transform.localPosition.y + 785;
				localPositionZ = floorObj.transform.localPosition.z - 1;
				
				// setup mask
				maskInstance.transform.localPosition = new Vector3(
						localPositionX + (SECTION_WIDTH / 2),
						localPositionY, localPositionZ);
				maskInstance.transform.localScale = Vector3.one;
				maskInstance.transform.localRotation = Quaternion.Euler(Vector3.zero);
					
				// add to current masks
				currentMasks.Add(maskSection, maskInstance);
			}
			
			// save unused masks
			foreach (GameObject maskInstance in existingMasks) {
				// Masks not needed this time go back to the pool; e.g. with 5 shown and 3
				// requested, 2 are saved.
				pool.Save(maskInstance, true);
			}
		
			{
				// checkbox, FireWorkなど、NGUIを使用するオブジェクトが移動されても
				// 非アクティヴ状態から変わらない場合は、表示がなくなる問題を解決
				var parentPanel = parent.GetComponent<UIPanel>();
				// widgetsAreStatic is cleared only for the Refresh call and then restored, so the
				// panel keeps its own setting afterwards.
				var oldWidgetsAreStatic = parentPanel.widgetsAreStatic;
				parentPanel.widgetsAreStatic = false;
				parentPanel.Refresh();
				parentPanel.widgetsAreStatic = oldWidgetsAreStatic;
			}
		}
		
		/// <summary>
		/// Returns every shown mask to the pool and empties the map, so the next DeployMasks takes
		/// all its masks from the pool.
		/// </summary>
		public void ClearMasks()
		{
			foreach (GameObject maskInstance in currentMasks.Values) {
				pool.Save(maskInstance, true);
			}
			
			currentMasks.Clear();
		}
	}

    /// <summary>
    /// A mask used for actions related to units.
    /// </summary>
	[SerializeField]
    [Tooltip("建物移動時などに各区画に表示するマスク")]
	private SectionMaskDeployer moveTargetSectionMaskDeployer;

    /// <summary>
    /// 区画拡張のタイプ
    /// </summary>
    private SectionListDirection ExtensionDirection;

    /// <summary>
    /// 現在のシーン情報
    /// </summary>
    private PlayerScene currentPlayerScene;
    
    /// <summary>
    /// A mask used to represent target sections of an :class:`ItemAutoCollector`.
    /// </summary>
    [SerializeField]
    [Tooltip("アイテム自動回収機の対象範囲に表示するマスク")]
    private SectionMaskDeployer itemAutoCollectorTargetSectionMaskDeployer;
    
    /// <summary>
    /// An event dispatched when a section is added by the marble extension.
    /// </summary>
    public Action<SectionListDirection> OnAddSection;
    
    /// <summary>
    /// 最大の区画枚数
    /// </summary>
    public int MaxSectionNumber {
        get {
            PlayerScene playerScene = this.GetCurrentPlayerScene();
			// Without a PlayerScene for the current scene, every count derived from this property
			// is 0.
			if (playerScene == null)
				return 0;
			
            return playerScene.LandX2;
        }
    }

    // 右側の枚数
    public int RightSectionCount
    {
        // The right count is LandX2 itself and the left count is the absolute value of LandX1.
        // E.g. LandX1 -3 and LandX2 5 give 3 left, 5 right and AllSectionNumber 8.
        get { return this.MaxSectionNumber; }
    }

    public float RightSectionLocalPositonX
    {
        get { return this.RightSectionCount * SECTION_WIDTH; }
    }

    // 最小の区画枚数(負)
    public int MinimumSectionNumber
    {
        get 
        {
            PlayerScene playerScene = this.GetCurrentPlayerScene();
			if (playerScene == null)
				return 0;
			
            return playerScene.LandX1;
        }
    }

    // 左側の枚数
    public int LeftSectionCount
    {
        get { return Math.Abs(this.MinimumSectionNumber); }
    }

    public float LeftSectionLocalPositonX
    {
        // The left edge is negative: 3 left sections give -570.
        get { return this.LeftSectionCount * -SECTION_WIDTH; }
    }

    /// <summary>
    /// ゲーム全体で使われる区画枚数
    /// </summary>
    public int AllSectionNumber
    {
        get { return this.LeftSectionCount + this.RightSectionCount; }
    }
    
    private PlayerScene NowSceneData
    {
        get { return LSGameManager.GameContext.ActiveStreet.PlayerScenes.NowSceneData; }
    }

    // 一番最初の枚数
    public int InitialSectionCount
    {
        // Starting total from the scene configuration, the baseline that CurrentExpandCount
        // subtracts.
        get
        {
			SceneCompositionData sceneData = LSGameManager.Instance.SceneConfig;
            return sceneData.leftSectionCount + sceneData.rightSectionCount;
        }
    }

    // 現在何回拡張しているか（マーブル・コイン両方）
    public int CurrentExpandCount
    {
        // Integer division by EXTENSION_NUMBER: with 10 initial and 20 current sections, (20 - 10)
        // / 5 gives 2 expansions done.
        get { return (this.LeftSectionCount + this.RightSectionCount - this.InitialSectionCount) / EXTENSION_NUMBER; }
    }
	
	protected override void Awake()
	{
		base.Awake();
		
		// Both deployers need their pools before any SetSectionMasks or ClearSectionMasks call.
		this.moveTargetSectionMaskDeployer.Initialize();
		this.itemAutoCollectorTargetSectionMaskDeployer.Initialize();
	}

    /// <summary>
    /// Called from both payment callbacks. It adds tiles, spawns items, plays the background
    /// animation, extends the river when one exists, and raises OnAddSection. The save runs one
    /// frame later.
    /// </summary>
    public void SectionAdded(SectionListDirection direction)
    {
        SE9Singleton<LSTileGenerator>.Instance.AddTile(direction);

        // 川作る
        SE9Singleton<CanPopItemManager>.Instance.SpawnItemOnAddSection(direction);
        SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
        LSGameManager.BackGroundGenerator.MakimonoTweenAnimation(direction);
        // RiverSizeManager sets Instance in its own Awake, so this is null in scenes that have
        // none.
        if(RiverSizeManager.Instance != null)
        {
            RiverSizeManager.Instance.AddFloor(direction);
        }

        if (this.OnAddSection != null) {
            this.OnAddSection(direction);
        }

	}

    /// <summary>
    /// 区画拡張ダイアログを開く
    /// </summary>
    public void OnDialog(SectionListDirection direction)
    {
        // Stored in a field because the dialog callbacks receive only the dialog, not the
        // direction.
        this.ExtensionDirection = direction;

        // Requirements are looked up for the next expansion number; null here leads to the limit
        // error below.
        ExpandLand land = (LSGameManager.GameContext.ExpandLands.GetRequiredItems(
                LSGameManager.CurrentScene, this.CurrentExpandCount + 1));
        if (land != null)
        {
            // When IsDisplay is false, the unmet conditions' messages are shown instead of the
            // purchase dialog.
            if(land.IsDisplay())
            {
                // コイン使用後に拡張を実行
                LSExpandLandDialog dialog = SE9UIManager.CreateWindow<LSExpandLandDialog>(string.Empty);
                dialog.RequiredMarble = land.RequiredMarble;
                dialog.RequiredCoin = land.RequiredCoin;
                dialog.Show();

                dialog.OnUseMarbleButtonClicked += this.ExpandLandDialogMarbleButtonClicked;
                dialog.OnUseCoinButtonClicked += this.ExpandLandDialogCoinButtonClicked;
                dialog.OnCancelButtonClicked += (LSExpandLandDialog _) => dialog.Close();
            } else {
                string messages = land.DisplayConditionGroupData.GetAllErrorMessage();

                // 拡張出来ない場合、エラーダイヤログを表示
                LSShowDialog.ShowErrorDialog(
                    Localization.instance.Get("ExpandLand_Title"),
                    messages);
            }
        } else {
            // 最大レベルの場合、エラーダイヤログを表示
            LSShowDialog.ShowErrorDialog(
                Localization.instance.Get("ExpandLand_Title"),
                Localization.instance.Get("ExpandLand_LimitError"));
        }
    }

    /// <summary>
    /// The direction is copied into a local before the wizard starts, so its callback uses the
    /// direction chosen now. This callback only calls SectionAdded; AddSection happens in the
    /// action's ExecuteAction.
    /// </summary>
    private void ExpandLandDialogMarbleButtonClicked(LSExpandLandDialog sender)
    {
        sender.Close();
        SectionListDirection direction = ExtensionDirection;
        
        TallaZa.Data.GameContext gameContext = LSGameManager.GameContext;
        LSMarbleSectionExtensionAction extensionAction =
            new LSMarbleSectionExtensionAction(gameContext, sender.RequiredMarble, LSGameManager.CurrentScene, direction);
        
        var wizard = new LSMarbleConsumptionWizard(
            Localization.instance.Get("ExpandLand_Title"),
            string.Format(
                Localization.instance.Get("Common_WoTukaukedoiiKana"),
                "[MARBLE]", sender.RequiredMarble),
            extensionAction);
        wizard.OnMarbleConsumed += delegate(LSMarbleConsumptionWizard _) {
            // 区画を拡張する
            this.SectionAdded(direction);
        };
        wizard.Start();
    }

    private void ExpandLandDialogCoinButtonClicked(LSExpandLandDialog sender)
    {
        // The coin wizard is created in OnClose, which is assigned before Close is called, so it
        // starts only after the dialog closes. The purchase id uses CurrentExpandCount + 1 as read
        // at that moment; e.g. after two expansions the id ends in 3.
        sender.OnClose = delegate {
            var requiredCoins = sender.RequiredCoin;
            var wizard = new LSCoinConsumptionWizard(
                Localization.instance.Get("ExpandLand_Title"),
                string.Format(
                    Localization.instance.Get("Common_WoTukaukedoiiKana"),
                    "[COIN]", requiredCoins),
                requiredCoins, "EXPAND_LAND_" + (this.CurrentExpandCount + 1));
            // On this path the section data is added here, before SectionAdded, using
            // ExtensionDirection as it stands when payment completes.
            wizard.OnCoinConsumed += delegate(LSCoinConsumptionWizard _) {
                // 区画を拡張する
                AddSection(
                    LSGameManager.CurrentScene, this.ExtensionDirection);
                this.SectionAdded(this.ExtensionDirection);
            };
            wizard.Start();
        };
        sender.Close();
    }
    
    /// <summary>
    /// Adds a new section of the specified direction.
    /// </summary>
    /// <param name="sceneId">Scene to add.</param>
    /// <param name="direction">Direction to extend.</param>
    public static void AddSection(scenes_id sceneId, SectionListDirection direction)
    {
        // obtain player scene
        PlayerScene playerScene = LSGameManager.GameContext.ActiveStreet.PlayerScenes.GetItem(sceneId, true);
        // A missing scene is only logged. Otherwise the scene grows by EXTENSION_NUMBER sections
        // on the given side. The method is static, so it needs no manager instance.
        if (playerScene == null) {
            Debug.LogWarning("scene item not found: " + sceneId);
            return;
        }
        
        // add section
        playerScene.ExpandScene(direction, EXTENSION_NUMBER);
    }

    public int GetSceneMinimumSection(scenes_id scenesId)
    {
        // Both this and GetSceneMaxSection return 0 when the scene has no PlayerScene.
        PlayerScene playerScene = this.GetPlayerScene(scenesId);
		if (playerScene != null)
			return playerScene.LandX1;
		return 0;
    }

    public int GetSceneMaxSection(scenes_id scenesId)
    {
        PlayerScene playerScene = this.GetPlayerScene(scenesId);
		if (playerScene != null)
			return playerScene.LandX2;
		return 0;
    }
	
	public void SetSectionMasks(IEnumerable<int> maskSections, MaskType maskType = MaskType.MoveTarget)
	{
		SectionMaskDeployer deployer;
	
		// maskType selects which of the two deployers receives the sections; the two cases cover
		// both enum values.
		switch(maskType) {
		case MaskType.MoveTarget:
			deployer = this.moveTargetSectionMaskDeployer;
			break;
			
		case MaskType.ItemAutoCollectorTarget:
			deployer = this.itemAutoCollectorTargetSectionMaskDeployer;
			break;
			
		default:
			// shouldn't be reached
			throw new ArgumentException();
		}
		
		deployer.DeployMasks(maskSections);
	}
	
	public void ClearSectionMasks(MaskType maskType = MaskType.MoveTarget)
	{
		SectionMaskDeployer deployer;
	
		switch(maskType) {
		case MaskType.MoveTarget:
			deployer = this.moveTargetSectionMaskDeployer;
			break;
			
		case MaskType.ItemAutoCollectorTarget:
			deployer = this.itemAutoCollectorTargetSectionMaskDeployer;
			break;
			
		default:
			// shouldn't be reached
			throw new ArgumentException();
		}
		
		deployer.ClearMasks();
	}
	
	private void OnDestroy()
	{
		// Masks are returned to the pool only when the object is destroyed outside a level load
		// and before the application quits, and only the move-target masks are cleared.
		if (!Application.isLoadingLevel && !LSGameManager.applicationQuit) {
			this.ClearSectionMasks(MaskType.MoveTarget);
		}
	}
    
    /// <summary>
    /// Returns a :class:`PlayerScene` instance of current scene.
    /// </summary>
    /// <returns>
    /// A :class:`PlayerScene` instance of current scene, <c>null</c> if not found.
    /// </returns>
    private PlayerScene GetCurrentPlayerScene()
    {
        return this.GetPlayerScene(LSGameManager.CurrentScene);
    }
    
    /// <summary>
    /// Returns a :class:`PlayerScene` instance of specified scene.
    /// </summary>
    /// <returns>
    /// A :class:`PlayerScene` instance of specified scene, <c>null</c> if not found.
    /// </returns>
    /// <param name="sceneId">Scene that :class:`PlayerScene` instance represents.</param>
    private PlayerScene GetPlayerScene(scenes_id sceneId)
    {
        return LSGameManager.GameContext.ActiveStreet.PlayerScenes.GetItem(sceneId, true);
    }
}
