using System;
using System.Collections.Generic;

/// <summary>
/// 画面から使うサーバー呼び出しのまとめ。
/// </summary>
public static class LSNetManager
{
	/// <summary>
	/// ペットの日記の page ページ目を読み込む。ペットがおでかけ中かどうかは PetManager から。
	/// 失敗しても callback は呼ばれ、日記は空、次のページはなし。
	/// </summary>
	public static void PlayerPetDiary(int page, Action<LSAPIResponse, List<PlayerPetDiary>, bool> callback)
	{
		bool petExistsInLoft = !SE9Singleton<PetManager>.Instance.petHasGoneOut;
		APISingletonModel<GetPetDiariesAPI>.Instance.Call(petExistsInLoft, page, callback);
	}
}
