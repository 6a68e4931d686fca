/*
 * Lets the player preview and buy clothes for the Resident. On show, the panel loads the
 * resident's clothes per class and builds one list section for each class that still has something
 * unworn. It then refreshes the preview, price slots and buttons, and preselects what is worn.
 * Choosing a cloth puts it on the preview and recomputes the totals of the selected, unworn
 * clothes. Buying checks every total first, pays coin clothes one by one and all marble clothes as
 * one marble action, then dresses the preview and refreshes.
 */
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using UnityEngine;

public class LSClothChangePanel : LSBasePanel {
	/// <summary>
	/// Display order of the class sections; the Intersect in CreateClothesListView keeps this
	/// order.
	/// </summary>
	public static ClothChangeClass[] clothClassesOrder = new[] {
		ClothChangeClass.Hat,
		ClothChangeClass.BodyCloth,
		ClothChangeClass.Full,
		ClothChangeClass.FullWithoutShoes,
		ClothChangeClass.Shoes,
		ClothChangeClass.NpcFull
	};

	/// <summary>
	/// Clothes per class for the current Resident, filled by LoadData and emptied by Reset.
	/// </summary>
	private readonly Dictionary<ClothChangeClass, IClothChangeUnit[]> availableClothes = new Dictionary<ClothChangeClass, IClothChangeUnit[]>();

	public CharacterSprite uiPreviewSprite;
	public LSUILabel uiName;
	public SE9UIGrid uiPriceGrid;
	public PriceComponent[] uiPriceComponents;
	public GameObject uiBuyButton;
	public GameObject uiRandomButton;
	public GameObject uiNoAvailableClothes;

	public Transform listViewTopLeft;
	public Transform listViewBottomRight;
	public PriceIconSettings priceIconSettings;

	private LSClothChangeClothClassListView listView;
	/// <summary>
	/// Motion the preview had at start, restored for every resident except character id 7.
	/// </summary>
	private CharacterMotion initialPreviewMotion;
	private bool isStarted;

	public IClothChangeTarget Resident { get; set; }

	/// <summary>
	/// OnShow may call this before Unity does, and the isStarted guard lets only the first call
	/// capture the motion.
	/// </summary>
	void Start() {
		if (isStarted) {
			return;
		}

		isStarted = true;
		initialPreviewMotion = uiPreviewSprite.CurrentMotion;
	}

	/// <summary>
	/// Order matters: the list view must exist before UpdateUI counts its items and before
	/// SelectWearingClothes selects in it.
	/// </summary>
	protected override IEnumerator OnShow() {
		if (!isStarted) { Start(); }

		LoadData ();
		CreateClothesListView();
		UpdateUI();
		SelectWearingClothes ();
		return base.OnShow();
	}

	/// <summary>
	/// Each class is queried for the normal cloth-change situation and copied to an array, so later
	/// passes see a fixed list.
	/// </summary>
	void LoadData () {
		if (Resident == null) {
			Debug.LogWarning ("Resident is null.");
			return;
		}
		availableClothes.Clear ();
		Player player = LSGameManager.GameContext.Player;
		availableClothes [ClothChangeClass.Hat] = Resident.GetAvailableClothes (ClothChangeClass.Hat, Cloth.SelectionSituation.NormalClothChange).ToArray ();
		availableClothes [ClothChangeClass.BodyCloth] = Resident.GetAvailableClothes (ClothChangeClass.BodyCloth, Cloth.SelectionSituation.NormalClothChange).ToArray ();
		availableClothes [ClothChangeClass.Shoes] = Resident.GetAvailableClothes (ClothChangeClass.Shoes, Cloth.SelectionSituation.NormalClothChange).ToArray ();
		availableClothes [ClothChangeClass.Full] = Resident.GetAvailableClothes (ClothChangeClass.Full, Cloth.SelectionSituation.NormalClothChange).ToArray ();
		availableClothes [ClothChangeClass.FullWithoutShoes] = Resident.GetAvailableClothes (ClothChangeClass.FullWithoutShoes, Cloth.SelectionSituation.NormalClothChange).ToArray ();
		availableClothes [ClothChangeClass.NpcFull] = Resident.GetAvailableClothes (ClothChangeClass.NpcFull, Cloth.SelectionSituation.NormalClothChange).ToArray ();

	}

