/*
 * Requests scores for a set of hsp_member_no values from get_ranking and returns them with the
 * highest score first. Two overloads turn friend profiles or friends into member numbers and
 * delegate to the list overload. That overload can append the current player's own number, writes
 * the JSON body with a JsonWriter and sends it. The reply callback stores the caller's handler in
 * OnFinished, parses and sorts the players list, then invokes the handler once and clears it.
 * GetRankingContainer is the read-only record for one parsed row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// ランキング取得APIレスポンス
/// </summary>
public class GetRankingContainer
{
    /// <summary>
    /// ランキングに並ぶ特別なプレイヤー。値はプレイヤー ID: Nonpu (ノンプー) は ID 2 の NPC の街。
    /// </summary>
    public enum RankingType
    {
        Nonpu = 2,
    }

    public GetRankingContainer(int player_id, string hsp_member_no, int score)
    {
        this.player_id = player_id;
        this.hsp_member_no = hsp_member_no;
        this.score = score;
    }

	/// <summary>
	/// プレイヤーID
	/// </summary>
	public int player_id { get; private set; }
	
	/// <summary>
	/// HSPメンバー番号
	/// </summary>
    public string hsp_member_no { get; private set; }

	/// <summary>
	/// スコア
	/// </summary>
    public int score { get; private set; }
}

/// <summary>
/// 他ユーザーのスコアを取得する
/// </summary>
public class GetRankingAPI : APISingletonModel<GetRankingAPI>
{
	public const string API_NAME = "get_ranking";

	/// <summary>
	/// ポストデータキー
	/// </summary>
	public const string POST_DATA_KEY_HSP_MEMBER_NOS = "hsp_member_nos";

	/// <summary>
	/// レスポンスデータキー
	/// </summary>
	private const string RESPONSE_DATA_KEY = "players";

	/// <summary>
	/// レスポンスデータキー
	/// </summary>
	private const string RESPONSE_DATA_KEY_ID = "id";

	/// <summary>
	/// HSP No
	/// </summary>
	private const string RESPONSE_DATA_KEY_HSP_MEMBER_NO = "hsp_member_no";

	/// <summary>
	/// スコア
	/// </summary>
	private const string RESPONSE_DATA_KEY_SCORE = "score";

	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

    /// <summary>
    /// 終了したら
    /// </summary>
    public Action<LSAPIResponse, List<GetRankingContainer>> OnFinished;

    /// <summary>
    /// ランキング取得API
    /// </summary>
    /// <param name="hsp_member_nos"></param>
	/// <param name="includeMe"></param>
    /// <param name="onFinished"></param>
    public void GetRanking(List<string> hsp_member_nos, bool includeMe = true, Action<LSAPIResponse, List<GetRankingContainer>> onFinished = null)
    {
		if (includeMe)
        {
			var lineProfileDataManager = new LineProfileDataManager();
			var lineProfileData = lineProfileDataManager.GetLineProfileData();

			if (lineProfileData == null)
			{
				Debug.LogWarning("loading line profile failed.");
			}
			else
            {
				// includeMe appends to the list the caller passed in, so that list is modified.
				// When the profile cannot be loaded, the request goes out without the player's own
				// number after the warning.
				hsp_member_nos.Add(lineProfileData.encryptedMidAsMemberNo);
			}
        }

        string data = GetStringForData(API_NAME, hsp_member_nos);
        CallByTypeAorB(API_NAME, TOKEN_METHOD, data, response =>
        {
            // The handler is assigned only when the reply arrives. GetRankingCallback then
            // consumes it and resets OnFinished to null after invoking it.
            OnFinished = onFinished;
            GetRankingCallback(response);
        });
    }

    public void GetRanking(List<LSFriendProfile> lineFriends, bool includeMe = true,Action<LSAPIResponse, List<GetRankingContainer>> onFinished = null)
    {
        List<string> hsp_member_nos = new List<string>();

        foreach (LSFriendProfile friend in lineFriends)
        {
            hsp_member_nos.Add(friend.EncryptedMid);
        }

        GetRanking(hsp_member_nos, includeMe, onFinished);
    }

    public void GetRanking(List<LSFriend> lineFriends, bool includeMe = true, Action<LSAPIResponse, List<GetRankingContainer>> onFinished = null)
    {
        List<string> hsp_member_nos = new List<string>();

        foreach (LSFriend friend in lineFriends)
        {
            // Friends without a LineProfile are left out of the request instead of causing an
            // error.
            if (friend.LineProfile == null) continue;
            hsp_member_nos.Add(friend.LineProfile.EncryptedMid);
        }

        GetRanking(hsp_member_nos, includeMe, onFinished);
    }

	/// <summary>
	/// コールバック
	/// </summary>
	/// <param name="response"></param>
    private void GetRankingCallback(LSAPIResponse response)
	{
		List<GetRankingContainer> list = null;
		// On failure the handler receives a null list, not an empty one.
		if (response.IsSucceeded)
        {
			list = GetSortedRankingFromResponse(response);
		}

		if (OnFinished != null)
			OnFinished(response, list);
		OnFinished = null;
	}

    #region 送信データ生成用
    /// <summary>
    /// For ["a","b"] the body is {"get_ranking":{"hsp_member_nos":["a","b"]}}, and an empty list
    /// gives an empty array.
    /// </summary>
    private string GetStringForData(string apiName, List<string> hsp_member_nos)
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter w = new JsonWriter(sb);

		w.WriteObjectStart();

		w.WritePropertyName(apiName);
		w.WriteObjectStart();

		w.WritePropertyName(POST_DATA_KEY_HSP_MEMBER_NOS);
		w.WriteArrayStart();
		foreach (var hsp_member_no in hsp_member_nos)
		{
			w.Write(hsp_member_no);
		}
		w.WriteArrayEnd();

		w.WriteObjectEnd();

		w.WriteObjectEnd();

		return sb.ToString();
	}
	#endregion

    /// <summary>
    /// レスポンスからスコアの高い順に並び変えてそれを返す
    /// </summary>
    /// <param name="response"></param>
    public List<GetRankingContainer> GetSortedRankingFromResponse(LSAPIResponse response)
	{
		var list = new List<GetRankingContainer>();
		var ranking_list = response.GetValue<IList>(API_NAME, "data", RESPONSE_DATA_KEY);

		if (ranking_list != null)
		{
			// Each row must have id, hsp_member_no and score. Values are read through ToString and
			// then parsed, so ints sent as strings or as JSON numbers both work. A missing key or
			// a non-integer value throws here.
			foreach (IDictionary dic in ranking_list)
			{
                int id = int.Parse(dic[RESPONSE_DATA_KEY_ID].ToString());
                string hsp_member_no = dic[RESPONSE_DATA_KEY_HSP_MEMBER_NO].ToString();
                int score = int.Parse(dic[RESPONSE_DATA_KEY_SCORE].ToString());


                list.Add(new GetRankingContainer(id, hsp_member_no, score));				
			}


		}

		//降順で並び変える
		list.Sort((GetRankingContainer a, GetRankingContainer b) => b.score - a.score);

		//返す
		return list;
	}
}
