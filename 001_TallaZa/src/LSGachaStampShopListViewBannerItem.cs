/*
 * Shows a gacha series shop's banner as a list item. ApplySettings reads the shop from Settings
 * under "STAMP_SHOP", and OnLoad loads its banner into bannerSprite and enables the panel.
 * OnUnload and OnDestroy clear the sprite and release the banner asset when nothing else
 * references it.
 */
using UnityEngine;

public class LSGachaStampShopListViewBannerItem : SE9UIListViewItem
{
	[SerializeField] public UISprite bannerSprite;

	LSGachaStampShopListView stampShopList = null;

	public GachaSeriesShop SeriesShop { get; set; }

	public override void ApplySettings ()
	{
		base.ApplySettings ();
		this.SeriesShop = (GachaSeriesShop)Settings[ "STAMP_SHOP" ];
	}

	public override void OnLoad ()
	{
		base.OnLoad ();
		this.SeriesShop.LoadGachaBannerImageSpriteTo (bannerSprite);
		this.GetComponent<UIPanel> ().enabled = true;
		this.gameObject.SetActive (true);
	}

	public override void OnUnload ()
	{
		base.OnUnload ();
		bannerSprite.spriteName = null;
		bannerSprite.atlas = null;
		this.SeriesShop.UnloadGachaBannerAssetBundleIfNoReferences ();
		this.GetComponent<UIPanel> ().enabled = false;
		this.gameObject.SetActive (false);
	}

	protected override void OnDestroy() {
		base.OnDestroy ();
		if (this.bannerSprite != null) {
			this.bannerSprite.atlas = null;
		}
		// OnDestroy can run when the game context or shop is absent, so both are checked before
		// the master banner sprite is released.
		if (LSGameManager.GameContext != null && this.SeriesShop != null)
		{
			if (this.SeriesShop.MasterBannerSpriteItem != null) 
			{
				this.SeriesShop.MasterBannerSpriteItem.UnloadIfNoReferencesWithSmartRef ();
			}
		}
	}
}
