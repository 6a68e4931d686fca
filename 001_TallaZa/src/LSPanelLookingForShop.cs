/*
 * Shows who is searching for which shop, using the searcher's sprite, a localized message and the
 * shop's menu image, and lets the player cancel. OnShow fills the UI before the base show runs,
 * then subscribes the cancel handler. If the event's session has already ended by then, the panel
 * closes at once. Close finishes the event and removes the handler, so each show and close pair
 * adds and removes one subscription.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 探してるお店.
/// </summary>
public class LSPanelLookingForShop : LSBasePanel {
	[SerializeField]
	private CharacterSprite				uiSearcherSprite;
	[SerializeField]
	private LSUILabel					uiSearchMessage;
	[SerializeField]
	private UISprite					uiTargetSprite;
	[SerializeField]
	private GameObject					uiCancelButton;

	public Vector2 maxSpriteSize;

	/// <summary>
	/// イベント.
	/// </summary>
	public EventLookingForShop Event { get; set; }

	/// <summary>
	/// 生成時に１度だけ呼ばれます。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 表示開始時にコール.
	/// </summary>
	/// <returns>The show.</returns>
	protected override IEnumerator OnShow()
	{
		// The UI is filled before the base show, so the panel appears with its content already
		// set.
		this.UpdateUI();

		yield return this.StartCoroutine(base.OnShow());

		UIEventListener.Get(uiCancelButton).onClick += OnCancelButtonClick;

		// 表示が終わったときにセッション中ではないかもしれないので。
		if (!Event.InSession) {
			Close();
		}
	}
	
	/// <summary>
	/// UIウィンドウを閉じる
	/// </summary>
	public override void Close() {
		base.Close();
		Event.Finish ();

		UIEventListener.Get(uiCancelButton).onClick -= OnCancelButtonClick;
	}

	/// <summary>
	/// 表示の更新.
	/// </summary>
	private void UpdateUI()
	{
		PlayerCharacter 	searcher	= this.Event.Searcher;
		Building			shop		= this.Event.TargetShop;
		this.uiSearcherSprite.SetModel(this.Event.Searcher, true);
		this.uiSearchMessage.text = string.Format(Localization.instance.Get("Looking_SagasiteIruyo"), 
		                                          searcher.Name, shop.Name);
		shop.LoadShopMenuImageSpriteTo(this.uiTargetSprite);
		this.uiTargetSprite.pivot = UIWidget.Pivot.Bottom;
		SE9UnityTools.AdjustSpriteSize(this.uiTargetSprite, this.maxSpriteSize);
	}

	#region UIイベントコールバック.

	/// <summary>
	/// キャンセルボタンクリック.
	/// </summary>
	/// <param name="button"></param>
	private void OnCancelButtonClick(GameObject button)
	{
		// Cancel only calls Finish on the event; this handler neither closes the panel nor
		// unsubscribes itself.
		this.Event.Finish();
	}	
	#endregion
}
