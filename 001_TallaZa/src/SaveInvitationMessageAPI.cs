/*
 * Sends a save_invitation_message request carrying a list of member-number strings and passes the
 * raw response to the caller.
 */
using System.Collections.Generic;
using MiniJSON;
using System;

public class SaveInvitationMessageAPI : APISingletonModel<SaveInvitationMessageAPI>
{
  private const string API_NAME = "save_invitation_message";

  public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

  private const string POST_KEY_HSP_MEMBER_NOS = "hsp_member_nos";

  public void SendSaveInvitationMesssage (List<string> lineFriendHashMidNos, Action<LSAPIResponse> callback)
  {
    CallByTypeAorB (API_NAME, APIUtil.SendTokenMethod.PlayerID, GetStringForData (lineFriendHashMidNos), (LSAPIResponse response) => {
      callback.Invoke (response);
    });
  }

  /// <summary>
  /// Copies the ids into a new list and nests it as {save_invitation_message: {hsp_member_nos:
  /// [...]}} before MiniJSON serialization. An empty input sends an empty array, and a null input
  /// throws in the foreach.
  /// </summary>
  private string GetStringForData (List<string> lineFriendHashMidNos)
  {
    var hspMemberNos = new List<string> ();
    foreach (string hashMid in lineFriendHashMidNos) {
      hspMemberNos.Add (hashMid);
    }

    var posty = new Dictionary<string, Dictionary<string, List<string>>> () {
      {
      API_NAME,
        new Dictionary<string, List<string>> () {
        { POST_KEY_HSP_MEMBER_NOS, hspMemberNos },
      }
      },

    };

    string postData = Json.Serialize (posty);

    return postData;
  }



}
