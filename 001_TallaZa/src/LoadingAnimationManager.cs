/*
 * Shows loading overlays one at a time. Requests are queued as LoadingAnimationMetaData, and
 * ProcessQueue promotes the head only when nothing is current. Dismissing the current overlay
 * clears it and promotes the next one; dismissing a queued one just removes it. Prefabs are loaded
 * from Resources on first use per type and cached, and a game reset dismisses everything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadingAnimationManager : MonoBehaviour
{
    const string LOADING_ANIMATION_MANAGER_PATH = "Prefab/LoadingAnimation/LoadingAnimationManager";
    const string LOADING_ANIMATION_PREFAB_BASE_PATH = "Prefab/LoadingAnimation/";

    static LoadingAnimationManager instance;

    /// <summary>
    /// Resolved lazily: a scene search first, then instantiation from the manager prefab; the
    /// result is cached in the static field.
    /// </summary>
    public static LoadingAnimationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(LoadingAnimationManager)) as LoadingAnimationManager;
            }

            if (instance == null)
            {
                var prefab = UnityEngine.Object.Instantiate(Resources.Load(LOADING_ANIMATION_MANAGER_PATH)) as GameObject;
                instance = prefab.GetComponent(typeof(LoadingAnimationManager)) as LoadingAnimationManager;
            }

            return instance;
        }
    }

    LoadingAnimationMetaData currentAnimation;
    Queue<LoadingAnimationMetaData> animationsQueue = new Queue<LoadingAnimationMetaData>();
    /// <summary>
    /// One prefab per type, loaded on the first request and kept for the manager's lifetime.
    /// </summary>
    Dictionary<LoadingAnimationType, LoadingAnimation> prefabCache = new Dictionary<LoadingAnimationType, LoadingAnimation>();

    /// <summary>
    /// Subscribes ForceDismissAll to the game reset event so no overlay outlives a reset; this is
    /// skipped when no game manager exists.
    /// </summary>
    void Awake()
    {
        var gm = LSGameManager.Instance;
        if (gm != null)
        {
            gm.OnGameReseting += ForceDismissAll;
        }
    }

    /// <summary>
    /// Builds a request without showing it, so the caller can adjust it before passing it to
    /// ShowLoadingAnimation.
    /// </summary>
    public LoadingAnimationMetaData CreateLoadingAnimation(
        LoadingAnimationType type,
        LoadingAnimationOption options = LoadingAnimationOption.UseTips)
    {
        var prefab = GetOrLoadLoadingAnimationPrefab(type);

        var metadata = new LoadingAnimationMetaData(prefab, options);
        return metadata;
    }

    public LoadingAnimationMetaData ShowLoadingAnimation(
        LoadingAnimationType type,
        LoadingAnimationOption options = LoadingAnimationOption.UseTips)
    {
        var loadingAnimMeta = this.CreateLoadingAnimation(type, options);
        return ShowLoadingAnimation(loadingAnimMeta);
    }

    /// <summary>
    /// A request already waiting in the queue is refused with null. Otherwise it is queued and
    /// shown at once if nothing else is current.
    /// </summary>
    public LoadingAnimationMetaData ShowLoadingAnimation(LoadingAnimationMetaData loadingAnimMeta)
    {
        if (animationsQueue.Contains(loadingAnimMeta))
        {
            Debug.LogWarning("already shown.");
            return null;
        }

        Debug.Log(string.Format("show loading animation (type={0})", loadingAnimMeta.Prefab));
        animationsQueue.Enqueue(loadingAnimMeta);
        ProcessQueue();
        return loadingAnimMeta;
    }

    public LoadingAnimationMetaData ShowWaitingAnimation()
    {
        return ShowLoadingAnimation(LoadingAnimationType.Wait, options: LoadingAnimationOption.UseTips);
    }

    /// <summary>
    /// Called from the request's Dismiss. Removing a queued request rebuilds the queue in the same
    /// order, minus that entry.
    /// </summary>
    public void OnDismiss(LoadingAnimationMetaData loadingAnimMeta)
    {
        if (this.currentAnimation == loadingAnimMeta)
        {
            this.currentAnimation = null;
            ProcessQueue();
        }
        else if (animationsQueue.Contains(loadingAnimMeta))
        {
            this.animationsQueue = new Queue<LoadingAnimationMetaData>(
                this.animationsQueue.Where(l => l != loadingAnimMeta));
        }
        else
        {
            Debug.LogWarning("specified loading animation not shown.");
        }
    }

    public void ForceDismissAll()
    {
        // Dismissing the current overlay promotes the next queued one to current, so this repeats
        // until the queue is empty.
        while (this.currentAnimation != null)
        {
            this.currentAnimation.Dismiss();
        }

        // Each Dismiss on a queued request reaches OnDismiss, which removes it, so the queue
        // shrinks until it is empty.
        while (this.animationsQueue.Count > 0)
        {
            this.animationsQueue.Peek().Dismiss();
        }
    }

    /// <summary>
    /// Dequeues only when there is no current overlay and the queue is not empty; the dequeued
    /// request takes a pooled instance in its OnDequeue.
    /// </summary>
    void ProcessQueue()
    {
        if (this.currentAnimation != null || this.animationsQueue.Count == 0)
        {
            return;
        }

        this.currentAnimation = this.animationsQueue.Dequeue();
        this.currentAnimation.OnDequeue();
    }

    LoadingAnimation GetOrLoadLoadingAnimationPrefab(LoadingAnimationType type)
    {
        LoadingAnimation prefab = null;

        if (this.prefabCache.ContainsKey(type))
        {
            prefab = this.prefabCache[type];
        }
        else
        {
            var prefabName = this.GetLoadingAnimationName(type);
            var resourcePath = LOADING_ANIMATION_PREFAB_BASE_PATH + prefabName;
            var instance = Resources.Load(resourcePath) as GameObject;
            prefab = instance.GetComponent<LoadingAnimation>();
            this.prefabCache.Add(type, prefab);
        }

        return prefab;
    }

    /// <summary>
    /// Maps a type to its prefab file name under the base folder; a type with no case gives null.
    /// </summary>
    string GetLoadingAnimationName(LoadingAnimationType type)
    {
        string prefabName = null;

        switch (type)
        {
            case LoadingAnimationType.ModalLewis:
                prefabName = "LoadingAnimationModalLewis";
                break;
            case LoadingAnimationType.ModelessSmallLewis:
                prefabName = "LoadingAnimationModelessSmallLewis";
                break;
            case LoadingAnimationType.Wait:
                prefabName = "LoadingAnimationModalWait";
                break;
            case LoadingAnimationType.Save:
                prefabName = "LoadingAnimationSave";
                break;
        }
        return prefabName;
    }
}
