/*
 * Sends sampled error reports through the report API for three cases: a crash or abnormal
 * termination found at startup, an unexpected exception, and an error where help was requested.
 * Each case passes through SendSampling, which drops the report if the same kind was sent too
 * recently or if a random draw exceeds its probability. A report that passes is built into a JSON
 * payload of device, version and game-state fields. Send times live in a static ReportData that
 * the static constructor loads once and each send saves, so the rate limits hold across restarts.
 */
using System;
using EVVEVEX;
using EVVEVEX.Promise;
using MP = MiniJSON;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class LSErrorReport {
  const string DATA_FILE_NAME = "report_data.xml";
  const float REPORT_PROBABILITY_ON_CRASH = 0.01f;
  const float REPORT_PROBABILITY_ON_ERROR_AND_HELP_REQUESTED = 1f;
  const float REPORT_PROBABILITY_ON_UNEXPECTED_EXCEPTION = 0.02f;
  /// <summary>
  /// 24 hours in seconds; the exception interval below is 72 hours.
  /// </summary>
  const int MIN_INTERVAL_SECONDS_TO_SEND_CRASH_REPORT = 60 * 60 * 24;
  const int MIN_INTERVAL_SECONDS_TO_SEND_ERROR_AND_HELP_REQUESTED_REPORT = 60 * 60 * 24;
  const int MIN_INTERVAL_SECONDS_TO_SEND_UNEXPECTED_EXCEPTION_REPORT = 60 * 60 * 72;
  
  /// <summary>
  /// Persisted time of the last send for each report kind. The default DateTime.MinValue lets the
  /// first report of each kind pass the interval check.
  /// </summary>
  [Serializable]
  public struct ReportData {
    public DateTime lastCrashReportSentAt;
    public DateTime lastExceptionReportSentAt;
    public DateTime lastErrorAndHelpRequestedReportSentAt;
  }

  static ReportData reportData;
  static bool crashReportChecked;

  static LSErrorReport() {
    try {
      // If loading throws, reportData keeps its default value, so no interval blocks the first
      // sends.
      reportData = LoadReportData();
    } catch (Exception exp) {
      Debug.LogWarning(exp);
      Debug.LogWarning("failed to load report data.");
    }
  }

  public static void SendCrashReportIfExists() {
    if (crashReportChecked) {
      return;
    }
    
    // Set before anything else, so the check runs at most once per process, even when no crash
    // reporter exists.
    crashReportChecked = true;

    var crashReporter = AGCrashReporter.Instance;
    if (crashReporter == null) {
      return;
    }

    var report = string.Empty;
    
    // set a specific error message, if found the crash report.
    if (crashReporter.HasReport()) {
      report = crashReporter.GetLastReport();
      // Removing the stored report after reading it keeps the same crash from being reported again
      // on the next launch.
      crashReporter.RemoveLastReport();
    }

    // but ultimately set another error message.
    if (string.IsNullOrEmpty(report) && crashReporter.HasTerminatedAbnormallyAtLastTime()) {
      report = "Abnormal Termination";
    }

    if (!string.IsNullOrEmpty(report)) {
      Debug.Log("Crash occured at last time? => ");
      Debug.Log(report);

      bool sent = SendSampling(report, LSErrorReportType.Crash, reportData.lastCrashReportSentAt, MIN_INTERVAL_SECONDS_TO_SEND_CRASH_REPORT, REPORT_PROBABILITY_ON_CRASH);
      if (sent) {
        reportData.lastCrashReportSentAt = LSDateTime.LocalNow;

        try {
          SaveReportData(reportData);
        } catch (Exception exp) {
          Debug.LogWarning(exp);
          Debug.LogWarning("failed to save report data.");
        }
      }
    }
  }

  /// <summary>
  /// A null exception is reported with placeholder text instead of throwing.
  /// </summary>
  public static void OnUnexpectedException(Exception exp, LSErrorReportType type = LSErrorReportType.UnexpectedException, float customProbability = -1f) {
    string expStr = exp != null ? exp.ToString() : "exp is null";
    OnUnexpectedException(expStr, type, customProbability);
  }

  public static void OnUnexpectedException(string expStr, LSErrorReportType type, float customProbability = -1f) {
    Debug.Log("on unexpected exception: " + expStr);

    // In the editor this only logs, and the sampling and sending below are skipped;
    // SendCrashReportIfExists has no such check.
    if (Application.isEditor) {
      return;
    }
    
    float probability;
    // Zero or negative values, including the default -1, fall back to the 2% rate; any positive
    // value is used as given.
    if (customProbability > 0f) {
      probability = customProbability;
    } else {
      probability = REPORT_PROBABILITY_ON_UNEXPECTED_EXCEPTION;
    }

    // Every type passed here shares the exception timestamp and the 72-hour interval, so sending
    // one type also delays the others.
    bool sent = SendSampling(expStr, type, reportData.lastExceptionReportSentAt, MIN_INTERVAL_SECONDS_TO_SEND_UNEXPECTED_EXCEPTION_REPORT, probability);
    if (sent) {
      reportData.lastExceptionReportSentAt = LSDateTime.LocalNow;
      
      try {
        SaveReportData(reportData);
      } catch (Exception exp) {
        Debug.LogWarning(exp);
        Debug.LogWarning("failed to save report data.");
      }
    }
  }
  
  public static void OnErrorAndHelpRequested(string error, string stackTrace) {
    Debug.Log("on error and help requested: " + error);
    
    if (Application.isEditor) {
      return;
    }

    string reports = string.Format("Help Requested\nMessage = {0}\nStackTrace = {1}", error, stackTrace);
    // With a probability of 1, only the 24-hour interval limits these reports.
    bool sent = SendSampling(reports, LSErrorReportType.HelpRequested, reportData.lastErrorAndHelpRequestedReportSentAt, MIN_INTERVAL_SECONDS_TO_SEND_ERROR_AND_HELP_REQUESTED_REPORT, REPORT_PROBABILITY_ON_ERROR_AND_HELP_REQUESTED);
    if (sent) {
      reportData.lastErrorAndHelpRequestedReportSentAt = LSDateTime.LocalNow;

      try {
        SaveReportData(reportData);
      } catch (Exception exp) {
        Debug.LogWarning(exp);
        Debug.LogWarning("failed to save report data.");
      }
    }
  }

  static bool SendSampling(string report, LSErrorReportType reportType, DateTime lastSentAt, int minIntervalSeconds, float probability) {
    var now = LSDateTime.LocalNow;
    // Example: a last send 10 hours ago gives 36000 < 86400 seconds against a 24-hour interval, so
    // nothing is sent.
    if ((now - lastSentAt).TotalSeconds < minIntervalSeconds) {
      return false;
    }
    
    // Random.value lies between 0 and 1 inclusive, so a report passes with about the given
    // probability, and a probability of 1 always passes.
    if (UnityEngine.Random.value > probability) {
      return false;
    }
    
    // The returned promise is not awaited, so true means a send was started; callers stamp the
    // time whether or not the API call later fails.
    SendErrorReport(report, reportType);
    return true;
  }

  public static IPromise SendErrorReport(string error, LSErrorReportType reportType) {
    var deferred = Promise.Defer();

    Debug.Log("send error report: " + error);
    
    var gameContext = LSGameManager.GameContext;
    var player = gameContext != null ? gameContext.Player : null;
    var report = CreateReport(error);
    var apiManager = APISingletonModel<SendErrorReportsAPI>.Instance;
    // The player is null when no game context exists; the promise settles when the API reports
    // success or error.
    apiManager.Call(player, reportType, report, _ => { deferred.Resolve(); }, e => { deferred.Reject(e); });
    
    return deferred.Promise;
  }

  static string CreateReport(string error) {
    var hspCore = GetHSPCore();
    var gameManager = LSGameManager.Instance;
    
    var dict = new Dictionary<string, object>();
    
    // The member number is left out when the HSPCore lookup failed.
    if (hspCore != null) {
      dict["sno"] = hspCore.GetMemberNo();  
    }
    dict["os"] = SystemInfo.operatingSystem;
    dict["device_model"] = SystemInfo.deviceModel;
    dict["reported_at"] = DateTime.UtcNow.ToString("s");  // Sortable Format (ISO 8601 compatible)
    dict["version"] = gameManager != null ? gameManager.appVersion : "unknown";
    dict["error"] = error;
    
    string gameState;
    int friendId = -1;
    // Launching and relaunching take precedence. Otherwise the player's own scene is mystreet and
    // anything else is friendstreet, the only case where friend_id comes from NowUserId instead of
    // -1.
    if (LSGameManager.GameState == LSGameState.Launching) {
      gameState = "launching";
    } else if (LSGameManager.GameState == LSGameState.ReLaunching) {
      gameState = "reset";
    } else if (LSGameManager.IsPlayerScene) {
      gameState = "mystreet";
    } else {
      gameState = "friendstreet";
      if (gameManager != null) {
        friendId = gameManager.NowUserId();
      }
    }
    dict["game_state"] = gameState;
    dict["friend_id"] = friendId;
    
    return MP.Json.Serialize(dict);
  }
  
  /// <summary>
  /// Any exception from GetInstance becomes a logged warning and a null result, so report creation
  /// can continue without the member number.
  /// </summary>
  static HSPCore GetHSPCore() {
    HSPCore result;
    try {
      result = HSPCore.GetInstance();
    } catch (Exception exp) {
      Debug.LogWarning(exp);
      Debug.LogWarning("HSPCore.GetInstance() failed.");
      result = null;
    }
    return result;
  }

  static ReportData LoadReportData() {
    var saveManager = new SE9SaveManager();
    return saveManager.Load<ReportData>(DATA_FILE_NAME, true);
  }
  
  static void SaveReportData(ReportData reportData) {
    var saveManager = new SE9SaveManager();
    saveManager.Save(reportData, DATA_FILE_NAME);
  }
}