	void CreateClothesListView () {
		listView = SE9UIManager.CreateListView<LSClothChangeClothClassListView> ();
		listView.TopLeft = listViewTopLeft;
		listView.BottomRight = listViewBottomRight;

		// Yields classes in clothClassesOrder order, keeping only those that have at least one
		// cloth the resident does not wear.
		IEnumerable<ClothChangeClass> clothClasses = clothClassesOrder.Intersect(GetClothClassesToUse());
		foreach (ClothChangeClass clothClass in clothClasses) {
			IOrderedEnumerable<IClothChangeUnit> clothes = availableClothes [clothClass].OrderBy (x => x);
			if (!clothes.Any ()) {
				continue;
			}
			listView.AddClothClassContainer (Resident, clothClass, clothes, false);
		}
		listView.Reposition ();
		listView.OnClothSelected += OnListViewClothSelected;
		relationalListView = listView;
		ShowRelational ();
	}

	void UpdateUI () {
		bool isAvailable = listView.Items.Count > 0;
		uiNoAvailableClothes.SetActive (!isAvailable);

		UpdatePreviewSprite ();
		UpdateNameLabel ();
		UpdatePriceComponent ();
		UpdateBuyButton ();
		UpdateRandomButton ();
	}

	void SelectWearingClothes () {
		foreach (ClothChangeClass clothClass in GetClothClassesToUse()) {
			// Null when the resident wears none of this class's clothes; that null is passed on as
			// the selection.
			IClothChangeUnit wearingCloth = availableClothes [clothClass].FirstOrDefault (x => Resident.Wears (x));
			listView.SelectCloth (clothClass, wearingCloth);
		}
	}

	void UpdatePreviewSprite () {
		var npc = Resident as PlayerNpcCustomPart;
		if (npc != null && npc.CharacterId == 7) {
			uiPreviewSprite.SetBaseMotion(CharacterMotionType.CaterpillarSmoking);
		} else {
			uiPreviewSprite.SetBaseMotion(initialPreviewMotion);
		}
		uiPreviewSprite.SetModel (Resident, false);
	}

	void UpdateNameLabel () {
		if (Resident != null) {
			uiName.text = Resident.Name;
		}
	}

	/// <summary>
	/// Fills the slots from the totals in order. Slots beyond the number of totals are hidden, and
	/// totals beyond the number of slots are not shown. For example, Coin 350 and Marble 5 with
	/// three slots show slots 0 and 1 and hide slot 2.
	/// </summary>
	void UpdatePriceComponent () {
		IEnumerator<Price> prices = GetTotalPrices ().GetEnumerator ();

		for (int i = 0; i < uiPriceComponents.Length; i++) {
			if (prices.MoveNext ()) {
				uiPriceComponents [i].SetActive (true);
				uiPriceComponents [i].SetPrice (prices.Current, priceIconSettings);
			}
			else {
				uiPriceComponents [i].SetActive (false);
			}
		}

		uiPriceGrid.Reposition ();
	}

	void UpdateBuyButton () {
		IEnumerable<IClothChangeUnit> clothesToBuy = GetClothesToBuy ();
		uiBuyButton.SetActive (clothesToBuy.Any ());
	}

	void UpdateRandomButton () {
		if (Resident == null) {
			uiRandomButton.SetActive (false);
			return;
		}

		Player player = LSGameManager.GameContext.Player;
		uiRandomButton.SetActive (Cloth.CanBuyRandomly(player, Resident));
	}

	public override void Reset () {
		availableClothes.Clear ();
		base.Reset ();
	}

