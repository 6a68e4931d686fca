/*
 * Keeps a flag file in persistent data to tell whether the previous run ended while the app was in
 * the foreground, and wraps static calls on a native Android class that reads and removes crash
 * reports. Awake claims the singleton, initializes the native class, and checks for a leftover
 * flag before recreating it. Pausing or quitting deletes the flag and resuming recreates it, so a
 * flag found at startup means the last run ended without either. If Awake has not set the native
 * class, the report methods log a warning and return false or null, or do nothing.
 */
using UnityEngine;
using System;
using System.IO;

public class AGCrashReporter : MonoBehaviour
{
    private const string LAUNCHED_FLAG_FILENAME = "launched";

    static private AGCrashReporter instance;
    /// <summary>
    /// Looks for an existing component in the scene first and creates a new GameObject only if none
    /// is found; AddComponent runs Awake, which also sets instance.
    /// </summary>
    static public AGCrashReporter Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<AGCrashReporter>();
                if (instance == null) {
                    var obj = new GameObject("AGCrashReporter");
                    instance = obj.AddComponent<AGCrashReporter>();
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Set only in Awake, and true only when the flag file already existed before this launch
    /// recreated it.
    /// </summary>
    private bool terminatedAbnormallyAtLastTime = false;

    private AndroidJavaClass nativeClass;
    
    void Awake()
    {
        if (instance != null && instance != this) {
            Debug.LogWarning("AGCrashReporter already instantiated.");
            // Destroys only the duplicate component, not its GameObject, so the first instance
            // keeps handling pause and quit.
            Destroy(this);
            return;
        }
        instance = this;
        // Kept across scene loads so the pause and quit handlers keep maintaining the flag for the
        // whole run.
        DontDestroyOnLoad(gameObject);

        nativeClass = new AndroidJavaClass("com.gmo_as.agcrashreporter.AGCrashReporter");
        nativeClass.CallStatic("Init");

        // The existence check must come before MarkAsLaunched, or it would always find the file
        // just created.
        var flagPath = GetLaunchedFlagPath();
        if (File.Exists(flagPath)) {
            Debug.LogWarning("may terminated abnormally at last time?");
            terminatedAbnormallyAtLastTime = true;
        }
        MarkAsLaunched();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Removing the flag on pause means a process killed in the background is not reported as
        // abnormal.
        if (pauseStatus) {
            MarkAsNotLaunched();
        }
        else {
            MarkAsLaunched();
        }
    }

    void OnApplicationQuit()
    {
        MarkAsNotLaunched();
    }

    public bool HasTerminatedAbnormallyAtLastTime()
    {
        return terminatedAbnormallyAtLastTime;
    }

    public bool HasReport()
    {
        if (nativeClass == null) {
            Debug.LogWarning("nativeClass is null");
            return false;
        }
        return nativeClass.CallStatic<bool>("HasReport");
    }

    public string GetLastReport()
    {
        if (nativeClass == null) {
            Debug.LogWarning("nativeClass is null");
            return null;
        }
        return nativeClass.CallStatic<string>("GetLastReport");
    }

    public void RemoveLastReport()
    {
        if (nativeClass == null) {
            Debug.LogWarning("nativeClass is null");
            return;
        }
        nativeClass.CallStatic("RemoveLastReport");
    }

    private void MarkAsLaunched()
    {
        string path = GetLaunchedFlagPath();

        try {
            Debug.Log("Create launched flag file at " + path);
            // The stream is disposed at once, so an empty flag file is left without an open
            // handle.
            using (File.Create(path)) {}
        }
        catch (Exception) {
            Debug.LogWarning("Failed to create launched flag file.");
        }
    }

    private void MarkAsNotLaunched()
    {
        string path = GetLaunchedFlagPath();

        try {
            if (File.Exists(path)) {
                Debug.Log("Delete launched flag file at " + path);
                File.Delete(path);
            }
        }
        catch (Exception) {
            Debug.LogWarning("Failed to delete Launched flag file.");
        }
    }

    private string GetLaunchedFlagPath()
    {
        return Path.Combine(Application.persistentDataPath, LAUNCHED_FLAG_FILENAME);
    }
}
