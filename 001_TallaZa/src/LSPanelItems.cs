/*
 * Inventory panel that lists the player's normal items. Favorites come first, then items with
 * gacha tickets by ticket sort number. Selecting an entry shows its details along with sell,
 * sell-many, gift and favorite controls. OnShow moves the LSCloseOverlap and LSHSPCanvasManager
 * components onto this object, reorders canvases, fits the drag area and builds the list. Selling
 * removes the items, adds coins, then refreshes the selected entry or removes it and selects a
 * neighbour. The overlap mask covers the panel while dialogs are open.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;
using TallaZa.Util;
using TallaZa.Data;
using UnityEngine;

public class LSPanelItems : LSBasePanel
{
	private const string FAVORITE_ON_SPRITE_NAME = "Favorite_on";
	private const string FAVORITE_OFF_SPRITE_NAME = "Favorite_off";

	#region internal class
	/// <summary>
	/// Sort order: favorites before non-favorites. For the same master item, or items with the same
	/// or no ticket, the result is equal. Items with a gacha ticket come before items without one,
	/// and two ticketed items follow ascending SortNo. Example: ticket SortNo 3 sorts before SortNo
	/// 7.
	/// </summary>
	class ItemOrderComparer : IComparer<PlayerItem>
	{
		private GachaTicketSet gachaTickets;

		public ItemOrderComparer()
		{
			// The ticket set is captured once, when the comparer is constructed.
			this.gachaTickets = LSGameManager.GameContext.GachaTickets;
		}

		#region IComparer<Item> members

		public int Compare(PlayerItem x, PlayerItem y)
		{
			// IsFavorite is nullable. null and false differ here but neither is true, so they fall
			// through and rank alike.
			if (x.IsFavorite != y.IsFavorite)
			{
				if (x.IsFavorite != null
					&& x.IsFavorite.Value)
				{
					return -1;
				}
				if (y.IsFavorite != null
					&& y.IsFavorite.Value)
				{
					return 1;
				}
			}

			if (object.ReferenceEquals(x.MasterItem, y.MasterItem))
			{
				return 0;
			}
			if (x == null)
			{
				return -1;
			}
			if (y == null)
			{
				return 1;
			}

			var xTicket = gachaTickets.FindByItemId(x.MasterItem.Id);
			var yTicket = gachaTickets.FindByItemId(y.MasterItem.Id);
			// When neither item has a ticket, both lookups give null and ReferenceEquals returns
			// 0.
			if (object.ReferenceEquals(xTicket, yTicket))
			{
				return 0;
			}
			if (xTicket != null
				&& yTicket != null)
			{
				return xTicket.SortNo.CompareTo(yTicket.SortNo);
			}
			else if (xTicket != null)
			{
				return -1;
			}
			return 1;
		}

		#endregion
	}
	#endregion


	#region field
	/// <summary>
	/// draggablePanelのScrollView領域の左上隅となるTransform。
	/// 領域の概ね確定できるよう、最終ゲーム画面の座標系で指定して下さい。
	/// </summary>
	public Transform draggableTopLeft;

	/// <summary>
	/// draggablePanelのScrollView領域の右下隅となるTransform。
	/// 領域の概ね確定できるよう、最終ゲーム画面の座標系で指定して下さい。
	/// </summary>
	public Transform draggableBottomRight;

	public GameObject detailsAreaContents;

	public LSUILabel detailsAreaNameLabel;
	public LSUILabel detailsAreaPriceLabel;
	public LSUILabel datailsAreaItemQuantity;
	public UISprite detailsAreaSprite;

	public GameObject sellButton;

	public GameObject sellALotButton;

	public GameObject giftButton;

	public UISprite favoriteSprite;

	private LSItemsListView lsItemsListView;

	private LSCloseOverlap lsCloseOverlap;

	private LSItemsListViewItem selectedListViewItem;

	/// <summary>
	/// null when no entry is selected.
	/// </summary>
	private PlayerItem SelectedPlayerItem
	{
		get
		{
			return selectedListViewItem == null ? null : selectedListViewItem.PlayerItem;
		}
	}

	/// <summary>
	/// Each Awake overwrites this with the latest panel.
	/// </summary>
	public static LSPanelItems Instance
	{
		get;
		private set;
	}

	#endregion


	#region protected method

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	protected override IEnumerator OnShow()
	{
		#region preprocess

		// LSCloseOverlapコンポーネントを特定
		lsCloseOverlap = GetComponentInParent<LSCloseOverlap>();
		// 子GameObjectからLSCloseOverlapを削除して
		// LSPanelItemsコンポーネントを継承するGameObjectにアタッチし直す
		if (lsCloseOverlap && lsCloseOverlap.gameObject != gameObject)
		{
			Destroy(lsCloseOverlap);
		}
		// A component already on this object is kept, because a destroyed one is removed only at
		// end of frame and AddMissingComponent would still return it.
		lsCloseOverlap = NGUITools.AddMissingComponent<LSCloseOverlap>(gameObject);

		// LSHSPCanvasManagerコンポーネントを特定
		LSHSPCanvasManager hspCanvasManager = GetComponentInParent<LSHSPCanvasManager>();
		// 子Canvasの下にいるGameObjectからLSHSPCanvasManagerを削除して
		// LSPanelItemsコンポーネントを継承するGameObjectにアタッチし直す
		if (hspCanvasManager)
		{
			// The parent's manager gets its window-close coroutine started before this object
			// takes over the component.
			hspCanvasManager.StartCoroutine(hspCanvasManager.OnWindowClose());
			if (hspCanvasManager.gameObject != gameObject)
			{
				Destroy(hspCanvasManager);
			}
		}
		hspCanvasManager = NGUITools.AddMissingComponent<LSHSPCanvasManager>(gameObject);

		// The window-open coroutine completes before the layout and list are built.
		yield return StartCoroutine(hspCanvasManager.OnWindowOpen());

		// 持ち物パネルの配置を、コインなどの一部のタブ以外のパネルをセットで
		// パネル開閉させているものよりも前に表示されるように修正。
		// Open状態になっているLSPanelItemsコンポーネントを作る場合に
		// LSCloseOverlapが無いとRuntimeError発生したため。
		foreach (var uiCanvas in UIManager.Instance.controller.uiCanvasList.ToArray())
		{
			var panel = uiCanvas.GetComponentInChildren<LSPanelItems>();

			if (panel != null)
			{
				UIManager.Instance.uiCanvasList.MoveBefore(
					LSPanelHelper.GetPanelType(panel.name),
					PanelType.ItemsListPanel);
			}
		}
		#endregion


		// ドラッグ可能余白の調整
		LSDragListHelper.SnapAnchorToTargetCenter(
			GetComponent<UIPanel>(),
			topLeft: draggableTopLeft,
			bottomRight: draggableBottomRight);

		// Built before the base show runs, so the list and details exist when the panel appears.
		PanelSetting();

		yield return StartCoroutine(base.OnShow());
	}

	#endregion


	/// <summary>
	/// Rebuilds the list in comparer order. It skips items with zero quantity, items still
	/// generating and items that are not of the normal kind. The first item added becomes the
	/// selection. With no items left, the details area is hidden.
	/// </summary>
	private void PanelSetting()
	{
		selectedListViewItem = null;
		lsItemsListView = SE9UIManager.CreateListView<LSItemsListView>();
		lsItemsListView.TopLeft = draggableTopLeft;
		lsItemsListView.BottomRight = draggableBottomRight;
		lsItemsListView.onSelect += OnItemSelected;
		// UpdateSelectedListViewItem reads and deletes entries through relationalListView.
		relationalListView = lsItemsListView;

		var allItems = LSGameManager.GameContext.Street.PlayerItems.GetAllItems(false, false, false);
		foreach (var pi in allItems.OrderBy(x => x, new ItemOrderComparer()))
		{
			if (pi.Quantity <= 0)
			{
				continue;
			}

			if (pi.Status == player_items_status.GeneratingItem)
			{
				continue;
			}

			// アイテム以外の種類のものはItemsPanel上に一覧表示しない。
			if (pi.MasterItem.ItemKind != (int)item_kind_type.Normal)
			{
				continue;
			}

			var settings = new System.Collections.Hashtable();
			settings.Add("PlayerItem", pi);
			var listItem = lsItemsListView.AddItem(settings);
			if (selectedListViewItem == null)
			{
				selectedListViewItem = listItem as LSItemsListViewItem;
			}
		}

		ShowItemDetail(SelectedPlayerItem);
	}


	# region public method

	public void ShowItemDetail(PlayerItem item = null)
	{
		if (item != null)
		{
			detailsAreaContents.SetActive(true);
			var mi = item.MasterItem;
			detailsAreaNameLabel.text = mi.Name;
			detailsAreaPriceLabel.text = mi.SellingPrice.ToString();
			datailsAreaItemQuantity.text = item.Quantity.ToString();
			if (mi.Sprite != null)
			{
				detailsAreaSprite.atlas = mi.Sprite.Atlas;
				detailsAreaSprite.spriteName = mi.Sprite.Name;
				detailsAreaSprite.alpha = 1.0f;
				detailsAreaSprite.MakePixelPerfect();
			}
			bool isSellable = IsSellable(item);
			bool isPresentable = IsPresentable(item);
			sellButton.SetActive(isSellable);
			// Selling many needs at least two items. For example, a quantity of 1 shows only the
			// single Sell button.
			sellALotButton.SetActive(isSellable && (item.Quantity >= 2));
			giftButton.SetActive(isPresentable);
			// The favorite icon follows the current selection, and null counts as off.
			if (SelectedPlayerItem.IsFavorite == null
				|| !SelectedPlayerItem.IsFavorite.Value)
			{
				favoriteSprite.spriteName = FAVORITE_OFF_SPRITE_NAME;
			}
			else
			{
				favoriteSprite.spriteName = FAVORITE_ON_SPRITE_NAME;
			}
			favoriteSprite.MakePixelPerfect();
		}
		else
		{
			detailsAreaContents.SetActive(false);
		}
	}

	private bool IsSellable(PlayerItem item)
	{
		Item mi = item.MasterItem;
		// A selling price of 0 makes an item unsellable.
		if (mi.SellingPrice == 0 || item.Quantity <= 0)
		{
			return false;
		}
		return true;
	}

	private bool IsPresentable(PlayerItem item)
	{
		Item mi = item.MasterItem;
		if (!mi.IsPresentable || item.Quantity <= 0)
		{
			return false;
		}
		return true;
	}

	private void OnItemSelected(SE9UIListViewItem sender, System.Collections.Hashtable settings)
	{
		selectedListViewItem = sender as LSItemsListViewItem;
		ShowItemDetail(SelectedPlayerItem);
	}

	/// <summary>
	/// Call after the selected item's quantity changes, with a selection present. Example: removing
	/// index 4 from five entries leaves four, so newIndex = Math.Min(4, 3) = 3 selects the new last
	/// entry.
	/// </summary>
	public void UpdateSelectedListViewItem()
	{
		var pi = SelectedPlayerItem;
		if (0 < pi.Quantity)
		{
			selectedListViewItem.ApplySettings();
			ShowItemDetail(pi);
		}
		else
		{
			var items = relationalListView.Items;
			var index = items.IndexOf(selectedListViewItem);
			relationalListView.DeleteItem(selectedListViewItem);
			selectedListViewItem = null;
			if (0 < items.Count)
			{
				var newIndex = Math.Min(index, items.Count - 1);
				selectedListViewItem = items[newIndex] as LSItemsListViewItem;
			}
			ShowItemDetail(SelectedPlayerItem);
		}
	}

	public void OnGiftButtonClick()
	{
		// The mask is hidden again either on the guest path or when the friend dialog closes.
		lsCloseOverlap.ShowMask();

		var hspManager = SE9Singleton<LSHSPManager>.Instance;
		hspManager.RequestMappingToLineAccount(() =>
		{
			// The present dialog opens only for a non-guest login after the mapping request's
			// callback.
			if (!hspManager.LoggedInAsGuest)
			{
				var pi = SelectedPlayerItem;
				var item = pi.MasterItem;

				var dialog = SE9UIManager.CreateWindow<LSFriendListMiniDialog>(string.Empty);

				dialog.DialogSettings(LSFriendListMiniDialog.DialogType.Present, item);
				dialog.OnClose = () =>
				{
					lsCloseOverlap.HideMask();
				};
				SE9UIManager.ShowWindow(dialog);
			}
			else
			{
				lsCloseOverlap.HideMask();
			}
		});
	}

	public void OnSellButtonClick()
	{
		ConfirmAndSell(SelectedPlayerItem, 1);
	}

	void OnSellALotButtonClick()
	{
		// 確認ダイアログを作成
		var dialog = SE9UIManager.CreateWindow<LSSellALotItemDialog>(string.Empty);
		dialog.SetDialog(SelectedPlayerItem);
		// The mask stays up until the sell-many dialog closes.
		lsCloseOverlap.ShowMask();
		dialog.OnClose = () =>
		{
			lsCloseOverlap.HideMask();
		};
		SE9UIManager.ShowWindow(dialog);
	}

	public void ConfirmAndSell(PlayerItem playerItem, int n)
	{
		// 確認ダイアログを作成
		Item masterItem = playerItem.MasterItem;
		// Total price for n items. For example, price 30 and n 4 give 120 coins.
		int sellingPrice = masterItem.SellingPrice * n;
		string message;
		// The message with a count is used only when more than one item is sold.
		if (n > 1)
		{
			message = string.Format(Localization.instance.Get("Items_NannkoUrukedoIi"), masterItem.Name, n, "[COIN]", sellingPrice);
		}
		else
		{
			message = string.Format(Localization.instance.Get("Items_UruKedoIi"), masterItem.Name, "[COIN]", sellingPrice);
		}
		var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty);
		dialog.SetTitle(Localization.instance.Get("Items_ItemUru"));
		dialog.SetMessage(message,
			masterItem.Sprite != null ? masterItem.Sprite.Atlas : null,
			masterItem.Sprite != null ? masterItem.Sprite.Name : null);
		dialog.OnOkClick = delegate (GameObject sender)
			{
				var context = LSGameManager.GameContext;
				var street = context.Street;
				// Items are removed, then coins are added, then the activity is recorded. The list
				// refresh runs only if the panel still exists and is active when the dialog
				// confirms.
				street.PlayerItems.DecrementItem(masterItem.Id, n, PlayerHadItemUsedType.Sale);
				street.Player.AddCoin(sellingPrice, "SELL_ITEM_" + masterItem.Id);
				street.PlayerActivities.SellMaterial(masterItem.Id, 1);
				if (!SE9UnityTools.IsDestroyed(this)
					&& isActiveAndEnabled)
				{
					UpdateSelectedListViewItem();
					lsCloseOverlap.HideMask();
				}
			};
		// The mask is shown now and again when the dialog finishes showing, and it is hidden on
		// close.
		lsCloseOverlap.ShowMask();
		dialog.OnClose = () => lsCloseOverlap.HideMask();
		dialog.OnShowFinished = lsCloseOverlap.ShowMask;
		SE9UIManager.ShowWindow(dialog);
	}

	#endregion

	#region Panel Common Methods

	//持ち物パネルはStreetシーンで使用されることを前提とした作りだったように見受けられるため、
	//Streetシーンから別のシーンで使える作りに再構成する中で、
	//明示的に必要と判明したメソッドのみを、Close時の状態整理として抽出。
	public override void Close()
	{
		base.Close();
		// The status bar depth is reverted after the base close.
		StatusBarBringToBack();
	}

	private void StatusBarBringToFront()
	{
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		LSStatusBarController.Instance.BringToFront(
			cam.depth + 0.5f	// 音量スライダーが-0.5しか下げずにも関わらず、確認ダイアログと同じ深度に押し下げてしまうためにこの値は設定必須。
			);
	}

	private void StatusBarBringToBack()
	{
		LSStatusBarController.Instance.RevertDepth();
	}

	/// <summary>
	/// Toggles the favorite flag, with null treated as off. It updates the icon and the list entry,
	/// then re-sorts the grid.
	/// </summary>
	void OnFavoriteButtonClicked()
	{
		bool isFavorite;
		if (SelectedPlayerItem.IsFavorite == null
			|| !SelectedPlayerItem.IsFavorite.Value)
		{
			isFavorite = true;
		}
		else
		{
			isFavorite = false;
		}
		SelectedPlayerItem.IsFavorite = isFavorite;
		if (!isFavorite)
		{
			favoriteSprite.spriteName = FAVORITE_OFF_SPRITE_NAME;
		}
		else
		{
			favoriteSprite.spriteName = FAVORITE_ON_SPRITE_NAME;
		}
		favoriteSprite.MakePixelPerfect();

		selectedListViewItem.ChangeFavoriteState(isFavorite);
		Reposition();
	}

	#endregion

	/// <summary>
	/// Lays out the grid children in comparer order, row by row, and keeps each child's z. Example:
	/// with maxPerLine 4, the fifth child lands at x = offsetX, y = -cellHeight + offsetY. A
	/// maxPerLine of 0 keeps every child on one row.
	/// </summary>
	private void Reposition()
	{
		UIGrid uiGrid = lsItemsListView.grid;
		Transform trans = uiGrid.transform;
		int xCount = 0;
		int yCount = 0;
		List<Transform> transformList = new List<Transform>();
		for (int childCount = 0; childCount < trans.childCount; childCount++)
		{
			var child = trans.GetChild(childCount);
			if (child)
			{
				// Inactive children are skipped only when the grid hides inactive children.
				if ((!uiGrid.hideInactive) || NGUITools.GetActive(child.gameObject))
				{
					transformList.Add(child);
				}
			}
		}

		foreach (var child in transformList.OrderBy(
			item => item.GetComponent<LSItemsListViewItem>().PlayerItem,
			new ItemOrderComparer()))
		{
			if ((!NGUITools.GetActive(child.gameObject)) && uiGrid.hideInactive) continue;
			float z = child.localPosition.z;
			child.localPosition = new UnityEngine.Vector3(uiGrid.cellWidth * (float)(xCount) + uiGrid.offsetX, (-uiGrid.cellHeight) * (float)(yCount) + uiGrid.offsetY, z);
			if (++xCount >= uiGrid.maxPerLine && uiGrid.maxPerLine > 0)
			{
				xCount = 0;
				yCount++;
			}
		}
	}
}
