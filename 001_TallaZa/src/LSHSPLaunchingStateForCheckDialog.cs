/// <summary>
/// 起動時の HSP の状態 (HSPServiceProperties.HSPLaunchingState) を、確認ダイアログを出したあとに続けてよいかの判断に使う。
/// </summary>
public static class LSHSPLaunchingStateForCheckDialog
{
	public class HSPLaunchingStateUtil
	{
		private static HSPLaunchingStateUtil instance;

		public static HSPLaunchingStateUtil GetInstance()
		{
			if (instance == null) {
				instance = new HSPLaunchingStateUtil();
			}
			return instance;
		}

		/// <summary>
		/// ログインし直す必要があるか (ユーザーが無効になった)。
		/// </summary>
		public bool NeedReLogin(HSPServiceProperties.HSPLaunchingState state)
		{
			return state == HSPServiceProperties.HSPLaunchingState.INVALID_USER;
		}

		/// <summary>
		/// このゲーム用のハンドルネームに変える必要があるか。
		/// 今の SDK の起動状態にはハンドルネームの変更を求める状態がないので、どの状態でも false。
		/// </summary>
		public bool NeedHSPChangeHandlenameForThisGame(HSPServiceProperties.HSPLaunchingState state)
		{
			return false;
		}
	}
}
