using System.Collections;
using System.Linq;
using UnityEngine;
using UniLinq;
using TallaZa.Data;

/// <summary>
/// The stamp shop: lists the items on sale (GachaSeriesShops), each exchanged for its required items; refuses
/// duplicate windows.
/// </summary>
public class LSGachaStampShopListDialog : SE9UIDialog
{
	public Transform topLeft;
	public Transform bottmRight;
	public GameObject noItemArea;
	public LSUILabel goldMarbleLabel;

	LSCloseOverlap closeButton;

	public override bool AllowsDuplicates { get { return false; } }

	#region implemented abstract members of SE9UIDialog

	protected override void Awake() {
		base.Awake ();
	}

	protected override void Update() {
		base.Update();
	}

	protected override IEnumerator OnShow() {
		// The shop's list: the items on sale now, each series' banner before its buildings.
		var listView = SE9UIManager.CreateListView<LSGachaStampShopListView>();
		listView.TopLeft = topLeft;
		listView.BottomRight = bottmRight;
		listView.ParentWindow = this;
		listView.ParentDialog = this;
		this.relationalListView = listView;

		var shops = LSGameManager.GameContext.GachaSeriesShops.Where(shop => shop.IsValid()).OrderBy(shop => shop.SortNo).ToList();
		foreach (var series in shops.GroupBy(shop => shop.GachaSeriesId)) {
			listView.AddItem(series.First(), true, false);
			foreach (var shop in series) {
				listView.AddItem(shop, false, false);
			}
		}
		listView.ItemReposition();
		noItemArea.SetActive(shops.Count == 0);

		yield return StartCoroutine(base.OnShow());
	}

	public override void Close ()
	{
		base.Close ();
	}

	#endregion
}
