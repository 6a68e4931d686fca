/*
 * Reads and writes the app version and last update time in get_version.xml through SE9SaveManager,
 * filling the record from an API response when saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class GetVersionDataManager {
	private const string SAVE_FILE_NAME = "get_version.xml";
	
	public GetVersionDataManager() {
	}
	
    public GetVersionData GetGetVersionData() {
        SE9SaveManager se9SaveManager = new SE9SaveManager();

        GetVersionData getVersionData = null;

        try {
            // Load errors are logged and swallowed; with the null check below, callers always
            // receive an object, empty when nothing loaded.
            getVersionData = se9SaveManager.Load<GetVersionData>(SAVE_FILE_NAME, true);
        }
        catch (Exception e) {
            Debug.LogException(e);
        }

        if (getVersionData == null) {
            getVersionData = new GetVersionData();
        }

        return getVersionData;
    }
    
    public void SaveGetVersionData(LSAPIResponse response) {
        GetVersionData getVersionData = new GetVersionData();

        //getVersionsレスポンスデータ取得
        IDictionary getVersionsResponse = response.GetValue<IDictionary>(new [] {"get_version", "data"});
        // Unlike loading, saving catches nothing: a non-string value makes these casts throw
        // before anything is written.
        getVersionData.appVersion = (string)getVersionsResponse["app_version"];
        getVersionData.lastUpdateDatetime = (string)getVersionsResponse["last_updated_datetime"];

        //保存
        SE9SaveManager se9SaveManager = new SE9SaveManager();
        se9SaveManager.Save(getVersionData, SAVE_FILE_NAME);
    }
}

public class GetVersionData {
	public string appVersion;
	public string lastUpdateDatetime;

	public GetVersionData() {
	}
}
