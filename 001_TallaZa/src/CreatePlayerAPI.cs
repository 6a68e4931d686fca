/*
 * Registers a new player. It builds a create_player request from a user name, the stored profile
 * data and device info, then sends it with the DID token. The reply comes back as a Response
 * subclass of LSAPIResponse that copies the base reply and adds an IsNewPlayer check. The Promise
 * overload does the work, and the Action overload funnels both outcomes into a single handler.
 * When no profile is stored, the profile fields are skipped with an error log; gender and age are
 * sent only when known.
 */
using System;
using System.Text;
using System.Collections.Generic;

using LitJson;
using EVVEVEX.Promise;
using TallaZa.Data.Dictionary;

/// <summary>
/// プレイヤー作成 API
/// </summary>
public class CreatePlayerAPI : APISingletonModel<CreatePlayerAPI>
{

    #region JSON API に渡すデータ構造

    public const string API_NAME = "create_player";

    // 入力データ key
    private const string INPUT_KEY_DATA_USER_NAME = "user_name";
    private const string INPUT_KEY_DATA_HSP_MEMBER_NO = "hsp_member_no";
    private const string INPUT_KEY_DATA_SNO = "sno";
    private const string INPUT_KEY_DATA_PLAYER_TYPE = "player_type";
    private const string INPUT_KEY_DATA_GENDER_TYPE = "gender_type";
    private const string INPUT_KEY_DATA_AGE = "age";
    private const string INPUT_KEY_DATA_DEVICE = "device";
    private const string INPUT_KEY_DATA_OS_VERSION = "os_version";
    private const string INPUT_KEY_DATA_PUSH_ID = "push_id";
    private const string INPUT_KEY_DATA_INVITE_CODE = "invite_code";

    // 出力データ key
    public const string OUTPUT_KEY_PLAYER_ID = "player_id";
    /// <summary>
    /// These keys are public so callers can read the matching fields from the reply's create_player
    /// → data object with GetValue.
    /// </summary>
    public const string OUTPUT_KEY_INSTALL_KEY = "install_key";
    public const string OUTPUT_KEY_NEW_PLAYER = "new_player";
    public const string OUTPUT_KEY_HEART_OF_BE_INVITED = "heart_of_be_invited";
    public const string OUTPUT_KEY_INVITED_MEMBER_NOS = "invited_member_nos";

    // プレイヤータイプ
    public const int PLAYER_TYPE_NORMAL = 0;
    public const int PLAYER_TYPE_GUEST = 1;

    #endregion

    /// <summary>
    /// Sends the DID token rather than a player ID.
    /// </summary>
    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.DID;

    /// <summary>
    /// The new modifier hides a member named Response that this class inherits from its base.
    /// </summary>
    public new class Response : LSAPIResponse
    {
        public Response(LSAPIResponse baseResp)
        {
            // Copies the base reply's state into this instance, so the wrapper exposes the same
            // values as the reply it came from.
            baseResp.CopyTo(this);
        }
        /// <summary>
        /// 新規ユーザーフラグ（値が 1 なら新規ユーザー）
        /// </summary>
        public bool IsNewPlayer
        {
            get {
                // Reads create_player → data → new_player; any value other than 1, including 0,
                // counts as an existing player.
                int val = GetValue<int>(API_NAME, "data", OUTPUT_KEY_NEW_PLAYER);
                return (val == 1);
            }
        }
    }

    #region コールバックハンドラ


    /// <summary>
    /// プレーヤー作成 API のエントリポイント。
    /// 作成成功を示す Response を返し、失敗時は Failure から取得できる転送オブジェクトを渡します。
    /// </summary>
    public void Call(string username, Action<Response> onFinish)
    {
        // A null handler is replaced by a no-op, so the callback below never invokes null.
        onFinish = onFinish ?? SE9UnityTools.Noop;

        // Success and failure both deliver a Response here, so the handler must check IsSucceeded
        // to tell them apart.
        Call(username).Callback<Response>(onFinish, onFinish);
    }


