/*
 * Sends an error report to the send_error_reports endpoint. The body is serialized with MiniJSON,
 * keyed by the API name, and holds the player id, the numeric report type and the report text.
 */
using System;
using System.Collections.Generic;
using LitJson;
using MiniJSON;
using UniLinq;

////////////////////////////////////////////////////////////
// remote API: send_error_reports
//
// Response Success: {}
// Error Codes: 200 (general error code)
////////////////////////////////////////////////////////////
public class SendErrorReportsAPI : APISingletonModel<SendErrorReportsAPI>
{
    public const string API_NAME = "send_error_reports";
    public const string INPUT_KEY_PLAYER_ID = "player_id";
    public const string INPUT_KEY_REPORT_TYPE = "report_type";
    public const string INPUT_KEY_REPORT = "report";
    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.DID;

    private static Action<Exception> _defaultExceptionCallback = (exception) => { throw exception; };

    // @desc send_error_reports
    // @param {EVVEVEX.Player} player Can be null
    // @param {LSErrorReportType} type Error report type
    // @param {string} report 
    // @param {Action<LSAPIResponse>} onFinish
    // @param {Action<Exception>} onException
    public void Call(Player player,LSErrorReportType type, string report, Action<LSAPIResponse> onFinish, Action <Exception> onException)
    {            
        // A null onFinish becomes a no-op, and a null onException becomes the shared callback that
        // rethrows the exception.
        onFinish = onFinish ?? ((_) => {});
        onException = onException ?? _defaultExceptionCallback;

        var body = new Dictionary<string, object>()
        {
            {API_NAME, new Dictionary<string, object>()
                {
                    {INPUT_KEY_PLAYER_ID, player != null ? player.Id.ToString() : null},
                    {INPUT_KEY_REPORT_TYPE, (int)type},
                    {INPUT_KEY_REPORT, report}
                }
            }
        };

        // With a null player, player_id is null in the map and the report is still sent. The
        // report type goes out as the enum's integer value.
        string requestBody = Json.Serialize(body);

        CallByTypeAorB(API_NAME, TOKEN_METHOD, requestBody, onFinish, onException);
    }
}
