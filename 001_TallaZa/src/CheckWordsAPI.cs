/*
 * Sends text to the server's word check and reports, through a Response, whether the request
 * succeeded and which error words the server returned. Call rejects null text locally, and
 * CallCheckWords builds the request; a debug flag can make it fail without sending.
 */
using UnityEngine;

/// <summary>
/// 語句チェック
/// </summary>
public class CheckWordsAPI : APISingletonModel<CheckWordsAPI>
{
    public const string API_NAME = "check_words";
    public const string INPUT_KEY_DATA_WORDS = "words";
    private const string RESPONSE_DATA_ERROR_WORDS = "error_words";

    /// <summary>
    /// When set, CallCheckWords answers with a failed response and sends no request.
    /// </summary>
    public bool _debugAPIFailed;

    public class Response
    {
        public Response(bool succeeded, string errorWords = "")
        {
            this.Succeeded = succeeded;
            this.ErrorWords = errorWords;
        }

        public bool Succeeded { get; private set; }
        public string ErrorWords { get; private set; }
    }

    public void Call(string words, System.Action<Response> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        if (words == null)
        {
            UnityEngine.Debug.LogWarning("words is null.");
        }

        // Null text never reaches the server; the caller receives a failed Response instead.
        var apiCallSkip = (words == null);
        if (apiCallSkip)
        {
            callback(new Response(false, string.Empty));
            return;
        }

        this.CallCheckWords(words, apiResp =>
        {
            if (apiResp.IsSucceeded)
            {
                // Read from data.error_words inside the check_words section of the response.
                var errorWords = apiResp.GetValue<string>(API_NAME, "data", RESPONSE_DATA_ERROR_WORDS);
                callback(new Response(true, errorWords));
            }
            else
            {
                callback(new Response(false, string.Empty));
            }
        });
    }

    #region Send
    void CallCheckWords(string words, APICallback callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        if (this._debugAPIFailed)
        {
            callback(LSAPIResponse.CreateWithDecryptedResponse(false));
            return;
        }

        var parameters = new SerializableDictionary<string, object>{
            { API_NAME,
                new SerializableDictionary<string, object>{
                    { INPUT_KEY_DATA_WORDS, words},
                }
            }
        };

        this.CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(parameters), callback);
    }
    #endregion
}
