/*
 * Loads the player's own profile in two requests, each awaited inside a coroutine by yielding once
 * per frame until a done flag is set: LoadMyProfile first, then QueryMids for the member number.
 * MyProfile and MyGeneratedLineFriendContainer are assigned only after both succeed, so they
 * always come from the same load. LoadDetail builds on Load and caches the detailed profile. The
 * nested callback classes adapt each API's callback interface to a lambda.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 自分の HSP プロフィールと、それから作った LINE のプロフィール・友だちデータ (ランキングなどで自分を並べるため) を持つ。
/// </summary>
public class LSMyProfileController : SE9Singleton<LSMyProfileController>
{
	/// <summary>自分のプロフィール (読み込めていなければ null)</summary>
	public HSPMyProfile MyProfile { get; private set; }

	/// <summary>自分の LINE プロフィール</summary>
	public LSFriendProfile MyGeneratedLineFriendContainer { get; private set; }

	/// <summary>友だちの一覧に並べる自分 (プレイヤーができてから読む。起動時の読み込みはプレイヤーを作る前)</summary>
	public LSFriend MyGeneratedFriendData
	{
		get {
			// Each read builds a new LSFriend from the encrypted mid and the current player's Id,
			// so it depends on LSGameManager.GameContext.Player being set.
			return MyGeneratedLineFriendContainer == null ? null
				: new LSFriend(MyGeneratedLineFriendContainer.EncryptedMid, LSGameManager.GameContext.Player.Id);
		}
	}

	/// <summary>
	/// 読み込みを試したがまだ読み込めていない (読み込み中か、失敗した)。
	/// </summary>
	public bool IsLoadTried { get; private set; }

	/// <summary>最後に詳しいプロフィールを読み込めなかったときの結果</summary>
	public HSPResult LastLoadDetailedError { get; private set; }

	HSPDetailedProfile myDetailedProfile;

	/// <summary>
	/// 自分のプロフィールを読み込む。forceReload が false で読み込み済みなら何もしない。
	/// </summary>
	public IEnumerator Load(bool forceReload = true)
	{
		if (!forceReload && MyProfile != null) {
			yield break;
		}
		// Cleared only at the end of a fully successful load; every early exit below leaves it
		// true.
		IsLoadTried = true;

		bool done = false;
		HSPMyProfile loaded = null;
		HSPMyProfile.LoadMyProfile(new LoadMyProfileCallback((profile, result) => {
			if (result.IsSuccess()) {
				loaded = profile;
			} else {
				SE9Logger.LogWarning("LoadMyProfile failed: " + result);
			}
			done = true;
		}));
		while (!done) {
			yield return null;
		}
		// MyProfile is assigned only further down, so a failed reload keeps the previous profile
		// in place.
		if (loaded == null) {
			yield break;
		}

		// The LINE mid of the player is looked up from the member number.
		long memberNo = loaded.GetMemberNo();
		string mid = null;
		done = false;
		HSPLine.QueryMids(new List<long> { memberNo }, new QueryMidsCallback((mids, result) => {
			if (result.IsSuccess() && mids != null) {
				// A member number missing from the result leaves mid null, which ends the load
				// below just as a failed query does.
				mids.TryGetValue(memberNo, out mid);
			} else {
				SE9Logger.LogWarning("QueryMids failed: " + result);
			}
			done = true;
		}));
		while (!done) {
			yield return null;
		}
		if (mid == null) {
			yield break;
		}

		MyProfile = loaded;
		var lineProfile = new HSPLine.HSPLineProfile(loaded.GetNickname(), mid,
			loaded.GetProfileImageURL(true), loaded.GetProfileImageURL(false), memberNo);
		MyGeneratedLineFriendContainer = new LSFriendProfile(lineProfile);
		IsLoadTried = false;
	}

	/// <summary>
	/// 自分の詳しいプロフィール (年齢・性別) を読み込んで callback に渡す。読み込めなければ null を渡し、
	/// 結果を LastLoadDetailedError に残す。
	/// </summary>
	public IEnumerator LoadDetail(bool forceReload, Action<HSPDetailedProfile> callback)
	{
		// A forced call reloads the base profile too; otherwise Load runs only when no profile is
		// loaded yet.
		if (forceReload || MyProfile == null) {
			yield return Load(forceReload);
		}
		if (MyProfile == null) {
			callback(null);
			yield break;
		}
		// The cached detail is reused only when not forcing; a failed earlier request set it to
		// null, so the next call asks again.
		if (!forceReload && myDetailedProfile != null) {
			callback(myDetailedProfile);
			yield break;
		}

		bool done = false;
		MyProfile.LoadDetailedProfile(new LoadDetailedProfileCallback((detailed, result) => {
			if (result.IsSuccess()) {
				myDetailedProfile = detailed;
				LastLoadDetailedError = null;
			} else {
				myDetailedProfile = null;
				LastLoadDetailedError = result;
			}
			done = true;
		}));
		while (!done) {
			yield return null;
		}
		// Every path through LoadDetail calls callback exactly once, passing null on any failure.
		callback(myDetailedProfile);
	}

	/// <summary>
	/// Each adapter only forwards the API's callback arguments to the lambda it was built with.
	/// </summary>
	class LoadMyProfileCallback : HSPMyProfile.HSPLoadMyProfileCB
	{
		readonly Action<HSPMyProfile, HSPResult> callback;
		public LoadMyProfileCallback(Action<HSPMyProfile, HSPResult> callback) { this.callback = callback; }
		public void OnMyProfileLoad(HSPMyProfile myProfile, HSPResult result) { callback(myProfile, result); }
	}

	class QueryMidsCallback : HSPLine.HSPQueryMidsCB
	{
		readonly Action<Dictionary<long, string>, HSPResult> callback;
		public QueryMidsCallback(Action<Dictionary<long, string>, HSPResult> callback) { this.callback = callback; }
		public void OnMidsReceive(Dictionary<long, string> midDictionary, HSPResult result) { callback(midDictionary, result); }
	}

	class LoadDetailedProfileCallback : HSPProfile.HSPLoadDetailedProfileCB
	{
		readonly Action<HSPDetailedProfile, HSPResult> callback;
		public LoadDetailedProfileCallback(Action<HSPDetailedProfile, HSPResult> callback) { this.callback = callback; }
		public void OnDetailedProfileLoad(HSPDetailedProfile detailedProfile, HSPResult result) { callback(detailedProfile, result); }
	}
}
