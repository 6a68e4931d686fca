/*
 * Saves, loads and removes string key-value data through native calls; one load variant also takes
 * a member number. Each method takes a handler number and stores a non-null callback under it in
 * sHandlerMap. It then copies its keys (and, for saves, its values) into arrays and passes the
 * arrays and the number to HSPUnityPluginController.
 */
using System.Collections.Generic;

public class HSPMemberDataStorage
{
    //---------------------------------------------------------------------------
    // interface
    //---------------------------------------------------------------------------
    public interface HSPSaveMemberDataCB
    {
        void OnMemberDataSave(HSPResult result);
    }

    public interface HSPLoadMemberDataCB
    {
        void OnMemberDataLoad(Dictionary<string, string> dataDic, HSPResult result);
    }

    public interface HSPRemoveMemberDataCB
    {
        void OnMemberDataRemove(HSPResult result);
    }

    /// <summary>
    /// dataDic must not be null; an empty dictionary yields two empty arrays.
    /// </summary>
    public static void SaveMemberData(Dictionary<string, string> dataDic, HSPSaveMemberDataCB callback)
    {
        HSPUnityPlugin.Log("[HSPMemberDataStorage] SaveMemberData");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        // Keys and values go into two parallel arrays filled in one loop, so each pair stays at
        // the same index; {"lv":"3"} becomes keys {"lv"} and values {"3"}.
        string[] keyArray = new string[dataDic.Count];
        string[] valueArray = new string[dataDic.Count];
        int nIndex = 0;
        foreach (KeyValuePair<string,string> pair in dataDic)
        {
            keyArray[nIndex] = pair.Key;
            valueArray[nIndex] = pair.Value;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_memberDataStorage_saveMemberData(keyArray, valueArray, handlerNum);
    }

    /// <summary>
    /// Sends only key names, copied in list order; keyList must not be null, since its Count is
    /// read.
    /// </summary>
    public static void LoadMemberData(List<string> keyList, HSPLoadMemberDataCB callback)
    {
        HSPUnityPlugin.Log("[HSPMemberDataStorage] LoadMemberData");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        string[] keyArray = new string[keyList.Count];
        int nIndex = 0;
        foreach (string key in keyList)
        {
            keyArray[nIndex] = key;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_memberDataStorage_loadMemberData(keyArray, handlerNum);
    }

    /// <summary>
    /// Uses the same key copying as LoadMemberData, with the outcome reported through
    /// HSPRemoveMemberDataCB.
    /// </summary>
    public static void RemoveMemberData(List<string> keyList, HSPRemoveMemberDataCB callback)
    {
        HSPUnityPlugin.Log("[HSPMemberDataStorage] RemoveMemberData");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        string[] keyArray = new string[keyList.Count];
        int nIndex = 0;
        foreach (string key in keyList)
        {
            keyArray[nIndex] = key;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_memberDataStorage_removeMemberData(keyArray, handlerNum);
    }

    /// <summary>
    /// memberNo is sent ahead of the keys; otherwise this matches LoadMemberData and uses the same
    /// callback interface.
    /// </summary>
    public static void LoadMemberDataFromMemberNo(long memberNo, List<string> keyList, HSPLoadMemberDataCB callback)
    {
        HSPUnityPlugin.Log("[HSPMemberDataStorage] LoadMemberDataFromMemberNo");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if(callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        string[] keyArray = new string[keyList.Count];
        int nIndex = 0;
        foreach(string key in keyList)
        {
            keyArray[nIndex] = key;
            ++nIndex;
        }
        HSPUnityPluginController.hsp_memberDataStorage_loadMemberDataFromMemberNo(memberNo, keyArray, handlerNum);
    }
}
