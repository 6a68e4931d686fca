/*
 * Wraps a native message object referred to by number, together with static calls for loading,
 * counting and sending messages, packets and push notifications. An HSPMessage instance stores
 * only mMessageNum, and every getter asks native code for its field by that number. When the
 * garbage collector finalizes an instance, the number is added to sReleaseObjectList. The static
 * requests follow the handler pattern: take a handler number, register a non-null callback in
 * sHandlerMap, and pass the number to the native call. Receive listeners go into collections held
 * by the controller rather than being tied to a request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class HSPMessage
{
    //---------------------------------------------------------------------------
    // interface
    //---------------------------------------------------------------------------
    public interface HSPReceiveMessageListener
    {
        void OnMessageReceive(HSPMessage message);
    }

    public interface HSPReceivePacketListener
    {
        void OnPacketReceive(int gameNo, int type, long senderMemberNo, byte[] data);
    }

    public interface HSPReceivePushNotificationListener
    {
        void OnPushNotificationReceive(Dictionary<string, string> pushData);
    }

    public interface HSPSendTextMessageCB
    {
        void OnMessageSend(HSPMessage message, HSPResult result);
    }

    public interface HSPLoadMessagesCB
    {
        void OnMessagesLoad(List<HSPMessage> messages, HSPResult result);
    }

    public interface HSPQueryNewMessageCountCB
    {
        void OnNewMessageCountReceive(int messageCount, HSPResult result);
    }

    public interface HSPQueryNewNoticeCountCB
    {
        void OnNewNoticeCountReceive(int noticeCount, HSPResult result);
    }

    public interface HSPSendPacketCB
    {
        void OnPacketSend(HSPResult result);
    }

    public interface HSPSendPushNotificationCB
    {
        void OnPushNotificationSend(HSPResult result);
    }

    public interface HSPSetPushNotificationCB
    {
        void OnPushNotificationSet(HSPResult result);
    }

    //---------------------------------------------------------------------------
    // enum
    //---------------------------------------------------------------------------
    public enum HSPMessageContentType
    {
        /// <summary>
        /// TEXT is fixed at 1, so IMAGE takes 2. GetContentType casts the native int without
        /// checking, so any other number yields an enum value with no name.
        /// </summary>
        HSP_MESSAGECONTENTTYPE_TEXT = 1,
        HSP_MESSAGECONTENTTYPE_IMAGE
    }


    /// <summary>
    /// Number of the native message object; every instance method passes it to the controller.
    /// </summary>
    private int mMessageNum;

    /// <summary>
    /// Stores the number and makes no native call.
    /// </summary>
    public HSPMessage(int messageNum)
    {
        HSPUnityPlugin.Log("[HSPMessage] HSPMessage : " + messageNum);
        mMessageNum = messageNum;
    }

    /// <summary>
    /// Finalizers run on the garbage collector's own thread, so the shared list is locked while the
    /// number is added; the native object is not released here directly.
    /// </summary>
    ~HSPMessage()
    {
        HSPUnityPlugin.Log("[HSPMessage] ~HSPMessage : " + mMessageNum);
        lock (HSPUnityPluginController.sReleaseObjectList) HSPUnityPluginController.sReleaseObjectList.Add(mMessageNum);
    }

    public override string ToString()
    {
        HSPUnityPlugin.Log("[HSPMessage] ToString");
        // The text is built natively from mMessageNum, not from managed fields.
        return HSPUnityPluginController.hsp_message_toString(mMessageNum);
    }

    public long GetMessageNo()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetMessageNo");
        return HSPUnityPluginController.hsp_message_getMessageNo(mMessageNum);
    }

    public long GetSenderMemberNo()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetSenderMemberNo");
        return HSPUnityPluginController.hsp_message_getSenderMemberNo(mMessageNum);
    }

    public long GetReceiverMemberNo()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetReceiverMemberNo");
        return HSPUnityPluginController.hsp_message_getReceiverMemberNo(mMessageNum);
    }

    public HSPMessageContentType GetContentType()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetContentType");
        // A native 2, for example, maps to HSP_MESSAGECONTENTTYPE_IMAGE.
        return (HSPMessageContentType)HSPUnityPluginController.hsp_message_getContentType(mMessageNum);
    }

    public string GetContent()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetContent");
        return HSPUnityPluginController.hsp_message_getContent(mMessageNum);
    }

    public DateTime GetSendedDate()
    {
        HSPUnityPlugin.Log("[HSPMessage] GetSendedDate");
        // The native side must return exactly 14 digits, from year down to second. Any other text
        // makes ParseExact throw FormatException. The invariant culture keeps the Gregorian
        // calendar.
        string strDate = HSPUnityPluginController.hsp_message_getSendedDate(mMessageNum);
        DateTime date = new DateTime();
        // The 14 digits are read as year, month, day, hour, minute and second in that order, and
        // the result has DateTimeKind.Unspecified.
        date = DateTime.ParseExact(strDate, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        return date;
    }

    public bool IsSenderAdmin()
    {
        HSPUnityPlugin.Log("[HSPMessage] IsSenderAdmin");
        return HSPUnityPluginController.hsp_message_isSenderAdmin(mMessageNum);
    }
    
    public bool IsReceiverAdmin()
    {
        HSPUnityPlugin.Log("[HSPMessage] IsReceiverAdmin");
        return HSPUnityPluginController.hsp_message_isReceiverAdmin(mMessageNum);
    }

    /// <summary>
    /// The listener goes into a collection held by the controller and shared by all callers, not
    /// tied to any handler number.
    /// </summary>
    public static void AddMessageReceiveListener(HSPReceiveMessageListener listener)
    {
        HSPUnityPlugin.Log("[HSPMessage] AddMessageReceiveListener");
        HSPUnityPluginController.sReceiveMessageListenerSet.Add(listener);
    }

    public static void AddPacketReceiveListener(HSPReceivePacketListener listener)
    {
        HSPUnityPlugin.Log("[HSPMessage] AddPacketReceiveListener");
        HSPUnityPluginController.sReceivePacketListenerSet.Add(listener);
    }

    public static void AddPushNotificationReceiveListener(HSPReceivePushNotificationListener listener)
    {
        HSPUnityPlugin.Log("[HSPMessage] AddPushNotificationReceiveListener");
        HSPUnityPluginController.sReceivePushNotificationListenerSet.Add(listener);
    }

    /// <summary>
    /// messageNo and count are forwarded without any range check.
    /// </summary>
    public static void LoadMessagesFromMessageNo(long messageNo, int count, HSPLoadMessagesCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] LoadMessagesFromMessageNo");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_loadMessagesFromMessageNo(messageNo, count, handlerNum);
    }

    public static void QueryNewMessageCount(HSPQueryNewMessageCountCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] QueryNewMessageCount");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_queryNewMessageCount(handlerNum);
    }

    public static void QueryNewNoticeCount(HSPQueryNewNoticeCountCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] QueryNewNoticeCount");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_queryNewNoticeCount(handlerNum);
    }

    /// <summary>
    /// Unlike the other send callbacks, this callback interface receives an HSPMessage along with
    /// the result.
    /// </summary>
    public static void SendTextMessage(long memberNo, string text, HSPSendTextMessageCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] SendTextMessage");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_sendTextMessage(memberNo, text, handlerNum);
    }

    /// <summary>
    /// The byte array is passed as given, and type is forwarded as a plain int.
    /// </summary>
    public static void SendPacket(long memberNo, int type, byte[] data, HSPSendPacketCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] SendPacket");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_sendPacket(memberNo, type, data, handlerNum);
    }

    /// <summary>
    /// data must not be null. Its pairs are split into parallel key and value arrays, as in
    /// HSPMemberDataStorage.SaveMemberData, so index i matches across both.
    /// </summary>
    public static void SendPushNotification(long memberNo, string message, Dictionary<string, string> data, HSPSendPushNotificationCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] SendPushNotification");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        string[] keyArray = new string[data.Count];
        string[] valueArray = new string[data.Count];
        int nIndex = 0;
        foreach (KeyValuePair<string, string> pair in data)
        {
            keyArray[nIndex] = pair.Key;
            valueArray[nIndex] = pair.Value;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_message_sendPushNotification(memberNo, message, keyArray, valueArray, handlerNum);
    }

    /// <summary>
    /// Changes the setting asynchronously through a callback, while IsEnablePushNotification reads
    /// it synchronously.
    /// </summary>
    public static void SetPushNotification(bool enable, HSPSetPushNotificationCB callback)
    {
        HSPUnityPlugin.Log("[HSPMessage] SetPushNotification");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_message_setPushNotification(enable, handlerNum);
    }

    /// <summary>
    /// Returns the native flag directly, with no handler number.
    /// </summary>
    public static bool IsEnablePushNotification()
    {
        HSPUnityPlugin.Log("[HSPMessage] IsEnablePushNotification");
        return HSPUnityPluginController.hsp_message_isEnablePushNotification();
    }
}
