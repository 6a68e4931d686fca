/*
 * Shows one shop tab as a scrolling list of buildings and resource products. SetListViewItemData
 * must be called before Show. On first use Show creates the list view; on later calls it releases
 * each item's resources and unloads unreferenced asset bundles. It then sorts the data and reuses,
 * adds or deletes list items to match it. SortEntry puts products first and orders buildings by a
 * bit-weighted score; Hide and Destroy release the same resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LSShopScrollContent : LSShopMenuContentBase
{
	private const string LISTVIEWITEM_PREFAB_NAME = "LSShopScrollListViewItem";

	/// <summary>
	/// Score weights for SortEntry. Each one is a separate bit, so a higher criterion outweighs all
	/// lower ones together (16 &gt; 8+4+2+1).
	/// </summary>
	private const int SORT_POINT_RELEASE			= 1 << 4;
	private const int SORT_POINT_RELEASE_LEVEL		= 1 << 3;
	private const int SORT_POINT_HAS_SORT_NO		= 1 << 2;
	private const int SORT_POINT_SORT_NO			= 1 << 1;
	private const int SORT_POINT_ID					= 1 << 0;
	/// <summary>
	/// 1024 is more than the 31 that the other weights can add up to, so this weight overrides them
	/// all.
	/// </summary>
	private const int SORT_POINT_NEGATIVE_SHOP_ORDER= 1 << 10;
	
	public int loadCountPerOneFrame = 5;
	
	public GameObject contentsNoBuildings;

	private LSShopScrollListView listView;
	private Transform topLeft;
	private Transform bottomRight;
	
	private List<IShopListItemDescription> scrollContentDatas;
	
	public override IEnumerator Show()
	{
		if(listView == null)
		{
			listView = SE9UIManager.CreateListView<LSShopScrollListView>();

			listView.LoadListViewItem(LISTVIEWITEM_PREFAB_NAME);
			listView.TopLeft = topLeft;
			listView.BottomRight = bottomRight;
			listView.onSelect += shopMenuMainPanel.OnListViewSelect;
		}
		else
		{
			for(int i = 0; i < listView.Items.Count; ++i)
			{
				LSShopScrollListViewItem item = (LSShopScrollListViewItem)listView.Items[i];
				item.ReleaseResources();				
			}

			SE9Singleton<LSAssetBundleManager>.Instance.UnloadAllWithNoReferences();
		}

		// Hides existing items before base.Show activates the tab.
		ListViewItemsInitialize();

		yield return shopMenuMainPanel.StartCoroutine(base.Show());
		
		if(scrollContentDatas.Count > 0)
		{
			yield return shopMenuMainPanel.StartCoroutine(SetListViewContent());
		}
		else
		{
			ShowMessageThereAreNoBuildings();
		}

		if (listView.checkedCanDrag)
		{
			listView.CheckCanDrag();
		}

		// The user can switch tabs during the yields above, so the tab hides itself if it is no
		// longer the current one.
		if (tabType != shopMenuMainPanel.CurrentTabData.menuType)
		{
			Hide();
		}
	}
	
	public void SetListViewItemData(List<IShopListItemDescription> _scrollContentDatas, Transform _topLeft, Transform _bottomRight)
	{
		scrollContentDatas = _scrollContentDatas;
		topLeft = _topLeft;
		bottomRight = _bottomRight;
	}
	
	private void ListViewItemsInitialize()
	{
		if(null != listView)
		{
			foreach(SE9UIListViewItem item in listView.Items)
			{				
				item.gameObject.SetActive(false);
			}
		}
	}
	
	private IEnumerator SetListViewContent()
	{
		contentsNoBuildings.SetActive(false);

		scrollContentDatas.Sort(SortEntry);

		// Covers both lists. With 3 entries and 5 items, indices 0 to 2 reuse items and 3 and 4
		// delete the extra ones. With 5 entries and 3 items, indices 3 and 4 add new items.
		int loopCount = Math.Max(scrollContentDatas.Count, listView.Items.Count);

		for(int index = 0; index < loopCount; ++index)
		{
			if(scrollContentDatas.Count <= index)
			{
				// Math.Min keeps the index within Items if deleting shrinks the list.
				listView.DeleteItem(listView.Items[Math.Min(index, listView.Items.Count - 1)], true);

				continue;
			}

			LSShopScrollListViewItem listViewItem;

			if(listView.Items.Count <= index)
			{
				// Add
				Hashtable itemData = new Hashtable();
				IShopListItemDescription entry = scrollContentDatas[index];
				itemData.Add("TargetData", entry);
				listViewItem = listView.AddItem(itemData) as LSShopScrollListViewItem;
				listViewItem.NavigationClickEventRegister(parentPanel, "Navigation_Click");
				listViewItem.NavigationActive = false;
			}
			else
			{
				listViewItem = (LSShopScrollListViewItem)listView.Items[index];
				IShopListItemDescription entry = scrollContentDatas[index];
				listViewItem.UpdateSettings(entry);
				listViewItem.gameObject.SetActive(true);
			}
			
			// Three-digit names follow the sorted order.
			listViewItem.name = string.Format("{0:000}", index);
		}
		
		SE9UIManager.ShowListView(listView, true);

		listView.rootForScrollBounds = listView.transform;
		listView.draggableCamera.rootForBounds = listView.transform;
		
		listView.Reposition();

		yield return null;

		listView.AdjustCameraPosition();
		
		Resources.UnloadUnusedAssets();
	}
	
	private void ShowMessageThereAreNoBuildings()
	{
		contentsNoBuildings.SetActive(true);
		
		listView.DeleteAllItems();
	}
		
	/// <summary>
	/// Comparison for List.Sort; a negative result puts a first.
	/// </summary>
	private int SortEntry(IShopListItemDescription a, IShopListItemDescription b)
	{
		ShopListResProductDescription productDescription_A = a as ShopListResProductDescription;
		ShopListResProductDescription productDescription_B = b as ShopListResProductDescription;
		
		// Products sort before buildings, and among themselves by ascending SortNo.
		if(productDescription_A != null && productDescription_B != null)
		{
			return productDescription_A.ResourceProduct.SortNo.CompareTo(productDescription_B.ResourceProduct.SortNo);
		}
		else if(productDescription_A != null)
		{
			// productDescription_B is ShopListBuildingDescription.
			return -1;
		}
		else if(productDescription_B != null)
		{
			// productDescription_A is ShopListBuildingDescription.
			return 1;
		}


		Building building_A = ((ShopListBuildingDescription) a).Building;
		Building building_B = ((ShopListBuildingDescription) b).Building;

		int pointA = 0;
		int pointB = 0;

		// Each building gains bits for being released at the player's level, for a lower release
		// level, for having a SortNo, for a smaller SortNo and for a smaller Id; the higher score
		// sorts first.
		int playerLevel = (int)LSGameManager.GameContext.Player.Level;


		// リリースレベル
		if (building_A.ReleaseLevel <= playerLevel)
		{
			pointA += SORT_POINT_RELEASE;
		}
		// The release-level comparison below is chained to this check and runs only when B is not
		// released at the player's level.
		if (building_B.ReleaseLevel <= playerLevel)
		{
			pointB += SORT_POINT_RELEASE;
		}
		// リリースレベルの高い方が小さい
		else if (building_A.ReleaseLevel < building_B.ReleaseLevel)
		{
			pointA += SORT_POINT_RELEASE_LEVEL;
		}
		else if (building_B.ReleaseLevel < building_A.ReleaseLevel)
		{
			pointB += SORT_POINT_RELEASE_LEVEL;
		}


		// 指定がある
		if (building_A.SortNo != null)
		{
			pointA += SORT_POINT_HAS_SORT_NO;
		}
		if (building_B.SortNo != null)
		{
			pointB += SORT_POINT_HAS_SORT_NO;
		}

		if (building_A.SortNo != null && building_B.SortNo != null)
		{
			// sort_noの値の小さい方が小さい
			if (building_A.SortNo.Value < building_B.SortNo.Value)
			{
				pointA += SORT_POINT_SORT_NO;
			}
			if (building_B.SortNo.Value < building_A.SortNo.Value)
			{
				pointB += SORT_POINT_SORT_NO;
			}
		}


		// idの値の小さい方が小さい
		if (building_A.Id < building_B.Id)
		{
			pointA += SORT_POINT_ID;
		}
		else if (building_B.Id < building_A.Id)
		{
			pointB += SORT_POINT_ID;
		}


		// シークエンス指定
		var orders = LSGameManager.GameContext.BuildingShopOrders;

		// A building for which AchieveOrders returns true loses 1024 points and sorts after every
		// building for which it returns false.
		if (orders.AchieveOrders(building_A.Id))
		{
			pointA -= SORT_POINT_NEGATIVE_SHOP_ORDER;
		}

		if (orders.AchieveOrders(building_B.Id))
		{
			pointB -= SORT_POINT_NEGATIVE_SHOP_ORDER;
		}


		// 小さい方が上
		return pointB - pointA;
	}
	
	/// <summary>
	/// Also releases each item's resources and deactivates the list view.
	/// </summary>
	public override void Hide()
	{
		base.Hide();

		if(null != listView)
		{
			for(int i = 0; i < listView.Items.Count; ++i)
			{
				LSShopScrollListViewItem item = (LSShopScrollListViewItem)listView.Items[i];
				item.ReleaseResources();				
			}
			
			listView.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns the first item whose building has the same Id, or null; product items are skipped.
	/// </summary>
	public SE9UIListViewItem FindBuildingListViewItem(Building building)
	{      
		foreach(SE9UIListViewItem listViewItem in listView.Items)
		{
			ShopListBuildingDescription tmpDescription = ((LSShopScrollListViewItem) listViewItem).TargetDescription as ShopListBuildingDescription;

			if (tmpDescription != null && tmpDescription.Building.Id == building.Id)
			{
				return listViewItem;
			}
		}
      
		return null;
	}
	
	/// <summary>
	/// Dismisses the list view before destroying the tab, then unloads assets that are no longer
	/// referenced.
	/// </summary>
	public override void Destroy()
	{
		if(null != listView)
		{
			SE9UIManager.DismissListview(listView);
		}
		
		base.Destroy();
		
		Resources.UnloadUnusedAssets();
	}
}
