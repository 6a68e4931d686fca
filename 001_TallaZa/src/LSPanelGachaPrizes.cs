/*
 * Dialog that lists gacha prizes and shows a rotating card for the collection-item buildings of
 * the current street, along with each building's level-1 required items. Awake stores the instance
 * and fetches the building list. OnShow starts PanelSetting without waiting for it; PanelSetting
 * builds the list view one frame later and shows the first card. Each arrow click moves to the
 * next card and wraps back to the first after the last one.
 */
using EVVEVEX;
using System.Collections.Generic;
using System.Collections;
using TallaZa.Data;
using UnityEngine;

public partial class LSPanelGachaPrizes : SE9UIDialog
{
	/// <summary>
	/// Paths looked up under this dialog's transform in PanelSetting.
	/// </summary>
	private const string LIST_VIEW_ITEM_NAME = "LSGachaPrizesListViewItem";
	private const string DRAGGABLE_TOP_LEFT = "Offset/ItemsArea/ItemsAreaBackground/TopLeft";
	private const string DRAGGABLE_BOTTOM_RIGHT = "Offset/ItemsArea/ItemsAreaBackground/BottomRight";

	public static LSPanelGachaPrizes Instance
	{
		get;
		private set;
	}

	public UIAtlas rabbitCoinAtlas;
	/// <summary>
	/// One slot object for each required item. Each card hides all slots, then fills and activates
	/// them in order.
	/// </summary>
	public GameObject[] requiredItems;

	// 建造物リスト
	[SerializeField]
	private UISprite collectionItemImage;
	[SerializeField]
	private LSUILabel buildingName;
	[SerializeField]
	private LSUILabel explanation;
	[SerializeField]
	private UIGrid requiredItemsParent;

	private Dictionary<int, Item> itemsTableDictionary;
	private LSGachaPrizesListViewItem listViewItem;
	private List<Building> collectionItemList;
	/// <summary>
	/// Index of the card to show next. It goes up after each card is shown, so it points one past
	/// the card on screen.
	/// </summary>
	private int currentCollectionItemIndex;

	// 重なり防止バナー
	private LSCloseOverlap closeOverlap;
	private System.Action closeOverlapOldAction;

	protected override void Awake ()
	{
		base.Awake ();

		Instance = this;

		var gc = LSGameManager.GameContext;
		// Fetched once, when the dialog wakes.
		this.collectionItemList = gc.Buildings.GetCollectionItemBuildings (gc.Street);
	}

	protected override IEnumerator OnShow ()
	{
		// Not yielded, so the panel setup runs while the base show goes on.
		StartCoroutine (PanelSetting ());

		yield return StartCoroutine (base.OnShow ());
	}

	private IEnumerator PanelSetting ()
	{
		// Waits one frame before finding the drag bounds and building the list view.
		yield return null;

		Transform TopLeft = transform.Find (DRAGGABLE_TOP_LEFT);
		Transform bottomRight = transform.Find (DRAGGABLE_BOTTOM_RIGHT);

		LSGachaPrizesListView listView = SE9UIManager.CreateListView<LSGachaPrizesListView>();

		listView.TopLeft = TopLeft;
		listView.BottomRight = bottomRight;

		listView.LoadListViewItem (LIST_VIEW_ITEM_NAME);

		// Adds a single item with null data.
		listView.AddItem (null, true, null);

		relationalListView = listView;
		ShowRelational();

		ShowNextCollectionItem ();
	}

	private void ShowNextCollectionItem ()
	{
		// Clears every field first, so an empty or null building list leaves a blank card.
		this.collectionItemImage.spriteName = string.Empty;
		this.buildingName.text = string.Empty;
		this.explanation.text = string.Empty;
		foreach (var item in this.requiredItems)
		{
			item.SetActive (false);
		}

		if (this.collectionItemList == null || this.collectionItemList.Count == 0)
		{
			return;
		}

		// Wraps around: with three buildings the index goes 0, 1, 2 and then back to 0.
		if (this.currentCollectionItemIndex > this.collectionItemList.Count - 1)
		{
			this.currentCollectionItemIndex = 0;
		}

		Building collectionBuiling = this.collectionItemList [this.currentCollectionItemIndex];
		collectionBuiling.LoadShopMenuImageSpriteTo (this.collectionItemImage);
		this.collectionItemImage.MakePixelPerfect ();
		this.buildingName.text = collectionBuiling.Name;
		this.explanation.text = collectionBuiling.Summary;

		var requiredItems = collectionBuiling.GetRequiredItemListFromLevel (1);

		int i = 0;
		foreach (var requiredItem in requiredItems)
		{
			// Each requirement takes the next slot by index, so a building's level-1 requirements
			// must not outnumber the slots in requiredItems.
			var item = this.requiredItems [i];
			var icon = item.transform.Find ("Icon_Base").GetComponent <UISprite> ();
			var haveText = item.transform.Find ("Text_Base").GetComponent <LSUILabel> ();
			// The three rabbit coin kinds take a fixed sprite from rabbitCoinAtlas; any other item
			// uses its own sprite atlas and name.
			switch ((items_id)requiredItem.ItemId)
			{
			case items_id.RabbitCoinBlue:
				icon.atlas = this.rabbitCoinAtlas;
				icon.spriteName = "coin_3_03_mini";
				break;
			case items_id.RabbitCoinRed:
				icon.atlas = this.rabbitCoinAtlas;
				icon.spriteName = "coin_2_03_mini";
				break;
			case items_id.RabbitCoinYellow:
				icon.atlas = this.rabbitCoinAtlas;
				icon.spriteName = "coin_1_03_mini";
				break;
			default:
				icon.atlas = requiredItem.Item.Sprite.Atlas;
				icon.spriteName = requiredItem.Item.Sprite.Name;
				break;
			}
			// 必要な素材の数が表示される
			haveText.text = requiredItem.Quantity.ToString ();
			item.SetActive (true);
			i++;
		}
		// Asks the grid to lay itself out again, since the set of active slots has changed.
		this.requiredItemsParent.repositionNow = true;
		this.currentCollectionItemIndex++;
	}

	private void OnCollectionItemAreaArrowClick ()
	{
		this.ShowNextCollectionItem ();
	}
}
