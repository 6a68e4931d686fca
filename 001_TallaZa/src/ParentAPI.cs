/*
 * Base component through which the API classes reach the server. The CallByTypeAorB overloads all
 * lead into the one taking a compression flag. It builds a signed request body asynchronously,
 * posts it with custom headers in a coroutine, and routes the HTTP result to ServerAccessCallback.
 * That method parses the result into an LSAPIResponse, checks for a master data update, hands the
 * response to the caller and then checks for maintenance. Exceptions while building, sending or
 * parsing reach onException rather than the callback. CallByTypeC queues a request whose response
 * is not awaited.
 */
using BestHTTP;
using TallaZa.Data;
using EVVEVEX.Promise;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ParentAPI : SE9MonoBehaviour
{
    #region Constant

    public const String INPUT_KEY_ID = "id";
    public const String INPUT_KEY_DID = "did";
    public const String INPUT_KEY_DATA = "data";
    public const String INPUT_KEY_DEVICE_TYPE = "device_type";
    public const String INPUT_KEY_IV = "iv";
    public const String INPUT_KEY_TOKEN = "token";
    public const String INPUT_KEY_DATETIME = "datetime";
    public const String INPUT_KEY_REQUEST_NO = "request_no";
    public const String INPUT_KEY_LANGUAGE_CODE = "language_code";
    public const String INPUT_KEY_REGION_CODE = "region_code";
    public const String INPUT_KEY_TIME_OFFSET = "time_offset";
    public const String INPUT_KEY_APP_VERSION = "app_version";
    public const String INPUT_KEY_COMPRESS = "compress";

    public const String OUTPUT_KEY_ERROR = "error";
    public const String OUTPUT_KEY_ERROR_CODE = "code";
    public const String OUTPUT_KEY_ERROR_MESSAGE = "message";
    public const String OUTPUT_KEY_METHOD = "method";
    public const String OUTPUT_KEY_IV = "iv";
    public const String OUTPUT_KEY_DATA = "data";
    public const String OUTPUT_KEY_DATA_RESULT = "result";

    public const String OUTPUT_KEY_DATA_ERROR = "error";
    public const String OUTPUT_KEY_DATA_MESSAGE = "message";
    public const String OUTPUT_KEY_DATA_DATA = "data";

    #endregion

    /// <summary>
    /// Set by OnDestroy and checked after each asynchronous step, so a destroyed component sends
    /// nothing further and runs no callback on success.
    /// </summary>
    private bool destroyed = false;

    protected virtual void Awake()
    {

    }

    #region Call API Request

    public IPromise<LSAPIResponse> CallByTypeAorB(String API_NAME, APIUtil.SendTokenMethod tokenMethod, String postDataJson)
    {
        // Resolves with a succeeded response; rejects with a failed response, or with the
        // exception when the request could not be built, sent or parsed.
        return Promise<LSAPIResponse>.Create((resolve, reject) =>
        {
            CallByTypeAorB(API_NAME, tokenMethod, postDataJson, resp =>
            {
                if (resp.IsSucceeded)
                {
                    resolve(resp);
                }
                else
                {
                    reject(resp);
                }
            }, (Exception e) => reject(e));
        });
    }

    /// <summary>
    /// API入口ゲートです。サーバーからのレスポンスを受け取った時に呼ばれるコールバックも指定できます。
    /// </summary>
    /// <param name="API_NAME">API名称</param>
    /// <param name="tokenMethod">Tokenなどを送信するかどうかのフラグ</param>
    /// <param name="postDataJson">リクエストパラメータ(Dictionary)をJson形式で渡してください。</param>
    /// <param name="callback">APIリクエスト後に確認できるAPIResponseが入ったコールバック。delegate APICallback(LSAPIResponse resp)</param>
    public void CallByTypeAorB(String API_NAME, APIUtil.SendTokenMethod tokenMethod, String postDataJson, APICallback callback, Action<float> onProgress = null)
    {
        // A null callback becomes a no-op, and exceptions are only logged through
        // Debug.LogException, since this overload takes no handler.
        callback = callback ?? (_ => { });
        CallByTypeAorB(API_NAME, tokenMethod, postDataJson, r => callback(r), Debug.LogException, onProgress);
    }

    /// <summary>
    /// API入口ゲートです。サーバーからのレスポンスを受け取った時に呼ばれるコールバックも指定できます。
    /// </summary>
    /// <param name="API_NAME">API名称</param>
    /// <param name="tokenMethod">Tokenなどを送信するかどうかのフラグ</param>
    /// <param name="postDataJson">リクエストパラメータ(Dictionary)をJson形式で渡してください。</param>
    /// <param name="callback">APIリクエスト後に確認できるAPIResponseが入ったコールバック。delegate APICallback(LSAPIResponse resp)</param>
    public void CallByTypeAorB(String apiName, APIUtil.SendTokenMethod tokenMethod, String postDataJson, Action<LSAPIResponse> callback, Action<Exception> onException, Action<float> onProgress = null)
    {
        // Requests made through this overload are never compressed.
        this.CallByTypeAorB(apiName, tokenMethod, postDataJson, false, callback, onException, onProgress);
    }


    /// <summary>
    /// API入口ゲートです。サーバーからのレスポンスを受け取った時に呼ばれるコールバックも指定できます。
    /// </summary>
    /// <param name="API_NAME">API名称</param>
    /// <param name="tokenMethod">Tokenなどを送信するかどうかのフラグ</param>
    /// <param name="postDataJson">リクエストパラメータ(Dictionary)をJson形式で渡してください。</param>
    /// <param name="callback">APIリクエスト後に確認できるAPIResponseが入ったコールバック。delegate APICallback(LSAPIResponse resp)</param>
    public void CallByTypeAorB(String apiName, APIUtil.SendTokenMethod tokenMethod, String postDataJson, bool compressRequestData, Action<LSAPIResponse> callback, Action<Exception> onException, Action<float> onProgress = null)
    {
        // A null handler becomes a no-op, so the later steps can call it unconditionally.
        onException = onException ?? SE9UnityTools.Noop;

        SE9Logger.LogWrite(LogLevel.Debug, () => string.Format("[ParentAPI.CallByTypeAorB]ApiName: {0} Body: {1}", apiName, postDataJson));

        try
        {
            var gameManager = LSGameManager.Instance;
            var gameContext = LSGameManager.GameContext;
            var settings = gameContext.EnvironmentSettings;
            var player = gameContext != null ? gameContext.Player : null;
            var appVersion = gameManager != null ? gameManager.appVersion : string.Empty;

            // Compression needs both the caller's request and the environment setting; with no
            // settings loaded, the caller's choice stands.
            if (compressRequestData && settings != null && !settings.EnableApiRequestCompression)
            {
                Debug.Log("API request compression disabled by EnvironmentSettings");
                compressRequestData = false;
            }

            // acceptCompressedResponse is passed as true whether or not the request itself is
            // compressed.
            APIUtil.CreateRequestBodyAsync(
                    postDataJson,
                    tokenMethod,
                    player,
                    appVersion,
                    compressRequestData: compressRequestData,
                    acceptCompressedResponse: true)
                .Then(signedData =>
                {
                    // A component destroyed while the body was being built sends nothing and calls
                    // neither the callback nor onException.
                    if (this.destroyed) { return; }

                    var headers = new Dictionary<String, String>
                    {
                        { "Content-Type", "application/x-www-form-urlencoded" },

                        // Hack to avoid double-compression problem.
                        // * BestHTTP automatically adds internal accept-encoding header in every request
                        // * IIS5 sends compressed response if it has "Content-Encoding: gzip" header
                        // So BestHTTP always gets ErrorTooSmallBodyDataLength error.
                        { "Accept-Encoding", String.Empty }
                    };

                    // Added only when compression survived the settings check, matching the body
                    // built with the same flag.
                    if (compressRequestData)
                    {
                        headers.Add("X-Content-Encoding", "ldg-zip");
                    }

                    // Exceptions thrown by the sending coroutine are reported to onException
                    // instead of escaping.
                    TryCoroutine(
                        SE9ServerAccess.Instance.SendDataTypeAorB(apiName, signedData, headers, (req, resp) =>
                        {
                            this.ServerAccessCallback(req, resp, callback, onException);
                        }, onProgress, onException),
                        exp =>
                        {
                            onException(exp);
                        });
                })
                .Catch(e =>
                {
                    // Rejection values that are not exceptions are wrapped, carrying their
                    // ToString text.
                    onException(e is Exception ? (Exception)e : new Exception(e.ToString()));
                });

        }
        catch (Exception e)
        {
            // Catches synchronous failures that occur before the asynchronous body creation
            // starts.
            onException(e);
        }
    }

    /// <summary>
    /// API入口ゲートです。サーバーからのレスポンスは受け取りませんし、存在しないと見なします。
    /// 基本的には読み込みが完了した段階でバックグラウンドで連続的にAPI通信しながら操作の動作を取るようなことがしたい時に使ってください。
    /// </summary>
    /// <param name="API_NAME">API名称</param>
    /// <param name="tokenMethod">Tokenなどを送信するかどうかのフラグ</param>
    /// <param name="postDataJson">リクエストパラメータ(Dictionary)をJson形式で渡してください。</param>
    public void CallByTypeC(String API_NAME, APIUtil.SendTokenMethod tokenMethod, String dataJson)
    {
        // Hands the request to the post looper and returns at once; there is no callback or error
        // handler.
        LSAPIPostDataInformation pInfo = new LSAPIPostDataInformation(API_NAME, dataJson, tokenMethod);
        SE9ServerAccess.Instance.SendDataTypeC(pInfo, LSAPIPostLooper.Instance);
    }

    #endregion

    #region Parse Response Data

    /// <summary>
    /// 共通のサーバーコールバック
    /// </summary>
    /// <param name="req">投げたリクエスト</param>
    /// <param name="resp">サーバーが返したレスポンス</param>
    /// <param name="continuation">継続</param>
    // ReSharper disable ParameterHidesMember
    public void ServerAccessCallback(HTTPRequest req, HTTPResponse resp, Action<LSAPIResponse> continuation, Action<Exception> onException)
    // ReSharper restore ParameterHidesMember
    {
        SE9Logger.LogDebug("________________________ServerAccessCallback____________________________________");
        // Parsing runs asynchronously; if it fails, the error goes to onException and the
        // continuation is never called.
        LSAPIResponse.CreateAsync(req, resp)
            .Then(apiResp =>
            {
                // Results arriving after OnDestroy are dropped before logging, the continuation
                // and the reboot checks.
                if (this.destroyed) { return; }

                // レスポンスログ
                if (apiResp.IsSucceeded)
                {
                    SE9Logger.LogWrite(LogLevel.Debug, () =>
                    {
                        var asJson = MiniJSON.Json.Serialize(apiResp.DecryptedResponse);
                        return string.Format("[ParentAPI.ServerAccessCallback]API Request Succeeded[len={0}]: {1}", asJson.Length, asJson);
                    });

                    // A LastSyncAt of DateTime.MinValue means no sync has happened yet, so the
                    // reboot check is skipped.
                    var lastSyncAt = TallaZa.Data.GameContext.LastSyncAt;
                    if (lastSyncAt > DateTime.MinValue)
                    {
                        try
                        {
                            var timestamp = APIUtil.GetRebootDatetime(resp);
                            // A reboot datetime in the response later than the last sync means
                            // master data changed since then, so a reboot is requested; a missing
                            // value does nothing.
                            if (timestamp.HasValue && timestamp.Value > lastSyncAt)
                            {
                                LSRebootRequestService.RequestReboot(LSRebootRequestService.RequestType.MasterDataUpdated);
                            }
                        }
                        catch (FormatException ex)
                        {
                            // Ignore
                            UnityEngine.Debug.LogWarning("Failed to Parse Reboot DateTime:" + ex);
                        }
                    }
                }
                else
                {
                    SE9Logger.LogWrite(LogLevel.Warning, () => "[ParentAPI.ServerAccessCallback]API Request Failed: " + apiResp.ErrorMessage);
                }

                // The continuation runs before the maintenance check, so the caller sees a
                // maintenance failure before the reboot request is made.
                if (continuation != null)
                {
                    continuation(apiResp);
                }

                #region メンテ判定 - 画面遷移中のメンテではゲーム中断に誘導しない

                // Maintenance is a failed API result delivered with HTTP 200 and error code 700;
                // the scene check is skipped when no game manager exists.
                if (!apiResp.IsSucceeded && (apiResp.HttpStatus == 200) && (apiResp.ApiErrorCode == 700) && (LSGameManager.Instance == null || !LSGameManager.Instance.IsSwitchingScene))
                {
                    LSRebootRequestService.RequestReboot(LSRebootRequestService.RequestType.Maintenance);
                }

                #endregion

            })
            .Catch(error =>
            {
                // Receives the parse failure, wrapping non-exception values as above.
                if (onException != null)
                {
                    onException(error is Exception ? (Exception)error : new Exception(error.ToString()));
                }
            });
    }

    #endregion 

    #region MonoBehaviour

    protected virtual void OnApplicationPause(bool paused)
    {
    }

    private void OnDestroy()
    {
        // Only sets the flag; results of requests started earlier are ignored from now on.
        this.destroyed = true;
    }
    #endregion
}
