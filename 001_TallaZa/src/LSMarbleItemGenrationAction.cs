/*
 * Spends marbles to start a workshop building generating an item from a material, either right
 * away or as a reservation. It stores the workshop, item and material ids as ints, including the
 * reservation flag as 1 or 0. These are written by GetDataDictionary and read back by the
 * dictionary constructor. ExecuteAction resolves all three through the game context, falling back
 * to another material of the same item if needed. It starts generation and then sends the
 * consumption log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using Debug = UnityEngine.Debug;


public class LSMarbleItemGenrationAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_010";
	private const string DATA_KEY_WORK_SHOP_PLAYER_BUILDING_ID = "workShopPlayerBuildingId";
	private const string DATA_KEY_ITEM_ID = "itemId";
	private const string DATA_KEY_ITEM_MATERIAL_ID = "itemMaterialId";
	private const string DATA_KEY_IS_RESERBATION = "isReservation";

	private int workShopPlayerBuildingId;
	private int itemId;
	private int itemMaterialId;
	/// <summary>
	/// Kept as 1 or 0 rather than bool, so it is saved and restored through the same long-to-int
	/// path as the ids.
	/// </summary>
	private int isReservation;

	public LSMarbleItemGenrationAction(TallaZa.Data.GameContext context, int marbleAmount,
									  PlayerBuilding workShopPlayerBuilding, ItemMaterial itemMaterial, bool isReservation)
		: base(context, LSMarbleActionType.ItemGeneration, marbleAmount, ITEM_TYPE_CODE)
	{
		this.workShopPlayerBuildingId = workShopPlayerBuilding.Id;
		this.itemId = itemMaterial.Item.Id;
		this.itemMaterialId = itemMaterial.Id;
		this.isReservation = isReservation ? 1 : 0;
	}

	public LSMarbleItemGenrationAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
		this.workShopPlayerBuildingId = (int)GetSafely<long>(data, DATA_KEY_WORK_SHOP_PLAYER_BUILDING_ID);
		this.itemId = (int)GetSafely<long>(data, DATA_KEY_ITEM_ID);
		this.itemMaterialId = (int)GetSafely<long>(data, DATA_KEY_ITEM_MATERIAL_ID);
		// Any stored value other than 1 runs the non-reservation branch in ExecuteAction.
		this.isReservation = (int)GetSafely<long>(data, DATA_KEY_IS_RESERBATION);
	}

	public PlayerBuilding WorkShopPlayerBuilding
	{
		get
		{
			return Context.Street.PlayerBuildings.Get(this.workShopPlayerBuildingId);
		}
	}

	public Item Item
	{
		get
		{
			return Context.Items.Get(this.itemId);
		}
	}

	public ItemMaterial ItemMaterial
	{
		get
		{
			return Context.ItemMaterials.Get(this.itemMaterialId);
		}
	}

	protected override void ExecuteAction()
	{
		// ローカルデータベースの ItemMaterial 更新が間に合っていない場合、offlineMasterから作る
		if (this.ItemMaterial == null && this.Item != null)
		{
			// The first material whose ItemId matches is taken. Overwriting itemMaterialId means a
			// later GetDataDictionary saves the replacement id, not the one that failed to
			// resolve.
			var itemMaterial = Context.ItemMaterials
				.Where(x => x.ItemId == this.Item.Id)
				.FirstOrDefault();
			if (itemMaterial != null)
			{
				this.itemMaterialId = itemMaterial.Id;
			}
		}

		// If any of the three still cannot be found, the action ends without starting generation
		// or sending a log.
		if (this.WorkShopPlayerBuilding == null ||
			this.Item == null ||
			this.ItemMaterial == null)
		{
			return;
		}

		// The reservation flag picks between reserving the generation and starting it immediately.
		if (this.isReservation == 1)
		{
			this.WorkShopPlayerBuilding.StartReservationGeneratingItem(ItemMaterial);
		}
		else
		{
			this.WorkShopPlayerBuilding.StartGeneratingItem(ItemMaterial);
		}

		// ログを送る
		try
		{
			// The log call gets the resolved Item and ItemMaterial objects, so it reflects any
			// fallback material picked above.
			APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToGenerateItem(MarbleAmount, LSGameManager.CurrentScene, this.Item, this.ItemMaterial);
		}
		catch (System.IO.IOException e)
		{
			Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
		}
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_WORK_SHOP_PLAYER_BUILDING_ID] = this.workShopPlayerBuildingId;
		dictionary[DATA_KEY_ITEM_ID] = this.itemId;
		dictionary[DATA_KEY_ITEM_MATERIAL_ID] = this.itemMaterialId;
		dictionary[DATA_KEY_IS_RESERBATION] = this.isReservation;
		return dictionary;
	}
}
