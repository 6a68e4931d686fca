/*
 * Static helpers shared by the UI code. They cover extension methods that get or add components or
 * set one transform coordinate, transform resets, layer and activation changes, sprite fitting,
 * and cloning a prefab under its own name. The coroutine helpers delay, wait for callbacks,
 * conditions or frames, retry, or wait for several routines at once. They are plain IEnumerators
 * that do nothing until a MonoBehaviour starts them, except the overloads that take the behaviour
 * and start them. The Noop overloads are empty methods taking zero to four arguments.
 */
using System;
using System.Collections;
using System.Linq.Expressions;

using UnityEngine;

/// <summary>
/// Unityの汎用ユーティリティメソッドたち
/// </summary>
public static class SE9UnityTools
{
    /// <summary>
    /// ゲームオブジェクトのコンポーネント取得なければAddする
    /// </summary>
    /// <typeparam name="T">Component派生クラス</typeparam>
    /// <param name="go">ゲームオブジェクト</param>
    /// <returns>コンポーネント</returns>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        // Unity's bool conversion is false for destroyed objects, so a null or destroyed
        // GameObject returns null rather than throwing.
        if (!go) return null;
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    /// <summary>
    /// Non-generic form for a Type known only at runtime.
    /// </summary>
    public static Component GetOrAddComponent(GameObject go, Type type)
    {
        Component comp = go.GetComponent(type);
        if (comp == null)
        {
            comp = go.AddComponent(type);
        }
        return comp;
    }

    /// <summary>
    /// トランスフォームのX座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="x">x座標</param>
    public static void SetTransformLocalPositionX(this Transform transform, float x)
    {
        // localPosition returns a copy, so the whole vector is rebuilt and reassigned; assigning
        // one component of the property directly does not compile.
        Vector3 pos = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        transform.localPosition = pos;
    }

    /// <summary>
    /// トランスフォームのY座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="y">y座標</param>
    public static void SetTransformLocalPositionY(this Transform transform, float y)
    {
        Vector3 pos = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
        transform.localPosition = pos;
    }

    /// <summary>
    /// トランスフォームのZ座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="z">z座標</param>
    public static void SetTransformLocalPositionZ(this Transform transform, float z)
    {
        Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        transform.localPosition = pos;
    }

    /// <summary>
    /// トランスフォームのX座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="x">x座標</param>
    public static void SetTransformPositionX(this Transform transform, float x)
    {
        // World-space counterparts: setting position also changes localPosition according to the
        // parent's transform.
        Vector3 pos = new Vector3(x, transform.position.y, transform.position.z);
        transform.position = pos;
    }

    /// <summary>
    /// トランスフォームのY座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="y">y座標</param>
    public static void SetTransformPositionY(this Transform transform, float y)
    {
        Vector3 pos = new Vector3(transform.position.x, y, transform.position.z);
        transform.position = pos;
    }

    /// <summary>
    /// トランスフォームのZ座標を設定
    /// </summary>
    /// <param name="transform">Transform.</param>
    /// <param name="z">z座標</param>
    public static void SetTransformPositionZ(this Transform transform, float z)
    {
        Vector3 pos = new Vector3(transform.position.x, transform.position.y, z);
        transform.position = pos;
    }


    /// <summary>
    /// ゲームオブジェクトのTransformをデフォルト値に初期化
    /// </summary>
    /// <param name="go">ゲームオブジェクト</param>
    public static void InitializeTransform(GameObject go)
    {
        InitializeTransform(go.transform);
    }

