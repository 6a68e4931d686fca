/*
 * Wraps native LINE calls for Unity script code: each static method logs its name and forwards to
 * an HSPUnityPluginController entry point. Quick checks such as IsInstalled return the native
 * answer directly. Asynchronous requests first take a handler number from getHandlerNum, store a
 * non-null callback in sHandlerMap under that number, and pass the number along with the request.
 * The callback interfaces declared here give the shape of each reply. Lists and dictionaries are
 * copied into plain arrays before the native call, and HSPLineProfile carries friend data as
 * read-only values.
 */
using System.Collections.Generic;

public class HSPLine
{
    //---------------------------------------------------------------------------
    // interface
    //---------------------------------------------------------------------------
    public interface HSPRequestMissionStickerCB
    {
        void OnMissionStickerRequest(HSPResult result);
    }
        
    public interface HSPSendAppLinkMessageCB
    {
        void OnMessageSend(HSPResult result);
    }

    public interface HSPQueryLineFriendsCB
    {
        void OnFriendsReceive(List<HSPLineProfile> lineFriends, int totalLineFriendCount, HSPResult result);
    }

    public interface HSPQueryMidsCB
    {
        /// <summary>
        /// The dictionary's keys are longs, matching the member number array that QueryMids sends.
        /// </summary>
        void OnMidsReceive(Dictionary<long, string> midDictionary, HSPResult result);
    }

    public interface HSPRegisterLineTimelineActivityCB
    {
        void OnLineTimelineActivityRegistered(HSPResult result);
    }

    //---------------------------------------------------------------------------
    // class
    //---------------------------------------------------------------------------
    public class HSPLineProfile
    {
        private string mDisplayName;
        private string mMid;
        private string mThumbnailPhotoUrl;
        private string mPhotoUrl;
        private long mMemberNo;

        /// <summary>
        /// Stores the five values as given, with no null checks, so any of the strings can come
        /// back null from the getters.
        /// </summary>
        public HSPLineProfile(string displayName, string mid, string thumbnailPhotoUrl,string photoUrl, long memberNo)
        {
            mDisplayName = displayName;
            mMid = mid;
            mThumbnailPhotoUrl = thumbnailPhotoUrl;
            mPhotoUrl = photoUrl;
            mMemberNo = memberNo;
        }

        /// <summary>
        /// The profile holds only managed values, so unlike HSPMessage its finalizer queues nothing
        /// for release and only logs.
        /// </summary>
        ~HSPLineProfile()
        {
            HSPUnityPlugin.Log("[HSPLineProfile] ~HSPLineProfile");
        }

        public override string ToString()
        {
            HSPUnityPlugin.Log("[HSPLineProfile] ToString");
            // A null field is concatenated as empty text rather than throwing, so ToString works
            // on partly filled profiles.
            return "[HSPLineProfile] DisplayName : " + mDisplayName + ", MId : " + mMid + ", ThumbnailPhotoURL : " + mThumbnailPhotoUrl + ", PhotoURL : " + mPhotoUrl + ", memberNo : " + mMemberNo;
        }

        public string GetDisplayName()
        {
            return mDisplayName;
        }

        public string GetMid()
        {
            return mMid;
        }

        /// <summary>
        /// Returns one field per call: true gives the thumbnail URL and false gives the full-size
        /// photo URL.
        /// </summary>
        public string GetPhotoUrl(bool thumbnail)
        {
            if (thumbnail)
            {
                return mThumbnailPhotoUrl;
            }
            return mPhotoUrl;
        }

        public long GetMemberNo()
        {
            return mMemberNo;
        }
    }

    /// <summary>
    /// This check and the next few calls run synchronously against native code, with no handler
    /// number or callback.
    /// </summary>
    public static bool IsInstalled()
    {
        HSPUnityPlugin.Log("[HSPLine] IsInstalled");
        return HSPUnityPluginController.hsp_line_isInstalled();
    }

    public static bool CanAuthorize()
    {
        HSPUnityPlugin.Log("[HSPLine] CanAuthorize");
        return HSPUnityPluginController.hsp_line_canAuthorize();
    }

    public static bool IsAccountAuthorized()
    {
        HSPUnityPlugin.Log("[HSPLine] IsAccountAuthorized");
        return HSPUnityPluginController.hsp_line_isAccountAuthorized();
    }

    public static void LaunchLine()
    {
        HSPUnityPlugin.Log("[HSPLine] LaunchLine");
        HSPUnityPluginController.hsp_line_launchLine();
    }

    public static void LaunchLineShop(string packageId)
    {
        HSPUnityPlugin.Log("[HSPLine] LaunchLineShop");
        HSPUnityPluginController.hsp_line_launchLineShop(packageId);
    }

    /// <summary>
    /// Returns the native success flag at once; unlike the app-link sends, it takes no callback.
    /// </summary>
    public static bool SendTextMessage(string text)
    {
        HSPUnityPlugin.Log("[HSPLine] SendTextMessage");
        return HSPUnityPluginController.hsp_line_sendTextMessage(text);
    }
    
    public static bool SendImageMessage(string imagePath)
    {
        HSPUnityPlugin.Log("[HSPLine] SendImageMessage");
        return HSPUnityPluginController.hsp_line_sendImageMessage(imagePath);
    }

