/*
 * Fetches friend records for a list of member numbers and turns each row of the reply's player
 * table into an LSFriend. The numbers go out in an hsp_member_nos array under get_friends, sent
 * with the player-ID token. Conversion runs only when the reply succeeded and has decrypted
 * content; otherwise the callback receives null for the list. Countdown fields arrive as remaining
 * seconds and are turned into absolute local times when the reply is parsed.
 */
using System;
using System.Text;
using System.Collections.Generic;

using LitJson;

using TallaZa.Data;
using TallaZa.Data.Dictionary;


/// <summary>
/// 友達一覧 API
/// </summary>
public class FriendsAPI : APISingletonModel<FriendsAPI>
{
    // JSON API 用の key

    private const string API_NAME = "get_friends";

    // POST データの key

    private const string POST_KEY_ID = "id";

    // LSFriend が持つ、レスポンスで受け取る値の key

    private const string POST_KEY_CAN_INVITE = "can_invite";
    private const string POST_KEY_ASKED_FOR_HARAPEKO_HELP_TO_ME = "asked_for_harapeko_help_to_me";
    private const string POST_KEY_EXISTS_HARAPEKO = "exists_harapeko";
    private const string POST_KEY_HARAPEKO_REMAINING_SECONDS = "harapeko_remaining_seconds";
    private const string POST_KEY_LAST_HELPED_DATETIME = "last_helped_datetime";
    private const string POST_KEY_IS_LUCKY_FRIEND = "is_lucky_friend";

    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;


    private const string POST_KEY_HSP_MEMBER_NOS = "hsp_member_nos";
    private const string POST_KEY_HSP_MEMBER_NO = "hsp_member_no";

    #region コールバックハンドラ

    /// <summary>
    /// 友人一覧データを取得するエントリポイント。
    /// 
    /// コールバック
    /// 成功時：List&lt;LSFriend&gt; をパラメータに、メタ情報などの LSAPIResponse とともに呼び出されます。
    /// </summary>
    public void GetFriendList(List<string> lineFriendHashMidNos, Action<LSAPIResponse, List<LSFriend>> callback)
    {
        // The callback gets null, not an empty list, on failure or when decrypted data is missing,
        // so callers must tell null apart from having no friends.
        CallByTypeAorB(API_NAME, TOKEN_METHOD, GetStringForData(lineFriendHashMidNos), new APICallback((response) => {
            List<LSFriend> friendsDataList = null;
            if (response.IsSucceeded && response.DecryptedResponse != null) {
                friendsDataList = GetFriendDataFromResponse(response);
            }
            callback(response, friendsDataList);
        }));
    }

    #endregion
    // API 用データ整形

    /// <summary>
    /// 友達取得 API 用にデータを整形します。
    /// </summary>
    private string GetStringForData(List<string> lineFriendHashMidNos)
    {
        // For ["a","b"] the output is {"get_friends":{"hsp_member_nos":["a","b"]}}. An empty list
        // sends an empty array, and a null list throws in the foreach before any request is sent.
        StringBuilder postData = new StringBuilder();
        JsonWriter writer = new JsonWriter(postData);

        writer.WriteObjectStart();
        {
            writer.WritePropertyName(API_NAME);
            {
                writer.WriteObjectStart();
                {
                    writer.WritePropertyName(POST_KEY_HSP_MEMBER_NOS);
                    {
                        writer.WriteArrayStart();
                        foreach (string lineFriendHashMidNo in lineFriendHashMidNos) {
                            writer.Write(lineFriendHashMidNo);
                        }
                        writer.WriteArrayEnd();
                    }
                }
                writer.WriteObjectEnd();
            }

            writer.WriteObjectEnd();
        }


        return postData.ToString();
    }

    // 戻って来たデータを利用しやすいようにラップします。

    /// <summary>
    /// プレイヤー にて一覧取得した友達データを組み立てます。
    /// </summary>
    /// <returns>友達データ</returns>
    /// <param name="response">HTTP リクエストで戻って来たデータ</param>
    private List<LSFriend> GetFriendDataFromResponse(LSAPIResponse response)
    {
        List<LSFriend> result = new List<LSFriend>();
        // Reads get_friends → data → the table name derived from the Player entity type; the value
        // is a list of row dictionaries.
        System.Collections.IList dict = response.GetValue<System.Collections.IList>(API_NAME, "data", EntityUtils.GetTableNameFromEntityType(typeof(Player)));

        if (dict != null) {
            foreach (System.Collections.IDictionary row in dict) {
                // Convert.ToString turns a missing (null) member number into an empty string.
                string hspMemberNo = Convert.ToString(row[POST_KEY_HSP_MEMBER_NO]);
                LSFriend friendData;
                // A missing or null id marks a friend who has no player, stored with -1 as the
                // player ID.
                object playerId = row[POST_KEY_ID];
                if (playerId != null) {
                    friendData = new LSFriend(hspMemberNo, Convert.ToInt32(playerId));
                }
                else {
                    friendData = new LSFriend(hspMemberNo, -1); // プレイヤーIDなし
                }
                // Missing flags become false, because Convert.ToBoolean(null) returns false.
                friendData.isCanInvite = Convert.ToBoolean(row[POST_KEY_CAN_INVITE]);
                friendData.askedForHarapekoHelpToMe = Convert.ToBoolean(row[POST_KEY_ASKED_FOR_HARAPEKO_HELP_TO_ME]);
                friendData.existsHarapeko = Convert.ToBoolean(row[POST_KEY_EXISTS_HARAPEKO]);
                int remainSec = Convert.ToInt32(row[POST_KEY_HARAPEKO_REMAINING_SECONDS]);
                // Remaining seconds are anchored to the local clock at parse time, so 90 gives a
                // limit 90 seconds after parsing. A missing value converts to 0, which gives the
                // current time.
                friendData.harapekoLimitTime = LSDateTime.LocalNow.AddSeconds(remainSec);
                // A missing date converts to DateTime.MinValue; string values are parsed with the
                // current culture.
                friendData.lastHelpedDateTime = Convert.ToDateTime(row[POST_KEY_LAST_HELPED_DATETIME]);
                friendData.isLuckyFriend = Convert.ToBoolean(row[POST_KEY_IS_LUCKY_FRIEND]);
                result.Add(friendData);
            }
        }
        return result;
    }
}
