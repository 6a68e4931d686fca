/*
 * A base panel for a building reached through a PinController, which Show stores and which drives
 * the name label, the left and right move buttons and the utility button. When the building is
 * generating an item, Show hides this panel and opens the GenerateItemTime panel instead, unless
 * this panel is of that type. The move buttons look for the nearest pin in the current scene by
 * LeftSection and move the camera to its center. Their visibility uses the same searches the click
 * handlers call. Subclasses override PanelSettings and build on Start, Show and Hide.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZaInterface;

public class LSPanelPin : LSPanel
{
	/// <summary>
	/// Set by Show and read by subclasses; when Show gets a null object, the previously stored
	/// controller is kept.
	/// </summary>
	protected PinController controller;
	public LSUILabel nameLabel;

	public GameObject leftMoveButton;
	public GameObject rightMoveButton;

	public GameObject notEnoughLabelObject;

	public GameObject utilityButton;

	public LSPanelPin()
	{
	}

	public PinController Controller
	{
		get
		{
			return this.controller;
		}
	}

	public override void Start()
	{
		this.type = PanelType.Pin;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(this.id, this);
		this.uiPanelAlpha = base.GetComponent<UIPanelAlpha>();
		// Zeroes the alpha, applies it at once and refreshes the UIPanel during Start.
		this.HideWithDelay();
		this.uiPanelAlpha.UpdateImmediately();
		base.GetComponent<UIPanel>().Refresh();
	}

	protected void HideWithDelay()
	{
		this.uiPanelAlpha.alpha = 0f;
	}

	public override void Show(GameObject go = null)
	{
		bool isPlayerScene = LSGameManager.IsPlayerScene;
		if (go != null)
		{
			this.controller = go.GetComponent<PinController>();
		}
		PlayerBuilding playerBuildingData = this.controller.playerBuildingData;
		// The type check stops a panel of type GenerateItemTime from redirecting to itself.
		if (this.type != PanelType.GenerateItemTime && playerBuildingData.IsGeneratingItem())
		{
			this.Hide();
			IPanel panelWithId = LSPanelController.Instance.GetPanelWithId(LSPanelHelper.GetId(PanelType.GenerateItemTime));
			panelWithId.Show(go);
			return;
		}
		else
		{
			this.PanelSettings();
			// The base receives null instead of the pin object.
			base.Show(null);
			if (this.utilityButton != null)
			{
				this.utilityButton.SetActive(isPlayerScene);
				if (isPlayerScene)
				{
					// Added only in the player scene; Hide removes it again.
					UIEventListener.Get(this.utilityButton).onClick += OnUtilityClick;
				}
			}
		}
		this.uiPanelAlpha.UpdateImmediately();
		MoveButtonChangeVisible();
	}

	public override void Hide()
	{
		if (this.utilityButton != null)
		{
			UIEventListener.Get(this.utilityButton).onClick -= OnUtilityClick;
		}
		base.Hide();
	}
	
	protected virtual void PanelSettings()
	{
		if(this.nameLabel != null && this.controller != null) 
		{
			this.nameLabel.text = this.controller.PlayerBuildingData.Name;
		}
	}

	private void OnUtilityClick(GameObject sender)
	{
		LSPanelController instance = LSPanelController.Instance;
		// The flag is set before the utility panel is shown for this building's game object.
		instance.IsBuildingUtilityPanelEnabled = true;
		string id = LSPanelHelper.GetId(PanelType.LSPanelBuildingUtility);
		IPanel panelWithId = instance.GetPanelWithId(id);
		panelWithId.Show(controller.gameObject);
	}

	/// <summary>
	/// Sorts pins by LeftSection in ascending order, skips those outside the current scene, and
	/// returns the center X of the first one strictly to the right. For example, with sections 2, 5
	/// and 9 and a current section of 5, it returns the center of 9; from 9, it returns null.
	/// </summary>
	private float? GetNextMovePosition(int leftSection)
	{
		List<PlayerBuilding> playerBuildings
			= LSGameManager.GameContext.ActiveStreet.PlayerBuildings
			.GetAllPins(false)
			.OrderBy(b => b.LeftSection)
			.ToList();
	
		foreach (var b in playerBuildings) 
		{
			if (b.SceneId != LSGameManager.CurrentScene)
			{
				continue;
			}

			if (b.LeftSection > leftSection) 
			{
				var positionX
					= LSMoveObjectUtil.ConvertSectionCenterPositionX(b.LeftSection, b.Width);
				return positionX;
			}
		}

		return null;
	}

	/// <summary>
	/// leftSection より左側にある候補のPlayerBuildingを探して、そのセンター位置を返す。
	/// 見つからなかった場合はnullを返す。
	/// </summary>
	/// <returns>The previous menu position.</returns>
	private float? GetPreviousMovePosition(int leftSection)
	{
		List<PlayerBuilding> playerBuildings = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllPins(false)
			.OrderByDescending(b => b.LeftSection)
			.ToList();
		foreach (PlayerBuilding playerBuilding in playerBuildings)
		{
			if (playerBuilding.SceneId != LSGameManager.CurrentScene)
			{
				continue;
			}
			// Strictly less, so a pin with the same LeftSection is never a target; in descending
			// order 9, 5, 2, starting from 5 gives 2.
			if (playerBuilding.LeftSection < leftSection)
			{
				float positionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(playerBuilding.LeftSection, playerBuilding.Width);
				return positionX;
			}
		}
		return null;
	}

	/// <summary>
	/// Each arrow is shown only if a neighbour exists on its side. The not-enough label appears
	/// only in the player scene and only when neither neighbour exists.
	/// </summary>
	public void MoveButtonChangeVisible()
	{
		PlayerBuilding playerBuildingData
			= this.controller.PlayerBuildingData;

		bool visibleLeftButton;
		{
			float? nullable
				= GetPreviousMovePosition(playerBuildingData.LeftSection);
			visibleLeftButton = nullable != null;
		}
		if(this.leftMoveButton != null) 
		{
			this.leftMoveButton.SetActive(visibleLeftButton);
		}

		bool visibleRightButton;
		{
			float? nullable
				= GetNextMovePosition(playerBuildingData.LeftSection);
			visibleRightButton = nullable != null;
		}
		if(this.rightMoveButton != null) 
		{
			this.rightMoveButton.SetActive(visibleRightButton);
		}
		
		if (this.notEnoughLabelObject != null) {
			bool isPlayerScene = LSGameManager.IsPlayerScene;
			if(isPlayerScene) 
			{
				this.notEnoughLabelObject.SetActive(!visibleLeftButton && !visibleRightButton);
			}
			else
			{
				this.notEnoughLabelObject.SetActive(false);
			}
		}
	}

	private void LeftMoveButtonOcClicked()
	{
		// The PinMove activity is recorded before the camera target is looked up.
		LSGameManager.GameContext.Street.PlayerActivities.PinMove();
		PlayerBuilding playerBuilding
			= this.controller.PlayerBuildingData;

		float? nullable
			= this.GetPreviousMovePosition(playerBuilding.LeftSection);

		// 左側に釘がない時にはボタンが非活性化するので，
		// ここでforceしない

		this.MoveCamera(nullable.Value);

		this.Hide();
	}

	private void RightMoveButtonOcClicked()
	{
		LSGameManager.GameContext.Street.PlayerActivities.PinMove();
		PlayerBuilding playerBuilding
			= this.controller.PlayerBuildingData;

		float? nullable
			= this.GetNextMovePosition(playerBuilding.LeftSection);

		// 右側に釘がない時にはボタンが非活性化するので，
		// ここでforceしない

		this.MoveCamera(nullable.Value);

		this.Hide();
	}

	private void MoveCamera(float localPositionX)
	{
		LSScrollManager scrollManager = SE9Singleton<LSScrollManager>.Instance;

		scrollManager.StopScroll();
		scrollManager.CancelMoveCameraCoroutine();
		// Any running scroll and camera move are stopped first, and the new move runs as a
		// coroutine started on this panel.
		base.StartCoroutine(scrollManager.MoveCameraPositionInFrontOf(localPositionX));
	}

	/// <summary>
	/// Empty here, so subclasses can override it.
	/// </summary>
	public virtual void CheatLevelUp()
	{
	}
}
