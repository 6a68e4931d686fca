using System.Collections.Generic;

/// <summary>
/// ハラペコ報酬受け取り情報。
/// </summary>
public class PlayerHarapekoRewardReceiver
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public PlayerHarapekoRewardReceiver()
	{
	}
	
	/// <summary>
	/// プレイヤーのハラペコ情報。
	/// </summary>
	public PlayerHarapekoModelData PlayerHarapekoData { get; set; }
	
	/// <summary>
	/// 受け取ったプレイヤーのプレイヤーID。
	/// </summary>
	public int PlayerId { get; set; }
	
	/// <summary>
	/// 報酬を受け取り済みか。
	/// </summary>
	public bool HasAlreadyReceived { get; set; }
	
	/// <summary>
	/// 行っているゲームプレイが自分か。
	/// </summary>
	public bool IsMe
	{
		get
		{
			// Compares against the player of the current game context, so the answer changes when
			// that context's player changes.
			var player = LSGameManager.GameContext.Player;
			return player.Id == PlayerId;
		}
	}
	
	/// <summary>
	/// 引数のディクショナリからハラペコ報酬受け取り情報を作成する。
	/// </summary>
	/// <param name="playerHarapekoData">プレイヤーのハラペコ情報。</param>
	/// <param name="dic">引数のディクショナリ。</param>
	public static PlayerHarapekoRewardReceiver CreateFromDictionary(PlayerHarapekoModelData playerHarapekoData, Dictionary<string,object> dic)
	{
		var model = new PlayerHarapekoRewardReceiver();
		model.PlayerHarapekoData = playerHarapekoData;
		// Both keys are read through the response converter, so a missing or malformed node fails
		// here rather than leaving defaults silently.
		model.PlayerId = APIUtil.FindNodeAndConvert<int>(dic, "received_player_id");
		model.HasAlreadyReceived = APIUtil.FindNodeAndConvert<bool>(dic, "is_received");
		
		return model;
	}
}
