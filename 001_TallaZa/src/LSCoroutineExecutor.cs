/*
 * Gives static helpers a hidden GameObject on which to start coroutines, so code without its own
 * MonoBehaviour can run them. The host is created lazily on first use and kept across scene loads.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Coroutine演出を実行するためのクラス
/// </summary>
[ExecuteInEditMode]
public class LSCoroutineExecutor : SE9MonoBehaviour
{
    private static LSCoroutineExecutor instance; 
    private static LSCoroutineExecutor Instance
    {
        get
        {
            // Unity's null check also catches a destroyed component, so a new host object is
            // created if the old one was destroyed.
            if (instance == null)
            {
                GameObject gameObject = new GameObject("CoroutineExecutor");
                instance = gameObject.AddComponent<LSCoroutineExecutor>();
            }
            return instance;
        }
    }

    void Awake()
    {
        // ExecuteInEditMode lets Awake run in the editor as well; outside play mode the object
        // destroys itself instead of persisting.
        if (!Application.isPlaying) {
            Debug.LogWarning("can only create LSCoroutineExecutor in Playing mode");
            NGUITools.Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// コルーチンを開始する
    /// </summary>
    /// <param name="routine">コルーチン</param>
    public static Coroutine Start(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    /// <summary>
    /// コルーチンを開始する。
    /// </summary>
    /// <param name="routine">コルーチン</param>
    /// <param name="onException">処理中に発生した例外を拾いたい場合のCallBack</param>
    public static SE9TriedCoroutine Try(IEnumerator routine, Action<Exception> onException = null)
    {
        return Instance.TryCoroutine(routine, onException);
    }

    /// <summary>
    /// 引数のaction引数の秒数後に実行する。
    /// </summary>
    /// <param name="seconds">時間</param>
    /// <param name="action">実行される処理</param>
    public static Coroutine CallAfter(float seconds, Action action)
    {
        return LSCoroutineExecutor.Start(SE9UnityTools.CallAfter(seconds, action));
    }
    /// <summary>
    /// Behaves exactly like CallAfter under another name.
    /// </summary>
    public static Coroutine CallDelay(float seconds, Action action)
    {
        return CallAfter(seconds, action);
    }
}
