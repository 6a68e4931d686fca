/*
 * Keeps ghosts on screen for the current scene. ChangeSceneInitialSetUp loads the scene's active
 * ghost sets and prepares the prefab pool. Once the sets' asset bundles download successfully, it
 * spawns each set's maximum number of ghosts spread across the view. From then on, Update tops
 * each set back up to its maximum at the view's edge, adding at most one ghost per set per frame.
 * obakeList holds every ghost currently taken from the pool.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using TallaZa.Data;

public class ObakeManager : SE9Singleton<ObakeManager>
{
	private const string PREFAB_OBAKE_NAME = "Prefab/Obake/Obake";
	public const float APPEAR_POSITION_Y_MIN_LANGE = 250;
	public const float APPEAR_POSITION_Y_MAX_LANGE = 650;
	private const float APPEAR_POSITION_Z = -100;

	/// <summary>
	/// 出現方向のタイプ
	/// Type of Direction of Appearance
	/// </summary>
	public enum AppearDirection
	{
		Left,
		Ritht,
	}

	public ObakeController obakeController;
	private SE9PrefabObjectPool obakePool;
	private List<ObakeSetData> obakeSetsItems;
	private Transform obakeParent;
	private List<ObakeController> obakeList;
	/// <summary>
	/// Set once the initial spawn has run and cleared by SaveAll; Update spawns replacements only
	/// while it is true.
	/// </summary>
	bool changeSceneInitialObakeSetUp = false;

	protected override void Awake()
	{
		base.Awake();
		obakeList = new List<ObakeController>();
		obakeSetsItems = new List<ObakeSetData>();
	}
	void Update()
	{
		// ObakeManagerにObakeの情報がない場合は終了
		// It is Exit when there is no information of Obake in ObakeManager
		if(obakeSetsItems == null || !obakeSetsItems.Any())
		{
			return;
		}
		int obakeSetIndex = 0;
		// e.g. a set with MaxNumberOfAppearing 3 and two live ghosts carrying its id gets one new
		// ghost this frame. Sets outside their valid period get no new ghosts, and their live
		// ghosts are left in place.
		for (int i = 0; i < obakeSetsItems.Count(); i++)
		{
			if(obakeSetsItems[i] != null && obakeSetsItems[i].WithinValidPeriod)
			{
				obakeSetIndex = 0;
				for (int j = 0; j < obakeList.Count(); j++)
				{
					if (obakeList[j].obakeData.ObakeSetId == obakeSetsItems[i].Id)
					{
						obakeSetIndex += 1;
					}
				}
				// ObakeManagerにApiから取得したObakeの最大出現数が入らないと
				// If the maximum number of Obake appears acquired from Api is entered in ObakeManger
				if (changeSceneInitialObakeSetUp && obakeSetsItems[i].MaxNumberOfAppearing > obakeSetIndex)
				{
					// A null draw creates nothing, and the set is tried again on the next frame.
					CreateObake(DrawObakeLot(obakeSetsItems[i]));
				}
			}
		}
	}

	public void ChangeSceneInitialSetUp()
	{
		var c = LSGameManager.GameContext;
		var obakeSetsData = c.ObakeSetData;

		obakeSetsItems = obakeSetsData.GetActiveObakeSets(LSGameManager.CurrentScene).ToList();
		// アクティブなお化けがない場合は終了
		// It is Exit when there is not Obake that it is active
		if (obakeSetsItems == null || !obakeSetsItems.Any())
		{
			return;
		}

		// The prefab's controller is looked up only once and the pool is built only once; both are
		// reused on later scene changes.
		if (obakeController == null)
		{
			var obake = Resources.Load(PREFAB_OBAKE_NAME) as GameObject;
			obakeController = obake.GetComponent<ObakeController>();
			obake = null;
		}
		if (obakePool == null)
		{
			obakePool = SE9PrefabObjectPool.GetPool(obakeController);
		}

		// If the download fails, ChangeSceneInitialObakeSetUp is not called and no initial ghosts
		// appear.
		EnsureLatestAssetBundles((bool isAssetBundlesSucceeded, Exception exp) => {
			if (isAssetBundlesSucceeded)
			{
				ChangeSceneInitialObakeSetUp();
			}
		});
	}

	public void ChangeSceneInitialObakeSetUp()
	{
		for (int i = 0; i < obakeSetsItems.Count(); i++)
		{
			for (int j = 0; j < obakeSetsItems[i].MaxNumberOfAppearing; j++)
			{
				// Passing true makes GetAppearPosition place these ghosts at a random x inside the
				// view instead of at an edge.
				CreateObake(DrawObakeLot(obakeSetsItems[i]), true);
			}
		}

		changeSceneInitialObakeSetUp = true;
	}

	private void EnsureLatestAssetBundles(Action<bool, Exception> onFinish)
	{
		var assetBundles = new List<AssetBundleData>();

		foreach (var set in obakeSetsItems)
		{
			assetBundles.AddRange(set.GetAssetBundleRequirements());
		}

		var downloader = new LSAssetBundleDownloader();

		downloader.Download(0, assetBundles, onFinish, null);
	}

	public void CreateObake(Obake obakeItem, bool changeSceneInitialSetup = false)
	{
		if (obakeItem == null)
		{
			return;
		}
		SetObake(obakeItem, changeSceneInitialSetup);
	}

	/// <summary>
	/// Called by each ghost as it leaves; removing it from obakeList lets Update count it out and
	/// replace it.
	/// </summary>
	public void SaveObake(ObakeController obake)
	{
		obakeList.Remove(obake);
		obakePool.Save(obake, true);
	}

	/// <summary>
	/// すべてののお化けを削除する
	/// Delete everything Obake
	/// </summary>
	public void SaveAll()
	{
		// Unlike SaveObake, this pools every ghost, clears the list and resets the setup flag, so
		// Update stops refilling until the next initial setup.
		if (obakeList != null)
		{
			foreach (var obake in obakeList)
			{
				obakePool.Save(obake, true);
			}
			obakeList.Clear();
			changeSceneInitialObakeSetUp = false;
		}
	}

	/// <summary>
	/// The height is random between 250 and 650 and the depth is fixed at -100; a ghost moving
	/// right appears at the left bound and one moving left at the right bound.
	/// </summary>
	public Vector3 GetAppearPosition(Obake obake, bool changeSceneInitialSetup = false)
	{
		AppearDirection appearDirection = GetAppearDirection(obake);

		LSScrollManager scrollManager = SE9Singleton<LSScrollManager>.Instance;
		float appearPositionY = UnityEngine.Random.Range(APPEAR_POSITION_Y_MIN_LANGE, APPEAR_POSITION_Y_MAX_LANGE);
		float appearPositionX = 0;
		if (!changeSceneInitialSetup)
		{
			switch (appearDirection)
			{
			case AppearDirection.Left:
				appearPositionX = scrollManager.LeftLocalBoundX;
				break;
			default:
				appearPositionX = scrollManager.RightLocalBoundX;
				break;
			}
		}
		else
		{
			appearPositionX = UnityEngine.Random.Range(scrollManager.LeftLocalBoundX, scrollManager.RightLocalBoundX);
		}

		return new Vector3(appearPositionX, appearPositionY, APPEAR_POSITION_Z);
	}

	/// <summary>
	/// 左右どちらに表示するかの方向を取得する
	/// Get direction of whether it appears to the left or right
	/// </summary>
	private AppearDirection GetAppearDirection(Obake obake)
	{
		// Directions are compared with the controller's enum values, so a right-moving ghost
		// enters at the left edge and a left-moving one at the right edge. Any other type picks a
		// side by the parity of a number from 0 to 99, giving 50 outcomes for each side.
		if (obake.TweenDirectionType == (int)ObakeController.TWEEN_DIRECTION_TYPE.right)	return AppearDirection.Left;
		if (obake.TweenDirectionType == (int)ObakeController.TWEEN_DIRECTION_TYPE.left)	return AppearDirection.Ritht;

		AppearDirection appearDirection;
		System.Random random = new System.Random();
		int rundumInt = random.Next(100);
		int remainder = rundumInt % 2;
		switch (remainder)
		{
		case 0:
			appearDirection = AppearDirection.Left;
			break;
		default:
			appearDirection = AppearDirection.Ritht;
			break;
		}
		return appearDirection;
	}

	/// <summary>
	/// 現在のシーンに応じて、抽選するObakesを振り分けて取得する
	/// It acquires shared by Obakes lottery according to the current scene
	/// </summary>
	private Obake DrawObakeLot(ObakeSetData data)
	{
		var scene = LSGameManager.CurrentScene;

		// A null set yields null, which CreateObake ignores.
		if (data == null) return null;

		return data.DrawObakeLot();
	}

	private bool AssetBundleExists(AssetBundleData item)
	{
		if (item == null) return false;

		return item.IsDownloaded();
	}

	/// <summary>
	/// お化けの設定する
	/// Set the Obake
	/// </summary>
	private void SetObake(Obake obakeItem, bool changeSceneInitialSetup = false)
	{
		// The parent is found by the ObakeParent tag on first use and cached; each ghost also
		// takes the parent's layer.
		if (obakeParent == null)
		{
			// 全お化けの親オブジェクト格納する
			// Storing the parent object of all Obake
			obakeParent = GameObject.FindWithTag("ObakeParent").transform;
		}

		var obake = (ObakeController)obakePool.Get();
		obake.transform.parent = obakeParent;
		obake.gameObject.layer = obakeParent.gameObject.layer;
	
		// The position must be set before Set, whose DecisionOrientation reads it, and the ghost
		// joins obakeList first so Update's per-set counts include it.
		obake.transform.localPosition = GetAppearPosition(obakeItem, changeSceneInitialSetup);
		obake.transform.localScale = Vector3.one;

		obakeList.Add(obake);

		obake.Set(obakeItem);
	}
}
