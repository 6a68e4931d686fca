/*
 * Option panel shown over a tapped building, offering move, flip, insert, range selection, put in
 * warehouse, sell and detail actions. Show binds the panel to the building's IBuildingController
 * and subscribes the click handler of each button that is present. Hide removes the same handlers
 * and clears the target, so each Show must be paired with one Hide. UpdateComponentActive works
 * out which buttons are enabled, and it runs only when the panel's alpha fade finishes near full
 * opacity. Most actions start a BuildingManager mode and then dismiss the panel, while warehouse
 * and sell first ask for confirmation in a dialog.
 */
using TallaZa.Data;
using UnityEngine;
using TallaZaInterface;

public class LSPanelBuildingUtility : LSPanel
{	
	public LSUILabel nameLabel;

	public UIImageButton rangeSelectionButton;
	public UIImageButton insertButton;
	public UIImageButton moveButton;
	public UIImageButton flipButton;
	public UIImageButton trashButton;
	public UIImageButton warehouseButton;

	public GameObject warehouseComponent;
	public SE9UIGrid controlsGrid;
	public GameObject detailButton;

	private BuildingManager buildingManager;

	/// <summary>
	/// Set by Show and reset to null by Hide; UpdateComponentActive returns early while it is null.
	/// </summary>
	public IBuildingController TargetBuildingController
	{
		get;
		private set;
	}

	public override void Start()
	{
		type = PanelType.LSPanelBuildingUtility;
		
		id = LSPanelHelper.GetId(type);

		LSPanelController.Instance.RegisterPanel(id, this);
		
		uiPanelAlpha = GetComponent<UIPanelAlpha>();

		HideWithDelay ();
		uiPanelAlpha.UpdateImmediately();
		// The callback fires on every finished alpha update, but only a fade that ends fully
		// opaque refreshes the buttons.
		uiPanelAlpha.OnFinishUpdateAlpha = (_) => {
			// visibleとchildrenをtweenによるアニメーション
		 	// サイズに柔軟性を持たせるため、uiの透明度が1の状態にしてから処理
			if(uiPanelAlpha.alpha > 0.99f)
			{
				UpdateComponentActive();
			}
		};
		// 直後にボタン位置を正しく表示するため
		GetComponent<UIPanel>().Refresh();
	}

	protected void HideWithDelay()
	{
		uiPanelAlpha.alpha = 0;
	}

	public override void Show(GameObject go = null)
	{
		buildingManager = BuildingManager.Instance;

		// If the tapped object has no IBuildingController, the panel logs a warning and returns
		// before base.Show, so no handlers are subscribed.
		TargetBuildingController = (IBuildingController)go.GetComponent (typeof(IBuildingController));
		if (TargetBuildingController == null) {
			Debug.LogWarning ("BuildingController missing!");
			return;
		}

		base.Show (go);

		// 1
		if(rangeSelectionButton != null)
		{
			UIEventListener.Get (rangeSelectionButton.gameObject).onClick += OnRangeSelectionClick;
		}

		// 2
		if(insertButton != null)
		{
			UIEventListener.Get (insertButton.gameObject).onClick += OnInsertClick;
		}

		// 3
		if(moveButton != null)
		{
			UIEventListener.Get (moveButton.gameObject).onClick += OnMoveClick;
		}

		// 4
		if(flipButton != null)
		{
			UIEventListener.Get (flipButton.gameObject).onClick += OnFlipClick;
		}
 
		// 5
		if (warehouseButton != null)
		{
			UIEventListener.Get (warehouseButton.gameObject).onClick += OnWarehouseClick;
		}

		// 6
		if(trashButton != null)
		{
			UIEventListener.Get (trashButton.gameObject).onClick += OnTrashClick;
		}

		// 7
		if(detailButton != null)
		{
			UIEventListener.Get (detailButton).onClick += OnDetailClick;
		}

		// name label
		nameLabel.text = TargetBuildingController.PlayerBuilding.Name;

		// カメラがクリックされた方向にスライドする処理 @note DisplaySettingsから参照
		if(LSGameManager.CurrentScene == scenes_id.Warehouse) {
			// In the warehouse scene the camera slides to the building and its put-to-warehouse
			// icon is updated with true; Hide calls the same method with false.
			SE9Singleton<LSScrollManager>.Instance.MoveCameraInFrontOf(go.transform, false);

			// ボタン->倉庫ボタンを押して開かれた場合はすぐ隠してしまう必要があるため
			((BuildingController)TargetBuildingController).UpdatePutWarehouseIcon(true);
		}


		uiPanelAlpha.UpdateImmediately();
		// 直後にボタン位置を正しく表示するため
		GetComponent<UIPanel>().Refresh();
		// 小さいビルを連続タップで瞬時に開いた場合にオプションが2度開く不具合への対策
		LSPanelController.Instance.LastBuildingUtilityPanelOpenedAt = Time.time;

		TargetBuildingController.OnSidePanelShow();
	}

