/*
 * Shows one gacha series shop as a building card. ApplySettings fills the title, description and
 * required item from the shop in Settings. OnLoad loads the building picture from the shop's own
 * sprite when it has one and from the building otherwise, and OnUnload releases the matching
 * asset. Tapping the card hides every item's navigation through the list view and pops in this
 * card's own, and tapping that navigation starts the gacha sequence for the shop.
 */
using UnityEngine;

public class LSGachaStampShopListViewBuildingItem : SE9UIListViewItem
{
	[SerializeField] public LSUILabel		itemTitleNameLabel;		//タイトルラベル。
	[SerializeField] public LSUILabel		describeItemLabel;		//ガチャ説明ラベル
	[SerializeField] public UISprite		buildingImage;			//建物イメージ情報
	[SerializeField] public UISprite		requiredimage;			//必要アイテム画像イメージ
	[SerializeField] public LSUILabel		requiredlabel;			//必要アイテム数字
	[SerializeField] public GameObject		navigationObj;			//ナビゲーションオブジェクト

	LSGachaStampShopListView stampShopList = null;
	/// <summary>
	/// Every ApplySettings resets this, so the image size is measured once, on the first OnLoad
	/// after new settings.
	/// </summary>
	private bool isAdjustImageSize;

	public GachaSeriesShop SeriesShop { get; set; }

	public bool NavigationActive
	{
		get{ return navigationObj.activeSelf; }
		set{ 
			navigationObj.SetActive( value );
			if( value )
			{
				// Each time navigation is shown, it starts at 0.1 scale and grows to full size
				// over 0.1 s.
				navigationObj.transform.localScale = new Vector3( 0.1f, 0.1f, 0.1f );
				TweenScale.Begin( navigationObj, 0.1f, Vector3.one );
			}
		}
	}

	public override void ApplySettings ()
	{
		base.ApplySettings ();

		isAdjustImageSize = false;

		//GachaSeriesShop情報を保持しておく
		this.SeriesShop = (GachaSeriesShop)Settings[ "STAMP_SHOP" ];

		Building building = SeriesShop.Building;

		//建物タイトル更新
		this.itemTitleNameLabel.text = building.Name;

		//建物説明文更新
		this.describeItemLabel.text = building.Summary;
		
		requiredlabel.text = SeriesShop.RequiredItemQuantity.ToString();
		
		ISpriteImageExtension.SetSpriteImage(requiredimage, this.SeriesShop.RequiredItem.Sprite, true);
	}

	//スプライトのロード
	public override void OnLoad ()
	{
		base.OnLoad ();
		Sprite setSprite = this.SeriesShop.MasterBuildingSpriteItem;
		if ( setSprite != null ) 
		{
			this.SeriesShop.LoadShopMenuImageSpriteTo( this.buildingImage );
		} 
		else 
		{
			this.SeriesShop.Building.LoadShopMenuImageSpriteTo( this.buildingImage );
		}

		if (!isAdjustImageSize) {
			isAdjustImageSize = true;
			AdjustImageSize ();
		}

		GetComponent<UIPanel>().enabled = true;
		this.gameObject.SetActive (true);
	}

	//スプライトのアンロード
	public override void OnUnload ()
	{
		base.OnUnload ();
		
		this.buildingImage.spriteName = null;
		this.buildingImage.atlas = null;

		// The same MasterBuildingSpriteItem check as in OnLoad picks the source here, so the asset
		// released is the one that was loaded.
		Sprite setSprite = this.SeriesShop.MasterBuildingSpriteItem ;
		if ( setSprite != null ) 
		{
			this.SeriesShop.UnloadShopMenuAssetBundleIfNoReferences();
		} 
		else 
		{
			this.SeriesShop.Building.UnloadShopMenuAssetBundleIfNoReferences();
		}

		GetComponent<UIPanel>().enabled = false;
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Sets UIStretch's initial size to the pixel size of the sprite's region in its atlas texture.
	/// It then hides the image and re-enables it 0.01 s later through Activate.
	/// </summary>
	void AdjustImageSize() {
		UIStretch stretch = buildingImage.GetComponent<UIStretch>();
		Rect pixelRect = NGUIMath.ConvertToPixels(
			                 buildingImage.outerUV,
			                 buildingImage.mainTexture.width, buildingImage.mainTexture.height,
			                 false
		                 );
		stretch.initialSize = new Vector2(pixelRect.width, pixelRect.height);
		buildingImage.enabled = false;
		Invoke("Activate", 0.01f);
	}

	private void ObjectClicked (GameObject sender)
	{
		AllItemNavigationActive( false );
		NavigationActive = true;
	}

	private void NabigationClicked (GameObject sender)
	{
		SE9Singleton<LSStampShopController>.Instance.StartGachaSequence ( this.SeriesShop );
	}

	private void AllItemNavigationActive( bool isActive )
	{
		// The list view is found once by a scene search and cached; if none exists, the call does
		// nothing.
		if (stampShopList == null) 
		{
			stampShopList = FindObjectOfType(typeof(LSGachaStampShopListView)) as LSGachaStampShopListView;
		}

		if ( stampShopList != null )
		{
			stampShopList.AllItemNavigationActive ( isActive );
		}
	}
	
	private void Activate()
	{
		buildingImage.enabled = true;
	}
}
