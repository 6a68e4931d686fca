/*
 * Drives the marble purchase tab. Show hides the tiles and shows a wait box, checks the launching
 * state, fetches the real-money items, downloads the asset bundles they need, then fills up to
 * eight tiles. Each LSMarbleContentController uses IsBuyable and GetLimitDateTime and calls Show
 * again after a purchase. A failed fetch or download shows the error box and continues with an
 * empty list, so every tile ends hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSShopMarblePurchaseMenuController : LSShopMenuContentBase
{
    /// <summary>
    /// Number of tile slots; items after the eighth are never shown.
    /// </summary>
    private const int MAX_CONTENT_COUNT = 8;
    /// <summary>
    /// LimitedSpan items stay buyable for this many days after the player's first launch.
    /// </summary>
    private const int LIMIT_DAY = 7;
	
	public UIGrid grid;
	public GameObject waitBox;
	public GameObject errorBox;
	public GameObject contentPrefab;
	public GameObject buttonsParent;
	
	/// <summary>
	/// Tiles keyed by list position; each is created on first use and reused on later Show calls.
	/// </summary>
	private Dictionary<int, LSMarbleContentController> controllerTable;

	protected override void Awake()
	{
		base.Awake();
		controllerTable = new Dictionary<int, LSMarbleContentController>();
	}

	private void Initialize()
	{
		foreach(LSMarbleContentController controller in controllerTable.Values)
		{
			controller.gameObject.SetActive(false);
		}
		
		HideErrorMessage();
		ShowWaitMessage();
		// The terms buttons are shown only to Japanese players.
		if(LSGameManager.GameContext.Player.Language.Code != LSUserLanguageCode.ja)
		{
			buttonsParent.SetActive(false);
		}
		else
		{
			buttonsParent.SetActive(true);
		}
	}

	public override IEnumerator Show()
	{
		Initialize();

		yield return shopMenuMainPanel.StartCoroutine(base.Show());

		LSHSPLaunchingStateChecker hspLaunchingStateChecker = SE9Singleton<LSHSPLaunchingStateChecker>.Instance;

		hspLaunchingStateChecker.CheckState(
			(state, canContinue) => {

			// A callback can arrive after the menu has been destroyed, so each one checks first.
			if (SE9UnityTools.IsDestroyed(this))
			{
				return;
			}

			SE9Singleton<LSHSPLaunchingStateChecker>.Instance.ShowDialogAccordingToState(state, 
				() =>
				{
					if (canContinue)
					{
						return;
					}
					LSGameManager.Instance.ResetGame();
				});

			APISingletonModel<PurchaseAPI>.Instance.GetRealMoneyInfo((getRealMoneyInfoSucceeded, realMoneyInfoList)=>
			{
				if(SE9UnityTools.IsDestroyed(this))
				{
					return;
				}

				HideWaitMessage();
				
				if(getRealMoneyInfoSucceeded == false)
				{
					ShowErrorMessage();
					realMoneyInfoList = new List<RealMoneyItem>();
				}

				// Bundles are downloaded for every returned item, including items that
				// ApplySettings will hide.
				IEnumerable<AssetBundleData> assetBundleInfoToDownload = realMoneyInfoList.SelectMany((r) => r.GetRequiredAssetBundles()); 

				LSAssetBundleDownloader abDownloader = new LSAssetBundleDownloader();
				abDownloader.Download(
					AssetBundleDownloadPriority.HIGHEST,
					assetBundleInfoToDownload, 
					(abDownlaodSucceeded, abDownloadError) => {
						if(abDownlaodSucceeded == false)
						{
							ShowErrorMessage();
							realMoneyInfoList = new List<RealMoneyItem>();
						}

						// Runs once the download ends, with the empty list if the download failed.
						ApplySettings(realMoneyInfoList);
					});
			});
			}, 
			(result) => 
			{
				// エラー
				Debug.LogWarning(result.GetDetail());
				Debug.LogWarning("get HSPLaunchingState failed.");

				HideWaitMessage();
				ShowErrorMessage();
			});
	}

	private void ApplySettings(List<RealMoneyItem> _purchaseDataList)
	{
		int index = 0;
		
		// Example: with 10 items where item 1 is unbuyable, slots 0 and 2 to 7 are shown and slot
		// 1 is hidden. Items 8 and 9 are ignored, and the shown count is 7.
		for(int i = 0; i < MAX_CONTENT_COUNT; ++i)
		{
			LSMarbleContentController controller = GetMarbleContentController(i);

			//purchase data
			if (i < _purchaseDataList.Count)
			{
				RealMoneyItem target = _purchaseDataList[i];
				if (IsBuyable(target) == false)
				{
					controller.gameObject.SetActive(false);
					continue;
				}

				controller.ApplySettings(this, _purchaseDataList[i]);
				controller.gameObject.SetActive(true);
				index++;
			}
			else
			{
				controller.gameObject.SetActive(false);
			}
		}
		// Lays the tiles out in two rows: 7 shown tiles give ceil(3.5) = 4 per line, and 0 shown
		// give 0.
		grid.maxPerLine = Mathf.CeilToInt(index / 2.0f);
		grid.Reposition();
	}

	/// <summary>
	/// Returns the tile for a slot; on the first request it creates the prefab under the grid and
	/// caches it.
	/// </summary>
	private LSMarbleContentController GetMarbleContentController(int index)
	{
		LSMarbleContentController marbleContentController;

		//already exists
		if(controllerTable.TryGetValue(index, out marbleContentController))
		{
			return marbleContentController;
		}

		GameObject item = Instantiate(contentPrefab) as GameObject;
		Transform parent = item.transform;
		parent.parent = grid.transform;
		parent.localScale = Vector3.one;
		parent.localPosition = Vector3.zero;
		item.name = string.Format("content_{0:00}", index);
		
		marbleContentController = item.GetComponent<LSMarbleContentController>();

		controllerTable.Add(key: index, value: marbleContentController);
		return marbleContentController;
	}

	/// <summary>
	/// Normal items are always buyable. OneTime items are buyable until the player flag is 1,
	/// LimitedSpan items until Japan time reaches GetLimitDateTime, and OneSet items until the item
	/// is recorded as purchased. Any other type is never buyable.
	/// </summary>
	public bool IsBuyable(RealMoneyItem item)
	{
		Player player = LSGameManager.GameContext.Player;
		PlayerPurchasedRealMoneyItemSet playerPurchasedRealMoneyItemSet = LSGameManager.GameContext.Street.PlayerPurchasedRealMoneyItems;

		switch((real_money_items_item_type)item.ItemType)
		{
			case real_money_items_item_type.Normal:
				// DO NOT DELETE. MUST USES CASE. NO PROCESS.
				break;
			case real_money_items_item_type.OneTime:
				if (player.IsOneTimeMarblePurchased == 1)
				{
					return false;
				}
				break;
			case real_money_items_item_type.LimitedSpan:
				DateTime dateTime = GetLimitDateTime();
				if (LSDateTime.JapanNow >= dateTime)
				{
					return false;
				}
				break;
			case real_money_items_item_type.OneSet:
				if (playerPurchasedRealMoneyItemSet.Exist(item))
				{
					return false;
				}
				break;
			default:
				return false;
		}

		return true;
	}

	/// <summary>
	/// Example: a first launch at noon on a given day gives a limit at noon seven days later.
	/// </summary>
	public DateTime GetLimitDateTime()
	{
		return LSGameManager.GameContext.Player.InitialLaunchDatetime.AddDays(LIMIT_DAY);
	}
	
	/// <summary>
	/// The wait box and the error box are exclusive: showing one hides the other.
	/// </summary>
	public void ShowErrorMessage()
	{
		HideWaitMessage();
		errorBox.SetActive(true);
	}
	
	public void HideErrorMessage()
	{
		errorBox.SetActive(false);
	}
	
	public void ShowWaitMessage()
	{
		HideErrorMessage();
		waitBox.SetActive(true);
	}
	
	public void HideWaitMessage()
	{
		waitBox.SetActive(false);
	}
	
	/// <summary>
	/// Opens a terms board through the scene's LGLANUnityBehavior and does nothing when none is
	/// found.
	/// </summary>
	private void LeftButton_Tap(GameObject sender)
	{
		LGLANUnityBehavior lan = (LGLANUnityBehavior)FindObjectOfType(typeof(LGLANUnityBehavior));
		if(lan != null) {
			lan.showBoardWithTermsId("terms","LGGARDEN_sikin", Localization.instance.Get("Marble_SikinKessaiHou"));
		}
	}
	
	private void RightButton_Tap(GameObject sender)
	{	
		LGLANUnityBehavior lan = (LGLANUnityBehavior)FindObjectOfType(typeof(LGLANUnityBehavior));
		if(lan != null) {
			lan.showBoardWithTermsId("terms","LGAPP_ebiz_rules", Localization.instance.Get("Marble_TokuteiSyoutorihikiHou"));
		}
	}
}