	public override void Hide()
	{
		// Each removal mirrors a subscription in Show; leaving one out would stack a second
		// handler on the next Show.
		if(rangeSelectionButton != null)
		{
			UIEventListener.Get (rangeSelectionButton.gameObject).onClick -= OnRangeSelectionClick;
		}
		if(insertButton != null)
		{
			UIEventListener.Get (insertButton.gameObject).onClick -= OnInsertClick;
		}
		if(moveButton != null)
		{
			UIEventListener.Get (moveButton.gameObject).onClick -= OnMoveClick;
		}
		if(flipButton != null)
		{
			UIEventListener.Get (flipButton.gameObject).onClick -= OnFlipClick;
		}
		if (warehouseButton != null)
		{
			UIEventListener.Get (warehouseButton.gameObject).onClick -= OnWarehouseClick;
		}
		if(trashButton != null)
		{
			UIEventListener.Get (trashButton.gameObject).onClick -= OnTrashClick;
		}
		// 7
		if(detailButton != null)
		{
			UIEventListener.Get (detailButton).onClick -= OnDetailClick;
		}

		if(LSGameManager.CurrentScene == scenes_id.Warehouse) {
			
			var controller = this.TargetBuildingController as BuildingController;
			if(controller != null) {
				controller.UpdatePutWarehouseIcon(false);
			}
		}

		TargetBuildingController.OnSidePanelHide();
	
		buildingManager = null;
		TargetBuildingController = null;

		base.Hide();
	}

	private void UpdateComponentActive()
	{
		if(TargetBuildingController == null)
		{
			return;
		}
		var globalContext = LSGameManager.GameContext;
		var playerBuilding = TargetBuildingController.PlayerBuilding;
		var currentScene = LSGameManager.CurrentScene;

		// Move, flip and insert each need both the matching mode interface on the controller and
		// AllowsMove; range selection is always off for Pin lanes.
		bool isAllowMove = playerBuilding.AllowsMove;

		moveButton.isEnabled = ((TargetBuildingController is IBuildingMoveModeTarget) && isAllowMove);
		flipButton.isEnabled = ((TargetBuildingController is IBuildingReplaceModeTarget) && isAllowMove);
		insertButton.isEnabled = ((TargetBuildingController is IBuildingInsertModeTarget) && isAllowMove);
		rangeSelectionButton.isEnabled = playerBuilding.LaneType == BuildingLaneType.Pin ? false : isAllowMove;

		// The warehouse button group is shown only when the active street has a warehouse door.
		// The button is enabled only in the loft, for a droppable Building-lane building whose
		// type WarehouseManager accepts.
		if(HasDoorToWarehouse())
		{
			warehouseButton.isEnabled = ((currentScene == scenes_id.Loft) && 
			                             playerBuilding.IsDroppable && 
			                             playerBuilding.LaneType == BuildingLaneType.Building &&
			                             WarehouseManager.CanPutType(playerBuilding));

			warehouseComponent.SetActive (true);
		}
		else
		{
			warehouseComponent.SetActive (false);
		}

		// Selling is blocked for buildings that are not droppable, and inside the warehouse scene
		// when the balance settings forbid selling there; Road and Wallpaper lanes get no detail
		// button.
		trashButton.isEnabled = (currentScene == scenes_id.Warehouse && !globalContext.BalanceSettings.SellableInWarehouse) || (!playerBuilding.IsDroppable ) ? false : true;
		detailButton.SetActive ((playerBuilding.LaneType == BuildingLaneType.Road || playerBuilding.LaneType == BuildingLaneType.Wallpaper) ? false : true);

		// Images are refreshed after the isEnabled changes, and the grid is told to reposition
		// because the warehouse group and the detail button may have been shown or hidden.
		moveButton.UpdateImage ();
		flipButton.UpdateImage ();
		insertButton.UpdateImage ();
		rangeSelectionButton.UpdateImage ();
		trashButton.UpdateImage ();
		warehouseButton.UpdateImage ();

		controlsGrid.repositionNow = true;
	}

	private bool HasDoorToWarehouse()
	{
		var streetContext = LSGameManager.GameContext.ActiveStreet;

		return streetContext.PlayerBuildings.Has(buildings_id.WarehouseDoor, false, false, false);
	}

	
	// Buttons

	protected void OnMoveClick(GameObject sender)
	{
		// If the target lacks the move interface, the mode is not started and the panel stays
		// open.
		if (! (TargetBuildingController is IBuildingMoveModeTarget))
		{
			Debug.LogWarning(TargetBuildingController + "not supports MoveMode");
			return;
		}
		
		buildingManager.StartMoveMode((IBuildingMoveModeTarget)TargetBuildingController, false);
		LSPanelController.Instance.DismissCurrent();
	}

	protected void OnFlipClick(GameObject sender)
	{
		if (! (TargetBuildingController is IBuildingReplaceModeTarget))
		{
			Debug.LogWarning(TargetBuildingController + "not supports ReplaceMode");
			return;
		}
		
		buildingManager.StartReplaceMode((IBuildingReplaceModeTarget)TargetBuildingController);
		LSPanelController.Instance.DismissCurrent();
	}