    public IPromise<Response> Call(string username)
    {
        IDeferred<Response> deferred = EVVEVEX.Promise.Promise.Defer<Response>();

        try {
            // HTTP REQUEST SEND

            string sendData = GetStringForData(username);

            CallByTypeAorB(API_NAME, TOKEN_METHOD, sendData)
            .Then((baseResp => {
                // 成功時レスポンス
                var newPlayerApiResp = new Response(baseResp);

                // The reply is wrapped before the check, so a failed reply still reaches the
                // caller as a Response and not as a bare LSAPIResponse.
                if (newPlayerApiResp != null && newPlayerApiResp.IsSucceeded) {
                    deferred.OnSuccess(newPlayerApiResp);
                }
                else {
                    deferred.OnFailure(newPlayerApiResp);
                }
            }))
            .Catch<LSAPIResponse>(errorResp => {
                // Error replies typed as LSAPIResponse are wrapped too; any other error is passed
                // on unchanged by the next Catch.
                deferred.OnFailure(new Response(errorResp));
            })
            .Catch((error => {
                deferred.OnFailure(error);
            }));

        }
        catch (Exception e) {
            // Exceptions thrown while building the request, for example while reading profile or
            // device data, become a rejected promise.
            deferred.OnFailure(e);
        }

        return deferred.Promise;

    }
    #endregion

    #region 非公開メソッド

    /// <summary>
    /// With a stored profile of unknown gender and age 0, the output is
    /// {"create_player":{"user_name":…,"hsp_member_no":…,"sno":…,"player_type":n,"device":d,"os_version":v}}.
    /// </summary>
    private string GetStringForData(string username)
    {
        LineProfileDataManager lineProfileDataManager = new LineProfileDataManager();
        LineProfileData lineProfileData = lineProfileDataManager.GetLineProfileData();

        StringBuilder postData = new StringBuilder();
        JsonWriter writer = new JsonWriter(postData);

        writer.WriteObjectStart();
        {
            writer.WritePropertyName(API_NAME);
            {
                writer.WriteObjectStart();
                {
                    writer.WritePropertyName(INPUT_KEY_DATA_USER_NAME);
                    writer.Write(username);

                    // Without stored profile data the request is still sent, but it carries only
                    // user_name, device and os_version.
                    if (lineProfileData == null) {
                        SE9Logger.LogError("no line profile data.");
                    }
                    else {
                        writer.WritePropertyName(INPUT_KEY_DATA_HSP_MEMBER_NO);
                        writer.Write(lineProfileData.encryptedMidAsMemberNo);

                        writer.WritePropertyName(INPUT_KEY_DATA_SNO);
                        writer.Write(lineProfileData.sno);

                        int playerType = lineProfileData.playerType;
                        writer.WritePropertyName(INPUT_KEY_DATA_PLAYER_TYPE);
                        writer.Write(playerType);

                        // Unknown gender is left out; a known gender is sent as its enum number in
                        // string form, so a value of 2 sends "2".
                        if (lineProfileData.gender != HSPDetailedProfile.HSPGender.Unknown) {
                            // 性別の数値を文字列にして送信します
                            writer.WritePropertyName(INPUT_KEY_DATA_GENDER_TYPE);
                            writer.Write(((int)lineProfileData.gender).ToString());
                        }

                        // 年齢が取得できている場合のみ送信します。
                        if (lineProfileData.age > 0) {
                            writer.WritePropertyName(INPUT_KEY_DATA_AGE);
                            writer.Write(lineProfileData.age);
                        }
                    }

                    // Device type and OS version are sent whether or not profile data exists.
                    int deviceTypeInt = APIUtil.GetDeviceType();
                    writer.WritePropertyName(INPUT_KEY_DATA_DEVICE);
                    writer.Write(deviceTypeInt);

                    string deviceOsVersion = APIUtil.GetPlayerDeviceOsVersion();
                    writer.WritePropertyName(INPUT_KEY_DATA_OS_VERSION);
                    writer.Write(deviceOsVersion);
                }
                writer.WriteObjectEnd();
            }

            writer.WriteObjectEnd();


        }

        return postData.ToString();
    }

    #endregion

}