	/// <summary>
	/// A class is left out when it is empty or when the resident already wears all of its clothes.
	/// </summary>
	IEnumerable<ClothChangeClass> GetClothClassesToUse () {
		return availableClothes.Where (x => x.Value.Any (cloth => !Resident.Wears (cloth))).Select (x => x.Key);
	}

	void BuyButton_Click (GameObject sender) {
		// Copied to an array so the confirmed purchase uses the same clothes the dialog lists.
		IClothChangeUnit[] clothes = GetClothesToBuy ().ToArray ();
		IEnumerable<Price> prices = GetTotalPrices ();
		

		LSClothChangeBuyConfirmDialog confirmDialog = SE9UIManager.CreateWindow<LSClothChangeBuyConfirmDialog>(string.Empty, true);
		confirmDialog.Clothes = clothes;
		confirmDialog.Prices = prices;
		// Payment starts only on OK, and the dialog closes as soon as the coroutine starts, not
		// when it ends.
		confirmDialog.OnOkClick += _ =>
		{
			StartCoroutine(ProcessPayments(clothes, prices));
			confirmDialog.Close();
		};
		confirmDialog.Show();
	}

	/// <summary>
	/// When any resource check reports a shortfall, it shows its purchase dialog and the coroutine
	/// ends before anything is paid.
	/// </summary>
	IEnumerator ProcessPayments (IEnumerable<IClothChangeUnit> clothes, IEnumerable<Price> prices) {
		Player player = LSGameManager.GameContext.Player;
		// Check resources
		foreach (Price price in prices) {
			switch (price.Type) {
				case clothes_price_type.Coin:
					if (LSCoinConsumptionWizard.ShowPurchaseDialogIfNotEnough(price.Value, player, true)) {
						yield break;
					}
					break;
				case clothes_price_type.Marble:
					if (LSMarbleConsumptionWizard.ShowPurchaseDialogIfNotEnough(price.Value, player, true)) {
						yield break;
					}
					break;
			}
		}
		// Payment
		foreach (var clothGroup in clothes.GroupBy (x => x.PriceType)) {
			// Groups follow the order in which each price type first appears; a marble group
			// becomes one action whose promise is waited on.
			switch (clothGroup.Key) {
				case clothes_price_type.Coin:
					foreach (IClothChangeUnit cloth in clothGroup) {
						cloth.BuyByCoin (player, Resident);
					}
					break;
				case clothes_price_type.Marble:
					GameContext context = LSGameManager.GameContext;
					LSMarbleClothChangeAction marbleAction = Cloth.CreateBuyByMarbleAction(context, clothGroup, Resident);
					var succeeded = false;
					yield return SE9Singleton<LSMarbleActionHandler>.Instance.RequestRemoveAndHandleResult (marbleAction, s =>
					{
						succeeded = s;
					}).Wait ();
					// A failed marble request ends the coroutine, so the preview is not dressed
					// and the UI is not refreshed.
					if (!succeeded) {
						yield break;
					}
					break;
			}
		}
		// Put on clothes
		foreach (IClothChangeUnit cloth in clothes) {
			// The bought clothes go onto the preview; then the panel, the selection and the happy
			// reaction follow.
			cloth.AttachPartsTo (uiPreviewSprite, false);
		}

		UpdateUI ();
		SelectWearingClothes ();
		OnClothesChange ();
	}

	/// <summary>
	/// The wizard runs with decrementing turned off and its confirmation dialog skipped.
	/// </summary>
	void ShowExchangeMessage(clothes_price_type priceType, int value) {
		switch (priceType) {
		case clothes_price_type.Coin:
			LSCoinConsumptionWizard coinWiz = new LSCoinConsumptionWizard (value, string.Empty, false, true);
			coinWiz.ShouldDecrementCoins = false;
			coinWiz.SkipConsumptionConfirmDialog ();
			coinWiz.Start ();
			break;
		case clothes_price_type.Marble:
			LSCoinConsumptionWizard marbleWiz = new LSCoinConsumptionWizard (value, string.Empty, false, true);
			marbleWiz.ShouldDecrementCoins = false;
			marbleWiz.SkipConsumptionConfirmDialog ();
			marbleWiz.Start ();
			break;
		}
	}

