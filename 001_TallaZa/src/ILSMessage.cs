/*
 * Declares a message that can be checked against a GameContext and that reports its sender and
 * item identifiers. It builds text for a friend profile, sets an image on a UISprite, and runs or
 * shows its receive and cancel dialogs.
 */
using TallaZa.Data;

public interface ILSMessage
{
    bool CanReceiveWithOthers { get; }
    bool HasHspMemberNo { get; }
    bool HasPlayerId { get; }
    bool IsValid(GameContext context);
    string GetHspMemberNo();
    int GetPlayerId();
    int GetItemId();
    System.DateTime GetRequestedTime();
    string GetMessagePhraze(LSFriendProfile lineFriendContainer);
    string GetConfirmMessage(LSFriendProfile lineFriendContainer);
    void SetMessageImage(UISprite uiSprite);
    bool IsReceive();
    bool ReceiveExecute();
    void ShowMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer);
    /// <summary>
    /// The friend profile is optional here and defaults to null.
    /// </summary>
    void ShowCancelMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer = null);
}
