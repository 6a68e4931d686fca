/*
 * Wraps HSP and LINE platform calls in promises so callers can chain login and messaging.
 * EnsureLoggedInToHSP reads the HSPCore state and may start a re-login through LSHSPManager before
 * it settles a deferred promise. The SendAppLinkLineMessage overloads form a chain that narrows a
 * player id to a cached friend, then to its LINE profile, then to a mid string, rejecting at the
 * first missing link. Only the string overload calls HSPLine. HashMid is a standalone helper that
 * returns an MD5 hash of a constant prefix joined to the given mid.
 */
using UnityEngine;
using EVVEVEX;
using System.Collections.Generic;
using TallaZa.Data;

public static class LSHSPUtil
{
    /// <summary>
    /// Localization key for the link label, used only when the caller passes a null linkText.
    /// </summary>
    public const string LINE_MESSAGE_DEFAULT_LINK_TEXT_KEY = "Common_VerifyNow";


    public static string HashMid(string mid)
    {
        // The constant prefix is prepended before hashing, so equal mids always produce equal
        // hashes.
        return SE9Security.GetMd5Hash("YOUR_APP_SECRET_KEY" + mid);
    }

    /// <summary>
    /// line pass login/hsp get account済んでいるかチェック。ダメだったら自動復旧を試す
    /// </summary>
    public static EVVEVEX.Promise.IPromise EnsureLoggedInToHSP(bool reLogInIfNeed)
    {
        // A missing core rejects at once, before any deferred promise is created.
        var hspCore = HSPCore.GetInstance();
        if (hspCore == null)
        {
            return EVVEVEX.Promise.Promise.Reject("HSPCore not yet created?");
        }

        var hspManager = SE9Singleton<LSHSPManager>.Instance;
        var promise = EVVEVEX.Promise.Promise.Defer();
        var state = hspCore.GetState();
        switch (state)
        {
        // These three states are handled alike: with reLogInIfNeed a fresh login is attempted,
        // otherwise the promise is rejected with the state named in the message.
        case HSPCore.HSPState.INACTIVE: // not yet try initializing
        case HSPCore.HSPState.ERROR:
        case HSPCore.HSPState.BUSY: // login process is underway...?
            if(reLogInIfNeed)
            {
                // The boolean passed to Then is not inspected, so any fulfilment of the login
                // promise resolves this one. Only a rejection is passed on, carrying the original
                // error object.
                hspManager.LoginToHSP(false).Then(delegate(bool login)
                {
                    promise.Resolve();
                }).Catch(delegate(object error)
                {
                    promise.Reject(error);
                });
            }else{
                promise.Reject("Invalid HSP State: " + state);
                return promise.Promise;
            }
            
            break;
        // An already active core resolves at once, with no login call.
        case HSPCore.HSPState.ACTIVE:
            promise.Resolve();
            break;
        }

        return promise.Promise;
    }

    /// <summary>
    /// Sends line AppLink message by planner assigned playerId.
    /// </summary>
    public static EVVEVEX.Promise.IPromise SendAppLinkLineMessageByPlayerId(int targetFriendId, string mainText, string subText, string linkText = null)
    {
        var friendMgr = SE9Singleton<LSFriendManager>.Instance;

        // Lookups use only the friend cache, so this rejects until friend data has been loaded and
        // does not fetch it.
        if (friendMgr.Cached == false)
        {
            return EVVEVEX.Promise.Promise<HSPResult>.Reject("Friend data not yet loaded.");
        }

        var friend = friendMgr.FindByPlayerIdFromCache(targetFriendId);
        if (friend == null)
        {
            return EVVEVEX.Promise.Promise<HSPResult>.Reject("Friend data not found. 友達登録されていないない？");
        }

        return SendAppLinkLineMessage(friend, mainText, subText, linkText);
    }

    public static EVVEVEX.Promise.IPromise SendAppLinkLineMessage(LSFriend targetFriend, string mainMsg, string subMsg, string linkText = null)
    {
        // Both the friend and its LineProfile are required; either being null rejects with the
        // same message as a missing inner profile.
        if(targetFriend == null || targetFriend.LineProfile == null)
        {
            return EVVEVEX.Promise.Promise.Reject("Failed to get profile.");
        }

        return SendAppLinkLineMessage(targetFriend.LineProfile, mainMsg, subMsg, linkText);
    }

    public static EVVEVEX.Promise.IPromise SendAppLinkLineMessage(LSFriendProfile targetFriendProfile, string mainMsg, string subMsg, string linkText = null)
    {
        var profile = targetFriendProfile.profile;
        if(profile == null)
        {
            return EVVEVEX.Promise.Promise.Reject("Failed to get profile.");
        }

        return SendAppLinkLineMessage(profile.GetMid(), mainMsg, subMsg, linkText);
    }

    public static EVVEVEX.Promise.IPromise SendAppLinkLineMessage(string targetFriendMid, string mainText, string subText, string linkText = null)
    {
        // Authorization is checked first, so an unauthorized session logs a warning and rejects
        // without reaching HSPLine.
        if (HSPLine.IsAccountAuthorized() == false)
        {
            Debug.LogWarning("Failed to send line message because account is not authorized.\nNetwork is off-line or the player is guest?");
            return EVVEVEX.Promise.Promise.Reject("Failed to send line message because account is not authorized.\nNetwork is off-line or the player is guest?");
        }

        if(linkText == null)
        {
            linkText = Localization.instance.Get(LINE_MESSAGE_DEFAULT_LINK_TEXT_KEY);
        }


        var promise = EVVEVEX.Promise.Promise.Defer();
        // HSPLine takes a list of mids, so the single target is wrapped in a one-element list.
        var targetMidList = new List<string>();
        targetMidList.Add(targetFriendMid);
        // The callback settles the deferred promise. On failure it logs the result's code and
        // detail, then uses the HSPResult itself as the rejection value.
        HSPSendAppLinkMessageCallback.OnMessageSendDelegate callBack = delegate(HSPResult result)
        {
            if (result.IsSuccess())
            {
                promise.Resolve();
            }
            else
            {
                Debug.LogWarning( string.Format("OnMessageSend Error : {0} : {1}", result.GetCode(), result.GetDetail()) );
                promise.Reject(result);
            }
        };
        // subText is passed in two argument positions and the remaining positions get empty
        // strings. The returned promise stays pending until the callback fires.
        HSPLine.SendAppLinkMessageWithMid(targetMidList, mainText, string.Empty, subText, subText, linkText, string.Empty, string.Empty, new HSPSendAppLinkMessageCallback(callBack));
        return promise.Promise;
    }
}