	void FixRandomlyButton_Click (GameObject sender) {
		LSClothChangeRandomDialog dialog = SE9UIManager.CreateWindow<LSClothChangeRandomDialog>(string.Empty, true);
		dialog.Resident = Resident; 
		dialog.Show ();
		// After the random dialog closes, the preview re-reads the model and the list reselects
		// the worn clothes, so both show what the dialog changed.
		dialog.OnClose += () =>
		{
			uiPreviewSprite.SyncWithModel();
			SelectWearingClothes();
		};
	}

	IEnumerable<Price> GetTotalPrices () {
		IEnumerable<IClothChangeUnit> clothesToBuy = GetClothesToBuy ();
		// Sums the price of each price type. For example, coin clothes at 100 and 250 plus a
		// marble cloth at 5 give Coin 350 and Marble 5. The query is lazy and is recomputed from
		// the current selection each time it is enumerated.
		return clothesToBuy.GroupBy(x => x.PriceType).Select(x =>
		{
			var price = new Price
			{
				Type = x.Key,
				Value = x.Select(c => c.Price).Sum()
			};
			return price;
		});
	}

	IEnumerable<IClothChangeUnit> GetClothesToBuy() {
		if (Resident == null) {
			return Enumerable.Empty<IClothChangeUnit>();
		}
		// Selected clothes the resident already wears are left out, so they add nothing to the
		// totals.
		return listView.GetSelectedClothes ().Where (x => !Resident.Wears (x));
	}

	void OnClothesChange () {
		// HACK: 猫プレイヤーは着替え後に動画を再生させたくないので。
		var npc = Resident as PlayerNpcCustomPart;
		if (npc == null || (npc != null && npc.CharacterId != 7)) {
			StartCoroutine(uiPreviewSprite.PlayAnimationAndWait (CharacterMotionType.Happy, 2));
		}
	}

	void OnListViewClothSelected (LSClothChangeClothClassListView sender, ClothChangeClass clothClass, IClothChangeUnit cloth) {
		// A null cloth leaves the preview unchanged, but the totals and the buy button are still
		// refreshed.
		if (cloth != null) {
			cloth.AttachPartsTo (uiPreviewSprite, false);
		}
		UpdatePriceComponent ();
		UpdateBuyButton ();
	}

	/// <summary>
	/// One UI price slot; container may be null, while the icon and the label must be assigned.
	/// </summary>
	[Serializable]
	public struct PriceComponent {
		public GameObject container;
		public UISprite uiIconSprite;
		public UILabel uiLabel;

		public void SetActive (bool active) {
			if (container != null) {
				container.SetActive (active);
			}
			uiIconSprite.gameObject.SetActive (active);
			uiLabel.gameObject.SetActive (active);
		}

		/// <summary>
		/// A price type other than coin or marble sets a null sprite image.
		/// </summary>
		public void SetPrice (Price price, PriceIconSettings iconSettings) {
			LSSpriteImage spriteImageToSet = null;
			switch (price.Type) {
				case clothes_price_type.Coin:
					spriteImageToSet = iconSettings.coin;
					break;
				case clothes_price_type.Marble:
					spriteImageToSet = iconSettings.marble;
					break;
			}
			uiIconSprite.SetSpriteImage(spriteImageToSet);
			uiLabel.text = price.Value.ToString ();
		}
	}

	[Serializable]
	public struct PriceIconSettings {
		public LSSpriteImage coin;
		public LSSpriteImage marble;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct Price {
		public clothes_price_type Type { get; set; }
		public int Value { get; set; }
	}
}
