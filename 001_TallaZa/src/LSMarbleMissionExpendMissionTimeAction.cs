using System.Collections.Generic;
using TallaZa.Data;

/// <summary>
/// ミッションの時間を伸ばす時に消費したマーブルを記録するアクションのクラスです。
/// </summary>
public class LSMarbleMissionExpendMissionTimeAction : LSMarbleRemoveAction
{
	/// <summary>
	/// このアクションのマーブルのアイテムタイプコードを表します。
	/// </summary>
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

	private const string DATA_KEY_SCENE_ID = "sceneId";
	private const string DATA_KEY_PLAYER_MISSION_ID = "playerMissionId";

	private int playerMissionId;
	private int sceneId;

	/// <summary>
	/// LSMarbleMissionExpendMissionTimeActionクラスのインスタンスを生成します。
	/// </summary>
	/// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="playerMissionTableItem"/> が null 参照です。</exception>
	public LSMarbleMissionExpendMissionTimeAction(GameContext context, int marbleAmount, PlayerMission playerMissionTableItem, scenes_id sceneId)
		: base(context, LSMarbleActionType.MissionExpendTime, marbleAmount, ITEM_TYPE_CODE)
	{
		if (playerMissionTableItem != null)
		{
			this.playerMissionId = playerMissionTableItem.Id;
		}

		if (sceneId != scenes_id.None)
		{
			this.sceneId = (int)sceneId;
		}
	}

	/// <summary>
	/// 指定されたデータ Dictionary から LSMarbleMissionExpendMissionTimeAction クラスのインスタンスを初期化します。
	/// </summary>
	/// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="data"/> が null 参照です。</exception>
	/// <exception cref="System.Collections.Generic.KeyNotFoundException">必要な情報がデータ辞書に含まれていません。</exception>
	public LSMarbleMissionExpendMissionTimeAction(GameContext context, Dictionary<string, object> data)
		: base(context, data)
	{
		// A sceneId of 0 on the way back in stands for the scenes_id.None that the constructor
		// skipped storing.
		this.sceneId = (int)GetSafely<long>(data, DATA_KEY_SCENE_ID);
		this.playerMissionId = (int)GetSafely<long>(data, DATA_KEY_PLAYER_MISSION_ID);
	}

	protected override void ExecuteAction()
	{
		// Reads through the global game context rather than Context, and a missing mission is
		// skipped.
		var playerMissionTableItem = LSGameManager.GameContext.Street.PlayerMissions.Get(this.playerMissionId);
		if (playerMissionTableItem == null)
		{
			return;
		}
		// The mission is continued before logging, so a logging failure cannot undo the extension.
		playerMissionTableItem.ContinueMission();
		try
		{
			APISingletonModel<LogConsumptionAPI>.Instance.LogExpendMissionTime(this.MarbleAmount, (scenes_id)this.sceneId, playerMissionTableItem.MissionId);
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

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_SCENE_ID] = this.sceneId;
		dictionary[DATA_KEY_PLAYER_MISSION_ID] = this.playerMissionId;
		return dictionary;
	}
}