    /// <summary>
    /// Transformをデフォルト値に初期化
    /// </summary>
    /// <param name="transform">トランスフォーム</param>
    public static void InitializeTransform(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Transformをデフォルト値に初期化
    /// </summary>
    /// <param name="transform">トランスフォーム</param>
    public static void ResetTransform(this Transform transform)
    {
        InitializeTransform(transform);
    }

    /// <summary>
    /// レイヤー設定する
    /// </summary>
    /// <param name="layerName">レイヤー名</param>
    public static int ChangeLayer(string layerName = null)
    {
        // Returns a layer mask bit, not a layer index; with no name the mask is 0. Example: a name
        // on layer 5 gives 1 << 5 = 32.
        if (layerName == null)
        {
            return 0;
        }
        return 1 << LayerMask.NameToLayer(layerName);
    }

    /// <summary>
    /// レイヤーを変更する
    /// </summary>
    /// <param name="go">ゲームオブジェクト</param>
    /// <param name="layer">レイヤー</param>
    public static void ChangeLayerRecursively(GameObject go, int layer)
    {
        // Only descendants change and go keeps its own layer; the recursion reaches every depth.
        foreach (Transform child in go.transform)
        {
            child.gameObject.layer = layer;
            ChangeLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// ゲームオブジェクトのアクティブ設定切って破棄する
    /// </summary>
    /// <param name="go">ゲームオブジェクト</param>
    public static void StopAndDestroy(GameObject go)
    {
        // Deactivating first takes the object out of play at once, since Destroy takes effect only
        // later in the frame.
        go.SetActive(false);
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// UISpriteサイズ調整
    /// </summary>
    /// <param name="uiSprite">調整するUISprite</param>
    /// <param name="maxSize">調整する最大サイズ</param>
    public static void AdjustSpriteSize(UISprite uiSprite, Vector2 maxSize)
    {
        // MakePixelPerfect sets the native pixel size, read here from localScale. The sprite is
        // then scaled evenly by the smaller ratio to fit within maxSize. Example: 200x100 in
        // 100x100 gives ratios 0.5 and 1, so 100x50.
        uiSprite.MakePixelPerfect();
        Transform trans = uiSprite.transform;
        float widthRatio = maxSize.x / trans.localScale.x;
        float heightRatio = maxSize.y / trans.localScale.y;
        float resizeRatio = Mathf.Min(widthRatio, heightRatio);
        trans.localScale = new Vector3(trans.localScale.x * resizeRatio, trans.localScale.y * resizeRatio, trans.localScale.z);
    }

    /// <summary>
    /// 指定した時間後、渡した関数を実行するコルーチン
    /// </summary>
    /// <param name="seconds"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator CallAfter(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// 指定したフレーム数後、渡した関数を実行するコルーチン
    /// </summary>
    /// <param name="afterFrameCount"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator CallAfterFrames(int afterFrameCount, Action action)
    {
        // With afterFrameCount 0 or less, the action runs as soon as the routine first advances.
        for (int roopCount = 0; afterFrameCount > roopCount; ++roopCount)
        {
            yield return null;
        }

        action();
    }

    /// <summary>
    /// CallAfterFramesのコルーチンを指定したMonoBehaviourで開始する
    /// </summary>
    /// <param name="afterFrameCount"></param>
    /// <param name="action"></param>
    /// <param name="behaviour"></param>
    public static Coroutine CallAfterFrames(int afterFrameCount, Action action, MonoBehaviour behaviour)
    {
        // Returns the Coroutine so the caller can stop it through the same behaviour.
        return behaviour.StartCoroutine(CallAfterFrames(afterFrameCount, action));
    }

    /// <summary>
    /// クローンオブジェクト生成(元のPrefab名のままでインスタンス生成したい場合)
    /// </summary>
    /// <param name="prefab">元のゲームオブジェクト</param>
    /// <returns>ゲームオブジェクト</returns>
    public static GameObject InstantiateWithOriginalName(GameObject prefab)
    {
        return InstantiateWithOriginalName(prefab, true);
    }

    public static GameObject InstantiateWithOriginalName(GameObject prefab, bool resetTransform)
    {
        // Goes through the generic overload so the clone keeps the prefab's name instead of
        // Unity's "(Clone)" suffix.
        GameObject instance = InstantiateWithOriginalName<UnityEngine.Object>(prefab) as GameObject;

        if (resetTransform)
        {
            // Position, scale and rotation return to defaults unless resetTransform is false.
            ResetTransform(instance.transform);
        }

        return instance;
    }

    /// <summary>
    /// クローンオブジェクト生成(元のPrefab名のままでインスタンス生成したい場合)
    /// </summary>
    /// <param name="prefab">元のゲームオブジェクト</param>
    /// <returns>ゲームオブジェクト</returns>
    public static T InstantiateWithOriginalName<T>(T prefab) where T : UnityEngine.Object
    {
        UnityEngine.Object instance = UnityEngine.Object.Instantiate(prefab);
        instance.name = prefab.name;
        return instance as T;
    }

    /// <summary>
    /// 失敗した場合はリトライし、成功するまで待つコルーチン
    /// </summary>
    /// <param name="action"></param>
    public static IEnumerator RetryUntilSucceeded(Action<Action<bool>, int> action)
    {
        // done and retryCount are captured by the lambda, so every callback call updates the state
        // the loop below reads.
        bool done = false;
        int retryCount = 0;

        // Declared before assignment so the lambda can pass itself back to action for the next
        // attempt.
        Action<bool> callback = null;
        callback = (succeeded) =>
        {
            if (succeeded)
            {
                done = true;
            }
            else
            {
                // Each failure retries immediately with the next count. Example: failing twice
                // then succeeding calls action with counts 0, 1 and 2.
                retryCount++;
                action(callback, retryCount);
            }
        };

        // If action reports success synchronously, done is set before the first yield and the
        // routine ends at once.
        action(callback, retryCount);

        while (!done)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 直下の子のActiveを設定する。
    /// </summary>
    /// <param name="parent"></param>
    public static void ActiveChildren(Transform parent, bool active = true)
    {
        // Only direct children change; deeper descendants keep their own active flags.
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(active);
        }
    }

    public static void Noop()
    {
        // do nothing
    }
    public static void Noop<T>(T arg)
    {
        // do nothing
    }
    public static void Noop<T1, T2>(T1 arg1, T2 arg2)
    {
        // do nothing
    }
    public static void Noop<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
    {
        // do nothing
    }
    public static void Noop<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        // do nothing
    }

    public static SE9TriedCoroutine WaitCallback(SE9MonoBehaviour executor, Action<Action> action)
    {
        return executor.TryCoroutine(WaitCallback(action));
    }

    public static IEnumerator WaitCallback(Action<Action> action)
    {
        bool done = false;

        // If action invokes the callback synchronously, the loop never yields; otherwise done is
        // checked once per frame.
        action(() =>
        {
            done = true;
        });

        while (!done)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForFrames(int frames)
    {
        for (int i = 0; i < frames; ++i)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The condition is checked at once and then once per frame; when it is already true, nothing
    /// is yielded.
    /// </summary>
    public static IEnumerator WaitUntil(Func<bool> condition)
    {
        while (!condition())
        {
            yield return null;
        }
    }

    /// <summary>
    /// True while the game is being played: not while it launches, relaunches or resets.
    /// </summary>
    public static bool CheckNowPlaying()
    {
        return LSGameManager.GameState == LSGameState.Playing;
    }

    public static bool IsDestroyed(this UnityEngine.Object obj)
    {
        // Uses Unity's overloaded ==, so a destroyed object reports true even while the C#
        // reference is not null.
        return obj == null;
    }

    public static IEnumerator WaitAllCoroutine(this MonoBehaviour behaviour, params IEnumerator[] routines)
    {
        // doneCount is shared by every wrapper lambda; the wait ends once each routine has
        // reported.
        int doneCount = 0;

        for (int i = 0; i < routines.Length; ++i)
        {
            // All routines start now and run side by side on behaviour; with none passed, the wait
            // ends at once.
            behaviour.StartCoroutine(WaitUntil_WrapRoutine(routines[i], () => doneCount++));
        }

        while (doneCount < routines.Length)
        {
            yield return null;
        }
    }

    private static IEnumerator WaitUntil_WrapRoutine(IEnumerator routine, Action callback)
    {
        // Each value the routine yields is passed on to Unity, so its waits still apply; the
        // callback runs only after the routine has no more steps.
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }

        callback();
    }
}
