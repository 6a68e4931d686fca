/*
 * Builds the coin-exchange tab once, in Awake. One content prefab per CoinChangeData entry is
 * parented to the grid, set up with the entry and unitMarble, and then laid out.
 */
using UnityEngine;

public class LSShopExchangeMenuController : LSShopMenuContentBase
{
	public UIGrid grid;
	public GameObject contentPrefab;

	public CoinChangeMenuData coinChangeMenuData;

	protected override void Awake()
	{
		base.Awake();
		
		for (int i = 0; i < coinChangeMenuData.coinChangeDataList.Count; ++i)
		{
			GameObject item = Instantiate(contentPrefab) as GameObject;
			Transform parent = item.transform;
			parent.parent = grid.transform;
			parent.localScale = Vector3.one;
			parent.localPosition = Vector3.zero;
			// Two-digit names keep name order equal to list order, for example Content_02 before
			// Content_10, for the sorted grid.
			item.name = string.Format("Content_{0:00}", i);
			
			CoinChangeData data = coinChangeMenuData.coinChangeDataList[i];
			LSCoinChangeController controller = item.GetComponent<LSCoinChangeController>();
			controller.ApplySettings(data, coinChangeMenuData.unitMarble);
		}
		
		grid.sorted = true;
		grid.Reposition();
	}

}