	protected void OnWarehouseClick(GameObject sender)
	{
		// Kept in a local so the OK callback still has this building after Hide sets the property
		// to null.
		var controller = TargetBuildingController;
		var dialog = SE9UIManager.CreateWindow<LSConfirmDialog> (string.Empty, true);

		dialog.SetDialogType(ConfirmDialogType.Normal);

		var l = Localization.instance;
		dialog.SetTitle(l.Get ("Warehouse_ireru"));
		dialog.SetMessage (string.Format (l.Get ("Warehouse_ireru_message"), controller.PlayerBuilding.Name));

		// The building first gets an OnPutToWarehouse message, which it may ignore; then the
		// warehouse manager takes it as a BuildingController.
		dialog.OnOkClick += (GameObject _) => {
			controller.gameObject.SendMessage ("OnPutToWarehouse", SendMessageOptions.DontRequireReceiver);
			SE9Singleton<WarehouseManager>.Instance.PutInBuidlging((BuildingController)controller);
		};

		SE9UIManager.ShowWindow (dialog, false, true);
	}

	protected void OnTrashClick(GameObject sender)
	{
		var controller = TargetBuildingController;
		var playerBldg = controller.PlayerBuilding;

		int sellPrice;
		// This one flag decides the price field, the currency token in the message and how the
		// sale is credited.
		bool soldByCoin = playerBldg.BuildingData.ShouldBeSoldByCoin;
		if (soldByCoin) {
			sellPrice = playerBldg.SellingPrice;
		} else {
			sellPrice = playerBldg.SellingMarblePrice;
		}
		
		var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
		dialog.SetDialogType(ConfirmDialogType.Normal);
		dialog.SetTitle(Localization.instance.Get("BuildingSell_TatemonoUru"));

		string buildingSellCurrency = (soldByCoin == true ? "[COIN]" : "[MARBLE]");
		// Inside the warehouse with selling disabled, the dialog shows a cannot-sell message
		// instead of the price.
		if (LSGameManager.CurrentScene == scenes_id.Warehouse && !LSGameManager.GameContext.BalanceSettings.SellableInWarehouse)
		{
			dialog.SetMessage(Localization.instance.Get("Warehouse_building_urenaiyo"));
		} else {
			dialog.SetMessage(string.Format(Localization.instance.Get("BuildingSell_UrukedoIi"), playerBldg.Name, buildingSellCurrency, sellPrice));
		}

		// On OK the building gets OnSell and the player is credited coins, tagged with the
		// building id, or marbles. The building is then removed from the street's data, its object
		// is removed through BuildingManager, and the sale is logged.
		dialog.OnOkClick += (GameObject _) => {
			controller.gameObject.SendMessage("OnSell", SendMessageOptions.DontRequireReceiver);

			var context = LSGameManager.GameContext;

			if (soldByCoin) {
				context.Player.AddCoin (sellPrice, "SELL_BUILDING_" + playerBldg.BuildingId);
			} else {
				context.Player.AddMarble (sellPrice, PaymentPlaceCode.SELL);
			}

			context.ActiveStreet.PlayerBuildings.RemoveBuilding (controller.PlayerBuilding.Id);
			
			var buildingMgr = BuildingManager.Instance;
			buildingMgr.RemoveBuildingObject(playerBldg.Id);

			APISingletonModel<LogActionAPI>.Instance.LogBuildingSold((buildings_id)playerBldg.BuildingId);
		};

		SE9UIManager.ShowWindow(dialog, false, true);

		// The panel is dismissed right after the dialog opens, without waiting for the answer.
		LSPanelController.Instance.DismissCurrent();
	}

	protected void OnRangeSelectionClick(GameObject sender)
	{
		// Range selection has no interface check; it passes the target's lane type and building
		// data to BuildingManager.
		buildingManager.StartRangeSelectionMode (TargetBuildingController.LaneType, TargetBuildingController.PlayerBuilding);
		LSPanelController.Instance.DismissCurrent();
	}

	protected void OnInsertClick(GameObject sender)
	{
		if (! (TargetBuildingController is IBuildingInsertModeTarget))
		{
			Debug.LogWarning(TargetBuildingController + "not supports MoveMode");
			return;
		}
		
		buildingManager.StartInsertMode((IBuildingInsertModeTarget)TargetBuildingController, false);
		LSPanelController.Instance.DismissCurrent();
	}

	protected void OnDetailClick(GameObject sender)
	{
		var controller = LSPanelController.Instance;
		controller.IsBuildingUtilityPanelEnabled = false; // => hideあり

		// The detail panel is chosen by the panelType of the building's LSPanelEvent component.
		// Without that component a warning is logged and nothing opens, though the utility panel
		// has already been disabled.
		var buildingController = TargetBuildingController.gameObject.GetComponent<LSPanelEvent>();
		if (buildingController == null)
		{
			Debug.LogWarning("Missinb building panel event component.");
			return;
		}

		GameObject targetGo = TargetBuildingController.gameObject;
		string id = LSPanelHelper.GetId(buildingController.panelType);
		IPanel predetailModalPanel = controller.GetPanelWithId(id);
		predetailModalPanel.Show(targetGo);
	}
}
