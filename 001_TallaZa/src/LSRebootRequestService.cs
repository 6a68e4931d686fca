/*
 * Keeps pending reboot requests in a stack on one registered component and exposes them through
 * static members. Any code may push a request with RequestReboot. The read-only properties report
 * the most recent request, and AcceptRequest discards all requests at once. A second instance logs
 * an error and disables itself, leaving the first one registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class LSRebootRequestService : MonoBehaviour {
  public enum RequestType {
    None,
    MasterDataUpdated,
    Maintenance
  }

  private class Request {
    public RequestType RequestType { get; set; }
    public bool SkipNextServerSaveOnGameStart { get; set; }
  }

  private static LSRebootRequestService instance;

  private readonly Stack<Request> requests = new Stack<Request>();

  private void Awake() {
    if (instance != null) {
      Debug.LogError("LSRebootRequestService already instantiated.");
      enabled = false;
      return;
    }
    instance = this;
  }

  public static bool IsRebootRequested {
    get {
      return instance != null && instance.requests.Count > 0;
    }
  }

  public static RequestType CurrentRequestType {
    get {
      if (instance == null || instance.requests.Count == 0) {
        return RequestType.None;
      }
      // Peek returns the latest push: after MasterDataUpdated and then Maintenance, this is
      // Maintenance until AcceptRequest clears the stack.
      return instance.requests.Peek().RequestType;
    }
  }
  /// <summary>
  /// LSGameTimerCheckUploadSV.cs
  /// の処理で、リロードを挟んだ場合、
  /// 直前のサーバーセーブにてアップロードしたローカルセーブが無効になる。
  /// それを防ぐために、次回ゲームスタート時には、サーバーセーブをスキップする。
  /// </summary>
  public static bool ShouldSkipNextServerSaveOnGameStart {
    get {
      if (instance == null || instance.requests.Count == 0) {
        return false;
      }
      return instance.requests.Peek().SkipNextServerSaveOnGameStart;
    }
  }

  public static void RequestReboot(RequestType type, bool skipNextServerSaveOnGameStart = false) {
    if (instance == null) {
      // Requests made before Awake, or after the registered instance is destroyed, are logged and
      // dropped.
      Debug.LogError("LSRebootRequestService not yet instantiated.");
      return;
    }
    var request = new Request() { RequestType = type, SkipNextServerSaveOnGameStart = skipNextServerSaveOnGameStart };
    instance.requests.Push(request);
  }

  public static void AcceptRequest() {
    if (instance == null) {
      return;
    }
    instance.requests.Clear();
  }

  private void OnDestroy() {
    // Only the registered instance clears the static reference, so destroying a disabled duplicate
    // leaves it in place.
    if (instance == this) {
      instance = null;
    }
  }
}
