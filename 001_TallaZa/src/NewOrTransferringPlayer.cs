/// <summary>
/// 登録データ (registrationData.newPlayer、サーバーの "new_player") の値: 新規か、別の端末からの引き継ぎか。
/// </summary>
public enum NewOrTransferringPlayer
{
	Transferring	= 0,
	New				= PlayerRegistrationDataManager.NEW_PLAYER,
}
