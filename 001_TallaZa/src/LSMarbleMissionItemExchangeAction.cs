/*
 * Records marbles spent to obtain mission items and, when executed, adds those items to the
 * player's inventory. As with the other marble actions, a live constructor and a dictionary
 * constructor mirror the four keys that GetDataDictionary writes. ExecuteAction increments the
 * item count first and then logs consumption, reporting logging exceptions without rethrowing
 * them.
 */
using System.Collections.Generic;
using TallaZa.Data;

/// <summary>
/// ミッションアイテムの交換に使ったマーブル数を記録するアクションのクラスです。
/// </summary>
public class LSMarbleMissionItemExchangeAction : LSMarbleRemoveAction
{
	/// <summary>
	/// このアクションのマーブルのアイテムタイプコードを表します。
	/// </summary>
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	/// <summary>
	/// Keys written by GetDataDictionary and read back by the dictionary constructor; the two must
	/// stay in step.
	/// </summary>
	public const string DATA_KEY_ITEM_ID = "itemId";
	public const string DATA_KEY_QUANTITY = "quantity";
	public const string DATA_KEY_ACTIVITY_ID = "activityId";
    public const string DATA_KEY_MISSION_ID = "missionId";

	private int itemId;
    private int missionId;

	/// <summary>
	/// LSMarbleMissionItemExchangeActionクラスのインスタンスを生成します。
	/// </summary>
	/// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="item"/> が null 参照です。</exception>
	public LSMarbleMissionItemExchangeAction(GameContext context, int removedMarbles, Item item, int quantity, int activityId, Mission mission)
		: base(context, LSMarbleActionType.MissionItemExchange, removedMarbles, ITEM_TYPE_CODE)
	{
		// Only the item's id is kept, so the Item property reads the item from Context again on
		// every access and can return null if it is no longer there.
		this.itemId = item.Id;
		this.Quantity = quantity;
        this.ActivityId = activityId;

        // Without a mission, missionId stays 0, and that 0 is what gets saved and logged.
        if (mission != null)
            this.missionId = mission.Id;
	}

	/// <summary>
	/// 指定されたデータ Dictionary から LSMarbleMissionItemExchangeAction クラスのインスタンスを初期化します。
	/// </summary>
	/// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="data"/> が null 参照です。</exception>
	/// <exception cref="System.Collections.Generic.KeyNotFoundException">必要な情報がデータ辞書に含まれていません。</exception>
	public LSMarbleMissionItemExchangeAction(GameContext context, Dictionary<string, object> data)
		: base(context, data)
	{
		// Each value is read as long and cast to int.
		this.itemId = (int)GetSafely<long>(data, DATA_KEY_ITEM_ID);
		this.Quantity = (int)GetSafely<long>(data, DATA_KEY_QUANTITY);
		this.ActivityId = (int)GetSafely<long>(data, DATA_KEY_ACTIVITY_ID);
        this.missionId = (int)GetSafely<long>(data, DATA_KEY_MISSION_ID);
	}

	/// <summary>
	/// ユーザーが持っていたアイテムを取得します。
	/// </summary>
	/// <exception cref="System.InvalidOperationException">JSON データからインスタンスが作られた場合、データベースローディングの前に呼び出される実行できる処理です。</exception>
	public Item Item
	{
		get { return Context.Items.Get(this.itemId); }
	}

	/// <summary>
	/// アイテムの数量を取得します。
	/// </summary>
	public int Quantity { get; private set; }

	/// <summary>
	/// アイテム目標の ID を取得します。
	/// </summary>
	public int ActivityId { get; private set; }

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_ITEM_ID] = this.itemId;
		dictionary[DATA_KEY_QUANTITY] = this.Quantity;
		dictionary[DATA_KEY_ACTIVITY_ID] = this.ActivityId;
        dictionary[DATA_KEY_MISSION_ID] = this.missionId;
		return dictionary;
	}

	protected override void ExecuteAction()
	{
		// The inventory change is made before logging, so it stands even if logging throws.
		Context.Street.PlayerItems.IncrementItem(this.itemId, this.Quantity);
		try
		{
            // The log call receives the marble amount, the current scene, the mission id cast to
            // missions_id, the item id and the quantity.
            APISingletonModel<LogConsumptionAPI>.Instance.LogMissionWaitTimeShorten(this.MarbleAmount, LSGameManager.CurrentScene, (missions_id)this.missionId, this.itemId, this.Quantity);
		}
		catch (System.IO.IOException e)
		{
			UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
		}
		catch (System.Exception e)//SET-3477　例外が発生しても処理を継続する
		{
			UnityEngine.Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException, -1f);
		}
	}
}
