/// <summary>
/// 登録データ (registrationData.newPlayer、サーバーの "new_player") の値。新規は PlayerRegistrationDataManager.NEW_PLAYER。
/// </summary>
public enum NewOrTransferringPlayer
{
	Transferring	= 0,
}