    /// <summary>
    /// receiverMidList must not be null, since its Count is read; an empty list yields an empty
    /// array.
    /// </summary>
    public static void SendAppLinkMessageWithMid(List<string> receiverMidList, string text, string previewUrl, string subText,
            string altText, string linkText, string iLinkUri, string aLinkUri, HSPSendAppLinkMessageCB callback)
    {
        HSPUnityPlugin.Log("[HSPLine] SendAppLinkMessageWithMid");
        // Each null string among the seven text fields is replaced with the four-letter text
        // "null" before the native call. For example, text = null and linkText = "Open" arrive as
        // "null" and "Open".
        if (text == null)
        {
            text = "null";
        }
        if (previewUrl == null)
        {
            previewUrl = "null";
        }
        if (subText == null)
        {
            subText = "null";
        }
        if (altText == null)
        {
            altText = "null";
        }
        if (linkText == null)
        {
            linkText = "null";
        }
        if (iLinkUri == null)
        {
            iLinkUri = "null";
        }
        if (aLinkUri == null)
        {
            aLinkUri = "null";
        }
        // The native entry point takes an array, so the list is copied in enumeration order; ["a",
        // "b"] becomes {"a", "b"}.
        string[] receiverMidArray = new string[receiverMidList.Count];
        int nIndex = 0;
        foreach (string mid in receiverMidList)
        {
            receiverMidArray[nIndex] = mid;
            ++nIndex;
        }
        // A handler number is taken even when callback is null, and it still goes to the native
        // call; only the registration in sHandlerMap is skipped.
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_line_sendAppLinkMessageWithMid(receiverMidArray, text, previewUrl, subText, altText, linkText, iLinkUri, aLinkUri, handlerNum);
    }

    /// <summary>
    /// Works the same as SendAppLinkMessageWithMid, except that receivers are long member numbers
    /// copied into a long array.
    /// </summary>
    public static void SendAppLinkMessageWithMemberNo(List<long> receiverMemberNoList, string text, string previewUrl, string subText,
            string altText, string linkText, string iLinkUri, string aLinkUri, HSPSendAppLinkMessageCB callback)
    {
        HSPUnityPlugin.Log("[HSPLine] SendAppLinkMessageWithMemberNo");
        if (text == null)
        {
            text = "null";
        }
        if (previewUrl == null)
        {
            previewUrl = "null";
        }
        if (subText == null)
        {
            subText = "null";
        }
        if (altText == null)
        {
            altText = "null";
        }
        if (linkText == null)
        {
            linkText = "null";
        }
        if (iLinkUri == null)
        {
            iLinkUri = "null";
        }
        if (aLinkUri == null)
        {
            aLinkUri = "null";
        }
        long[] receiverMemberNoArray = new long[receiverMemberNoList.Count];
        int nIndex = 0;
        foreach (long memberNo in receiverMemberNoList)
        {
            receiverMemberNoArray[nIndex] = memberNo;
            ++nIndex;
        }
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_line_sendAppLinkMessageWithMemberNo(receiverMemberNoArray, text, previewUrl, subText, altText, linkText, iLinkUri, aLinkUri, handlerNum);
    }

    /// <summary>
    /// offset and count are forwarded without any range check.
    /// </summary>
    public static void QueryLineFriends(int offset, int count, HSPQueryLineFriendsCB callback)
    {
        HSPUnityPlugin.Log("[HSPLine] QueryLineFriends");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_line_queryLineFriends(offset, count , handlerNum);
    }

    public static void QueryMids(List<long> memberNos, HSPQueryMidsCB callback)
    {
        HSPUnityPlugin.Log("[HSPLine] QueryLineFriends");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        // Copies the member numbers into a long array in list order; memberNos must not be null.
        long[] memberNoArray = new long[memberNos.Count];
        int nIndex = 0;
        foreach (long memberNo in memberNos)
        {
            memberNoArray[nIndex] = memberNo;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_line_queryMids(memberNoArray, handlerNum);
    }

    /// <summary>
    /// Unlike the app-link sends, the string arguments here are passed as given, with no "null"
    /// substitution.
    /// </summary>
    public static void RegisterLineTimelineActivity(long templateId, List<long> objIds, Dictionary<string, string> dynamicObjs,
            string title, string text, string subText, string aTargetUrl, string iTargetUrl, string aMarketUrl, string iMarketUrl,
            string thumbnailUrl, int thumbnailWidth, int thumbnailHeight, HSPRegisterLineTimelineActivityCB callback)
    {
        HSPUnityPlugin.Log("[HSPLine] RegisterLineTimelineActivity");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        // objIds and dynamicObjs must both be non-null because their Count is read.
        long[] objIdArray = new long[objIds.Count];
        int nIndex = 0;
        foreach (long objId in objIds)
        {
            objIdArray[nIndex] = objId;
            ++nIndex;
        }
        // The dictionary is split into two parallel arrays filled in one loop, so index i of the
        // key array always pairs with index i of the value array. For example, {"a":"1","b":"2"}
        // becomes keys {"a","b"} and values {"1","2"}, in whatever order the dictionary
        // enumerates.
        string[] dynamicObjKeyArray = new string[dynamicObjs.Count];
        string[] dynamicObjValueArray = new string[dynamicObjs.Count];
        nIndex = 0;
        foreach (KeyValuePair<string,string> dynamicObj in dynamicObjs)
        {
            dynamicObjKeyArray[nIndex] =  dynamicObj.Key;
            dynamicObjValueArray[nIndex] = dynamicObj.Value;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_line_registerLineTimelineActivity(templateId, objIdArray, dynamicObjKeyArray, dynamicObjValueArray, title,
                text, subText, aTargetUrl, iTargetUrl, aMarketUrl, iMarketUrl, thumbnailUrl, thumbnailWidth, thumbnailHeight, handlerNum);
    }
    
	/// <summary>
	/// packageId is forwarded as given, followed by the handler number.
	/// </summary>
	public static void RequestMissionSticker(string packageId, HSPRequestMissionStickerCB callback)
	{
        HSPUnityPlugin.Log("[HSPLine] RequestMissionSticker");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
		HSPUnityPluginController.hsp_line_requestMissionSticker(packageId, handlerNum);
	}
}
