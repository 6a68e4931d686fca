/// <summary>
/// プレイヤー作成時にサーバーへ送るアカウントの種類 (GameStartingSequence.GetMyPlayerType)。
/// </summary>
public enum PlayerType
{
	User	= 0,	// LINE アカウントでログイン
	Guest	= 1,	// ゲストログイン
}
