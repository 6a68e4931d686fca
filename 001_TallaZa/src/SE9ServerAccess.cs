/*
 * A Unity component that posts data to server APIs in two ways. The direct path sends one BestHTTP
 * POST and polls it from a coroutine, once per frame. The queued paths hand items to a PostLooper
 * whose own coroutine runs on this component and posts every postingCycle seconds. The first time
 * a looper reports it is idle, its coroutine is started before the item is added. A lazily found
 * or created singleton and a lazily created default looper are shared by every caller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;

public class SE9ServerAccess : SE9MonoBehaviour {
  public const int HTTP_STATUS_NOT_SET = -1;

  /// <summary>
  /// The interval in seconds passed to both looper coroutines.
  /// </summary>
  public const float postingCycle = 5.0f;
  /// <summary>
  /// This value is in milliseconds, so it is 30 seconds, while the overall Timeout below is 90
  /// seconds.
  /// </summary>
  public const int READ_WRITE_TIMEOUT = 30000;
  
  #region Unity messaging events
  #endregion

  #region Public properties

  /////////////////////////////
  // Add Related
  /////////////////////////////
  private PostLooper defaultPostLooper;

  #endregion Public properties

  #region Public methods
  /// <summary>
  /// send data to API.
  /// Type B: POST to the API url directly for hight priority.(or low efficiency)
  /// </summary>
  public IEnumerator SendDataTypeAorB(
    string apiName,
    byte[] postData,
    Dictionary<string, string> headers,
    Action<HTTPRequest, HTTPResponse> callback,
    Action<float> onProgress = null,
    Action<Exception> onException = null
    )
  {
    // postData must not be null, because its Length is read before anything else.
    Debug.Log(string.Format("length of {0} request body is {1}", apiName, postData.Length));
    var url = APIUtil.GetAPIUrl(apiName);
    var req = new HTTPRequest(new Uri(url), HTTPMethods.Post);
    #region Hack
    req.RawData = postData;
    // With keep-alive off, the connection is not reused after this request.
    req.IsKeepAlive = false;
    #endregion
    if (headers != null) {
      foreach (var kvp in headers) {
        req.AddHeader(kvp.Key, kvp.Value);
      }
    }
    req.ReadWriteTimeout = TimeSpan.FromMilliseconds(READ_WRITE_TIMEOUT);
    req.Timeout = TimeSpan.FromSeconds(90);
    req.Send();

    // Each pass either finishes the request or yields for one frame, so progress is reported at
    // most once per frame.
    while (true) {
      if (req.IsDone()) {
        // State is checked first because Response can be missing when the request errored, timed
        // out or was aborted.
        if (req.State == HTTPRequestStates.Finished && req.Response.IsSuccess) {
          Debug.Log(string.Format("APIResponseOK name = {0}[len={1}]", apiName, req.Response.Data.Length));
        }
        else {
          var err = req.GetErrorMessage();
          Debug.Log(string.Format("APIResponseError name = {0}, error = {1}", apiName, err));
        }
        if (callback != null) {
          // The callback runs on failure too, so it must check the state and handle a null
          // response.
          callback(req, req.Response);
        }
        break;
      }
      else {
        if (onProgress != null) {
          onProgress(req.GetProgress());
        }
        yield return null;
      }
    }
    yield break;
  }

  /// <summary>
  /// Register PostLooper, you must add postdataDictionary to a PostLooper
  /// Type C: adding to the queue, cyclic posting to the API url: not unique
  /// </summary>
  public void SendDataTypeC(string apiName, PostDataDictionary postDataDictionary, WWWForm form) {
    // Wraps the arguments in a PostDataInformation and queues it on the shared default looper.
    var postData = new PostDataInformation();
    postData.Form = form;
    postData.ApiName = apiName;
    postData.PostDataDictionary = postDataDictionary;
    SendDataTypeC(postData, DefaultPostLooper);
  }

  /// <summary>
  /// Register PostLooper, you must add postdataDictionary to a PostLooper
  /// Type C: adding to the queue, cyclic posting to the API url: not unique
  /// </summary>
  public void SendDataTypeC<T>(T postData, PostLooper<T> postLooper) where T : IWWWCreatable {

    //when empty queue cycritic posting was end.
    if (!postLooper.IsQueuePosting) {
      // The coroutine is owned by this component, so disabling or destroying the component stops
      // the posting loop.
      StartCoroutine(postLooper.CyclicQueuePosting(postingCycle));
      SE9Logger.LogDebug("Begin PostLooper CyclicQueuePosting");
    }

    postLooper.AddQueue(postData);
  }

  /// <summary>
  /// Type D: adding to the queue, cyclic posting to the API url: uniquekey property
  /// </summary>
  void SendDataTypeD(string apiName, PostDataDictionary postDataDictionary, WWWForm form) {
    SendDataTypeD<PostDataInformation>(apiName, postDataDictionary, form, DefaultPostLooper);
  }

  /// <summary>
  /// Works like Type C, but uses the looper's unique-postdata collection and loop instead of its
  /// queue.
  /// </summary>
  void SendDataTypeD<T>(string apiName, PostDataDictionary postDataDictionary, WWWForm form, PostLooper<T> postLooper) where T : PostDataInformation, new() {
    SE9Logger.LogDebug("_______________________senddatatypeD________________________");
    if (!postLooper.IsUniquePostdataPosting) {
      StartCoroutine(postLooper.CyclicUniquePostdataPosting(postingCycle));
      SE9Logger.LogDebug("Begin PostLooper CyclicUniquePostdataPosting");
    }
    T postData = new T();
    postData.Form = form;
    postData.ApiName = apiName;
    postData.PostDataDictionary = postDataDictionary;
    postLooper.AddUniquePostdata(postData);
  }

  #endregion Public methods

  #region Debug methods
  public static void DebugLogSendData(string apiName, PostDataDictionary postDataDictionary) {
    string logResponseStr = "sending API:" + apiName + " " + "postdata:";
    foreach (KeyValuePair<string, string> pair in postDataDictionary.DataList) {
      // For example, fields a=1 and b=2 log as "sending API:X postdata:a 1|b 2|".
      logResponseStr += pair.Key + " " + pair.Value + "|";
    }

    SE9Logger.LogDebug(logResponseStr);
  }

  public static void DebugLogReceiveData(string url, string wwwText) {
    SE9Logger.LogDebug("receiving Server Access:" + url + " " + wwwText);
  }
  #endregion Debug methods

  #region Private methods

  #endregion Private methods

  static SE9ServerAccess mInstance;
  public static SE9ServerAccess Instance
  {
    get {
      if (mInstance == null) {
        // The lookup finds an existing component before any new object is created.
        mInstance = FindObjectOfType(typeof(SE9ServerAccess)) as SE9ServerAccess;
      }
      if (mInstance == null) {
        // An existing object named ServerAccessAPI is reused; otherwise one is created, and the
        // component is added to it.
        var go = GameObject.Find("ServerAccessAPI");
        if (go == null) {
          go = new GameObject("ServerAccessAPI");
        }
        mInstance = go.AddComponent<SE9ServerAccess>();
      }
      return mInstance;
    }
  }
  public PostLooper DefaultPostLooper {
    get {
      // The looper is created on first access and then reused, so Type C and Type D calls share
      // its queue and loop state.
      if (defaultPostLooper == null) {
        defaultPostLooper = new PostLooper();
      }
      return defaultPostLooper;
    }
  }
}
