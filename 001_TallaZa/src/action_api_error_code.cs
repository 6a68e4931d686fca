/// <summary>
/// アクション (再送つきのサーバー呼び出し) が見るサーバーのエラーコード。値は APIUtil.ERROR_CODE_* と同じ。
/// </summary>
public enum action_api_error_code
{
	/// <summary>招待の上限に達していて、招待の報酬アイテムはもらえない</summary>
	NO_ITEM = APIUtil.ERROR_CODE_INVITATION_UPPER_LIMIT,
	/// <summary>招待成功の報酬はもう受け取っている</summary>
	ALREADY_REWARDED = APIUtil.ERROR_CODE_RECEIVE_INVITE_SUCCESS_REWARDS_ALREADY_RECEIVED,
	/// <summary>招待メッセージはもう記録されている</summary>
	PLAYER_MESSAGE_RECORD_EXISTING = APIUtil.ERROR_CODE_SAVE_INVITATION_MESSAGE_ALREADY_RECEIVED,
}
