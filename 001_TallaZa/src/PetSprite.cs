/*
 * Shows a pet's animation on an SsSprite, loading the pet's asset through PetAssetManager and
 * downloading its asset bundle first when needed. Before Start, setting Pet or AnimationTag only
 * stores the value; Start then applies both. After Start, a new Pet reloads the asset and
 * animation, and a new tag only reselects the animation. RefreshAsset releases any held asset,
 * then loads the new one or starts a download. The download's callback reruns both refresh steps,
 * or retries after a delay on error. RefreshAnimation shows a placeholder during the download,
 * then picks the tagged animation or the first one, applies its scale and enables the renderer.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CSE0003:UseAutoPropertyWhenPossible", Justification = "Conflict with Editor settings.")]
[RequireComponent(typeof(MeshRenderer), typeof(SsSprite))]
public class PetSprite : MonoBehaviour
{
    /// <summary>
    /// Every download error schedules another attempt after this delay.
    /// </summary>
    private const float DONWLOAD_RETRY_INTERVAL_SECONDS = 1.5f;

    [SerializeField]
    private bool releaseAssetOnDisable = true;

    [SerializeField]
    private bool applyOriginalScale = true;

    [SerializeField]
    private PetAnimationTag animationTag;

    [SerializeField]
    private bool randomizeFrameOffsetOnEnable;

    [SerializeField]
    private GameObject placeholderWhileDownload;

    [SerializeField]
    private bool downloadAssetBundleIfNeed = true;

    /// <summary>
    /// Set in Start; until then the property setters and OnEnable do not refresh anything.
    /// </summary>
    private bool started;
    private SsSprite ssSprite;

    private PetData pet;

    // アセット
    private PetAssetDescription loadedAsset;

    // Destroyされているか？
    private bool destroyed;

    private MeshFilter meshFilter;

    /// <summary>
    /// Incremented for each download. A callback whose token is no longer the latest returns at
    /// once, so only the newest download changes state.
    /// </summary>
    private int lastDownloadToken;
    /// <summary>
    /// While true, RefreshAnimation shows the placeholder and leaves the sprite as it is.
    /// </summary>
    private bool downloading;

    public event Action OnAnimationRefreshed;

    public PetData Pet
    {
        get { return pet; }
        set
        {
            // Assigning the same instance returns early, so no reload happens.
            if (ReferenceEquals(value, pet))
            {
                return;
            }

            pet = value;

            if (started)
            {
                RefreshAsset();
                RefreshAnimation();
            }
        }
    }

    public PetAnimationTag AnimationTag
    {
        get { return animationTag; }
        set
        {
            if (this.animationTag == value)
            {
                return;
            }

            this.animationTag = value;

            if (started)
            {
                RefreshAnimation();
            }
        }
    }

    public Vector3 AnimationSize
    {
        get
        {
            // Size of the shared mesh's bounds, or Vector3.one when no mesh is assigned.
            var mesh = meshFilter.sharedMesh;
            if (mesh == null)
            {
                return Vector3.one;
            }

            return mesh.bounds.size;
        }
    }

    void Awake()
    {
        ssSprite = GetComponent<SsSprite>();
        // The renderer stays off until RefreshAnimation finds an animation to show.
        renderer.enabled = false;

        meshFilter = renderer.GetComponent<MeshFilter>();

        if (placeholderWhileDownload != null)
        {
            placeholderWhileDownload.SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        started = true;
        RefreshAsset();
        RefreshAnimation();
    }

    public void SetPlayCount(int count)
    {
        ssSprite.PlayCount = count;
    }

    public Coroutine PlayOneTime(PetAnimationTag animationTag, Action<PetSprite> onFinish = null)
    {
        return StartCoroutine(_PlayOneTime(animationTag, onFinish));
    }

    IEnumerator _PlayOneTime(PetAnimationTag animationTag, Action<PetSprite> onFinish = null)
    {
        // Plays one pass: PlayCount becomes 1, the coroutine waits frame by frame while the sprite
        // plays, then restores the old PlayCount and calls onFinish.
        var originalPlayCount = ssSprite.PlayCount;

        ssSprite.PlayCount = 1;
        AnimationTag = animationTag;

        while (ssSprite != null && ssSprite.IsPlaying())
        {
            yield return null;
        }

        ssSprite.PlayCount = originalPlayCount;

        if (onFinish != null)
        {
            onFinish(this);
        }
    }

    public void UnloadAsset()
    {
        if (loadedAsset == null)
        {
            return;
        }

        // Releases with this sprite as the holder, matching LoadAsset(pet, this) in RefreshAsset.
        PetAssetManager.Instance.ReleaseAsset(loadedAsset, this);

        loadedAsset = null;

        if (ssSprite != null) {
            ssSprite.Animation = null;
        }
    }

    void OnEnable()
    {
        if (started)
        {
            RefreshAnimation();

            if (ssSprite != null && randomizeFrameOffsetOnEnable)
            {
                // Starts from a random frame between StartFrame and EndFrame.
                ssSprite.AnimFrame = UnityEngine.Random.Range(ssSprite.StartFrame, ssSprite.EndFrame);
            }
        }
    }

    void OnDisable()
    {
        // Skipped while a level loads or the application quits, so the asset and renderer are left
        // as they are.
        if (Application.isLoadingLevel || LSGameManager.applicationQuit)
        {
            return;
        }

        if (releaseAssetOnDisable)
        {
            // After Start, clearing Pet already unloads through RefreshAsset. Re-enabling shows
            // nothing until Pet is set again.
            Pet = null;
            UnloadAsset();
        }

        if (renderer != null)
        {
            renderer.enabled = false;
        }

        if (placeholderWhileDownload != null)
        {
            placeholderWhileDownload.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Read by the download callback so results that arrive after destruction are ignored.
        destroyed = true;
    }

    // Editor上での値の更新
    void OnValidate()
    {
        if (Application.isPlaying && started)
        {
            RefreshAnimation();
        }
    }

    void RefreshAsset()
    {
        if (loadedAsset != null)
        {
            UnloadAsset();
        }

        if (pet == null)
        {
            return;
        }

        var petAssetManager = PetAssetManager.Instance;

        // Returns without an asset; the download callback calls RefreshAsset again when the bundle
        // arrives.
        if (!petAssetManager.IsAssetDownloaded(pet))
        {
            if (downloadAssetBundleIfNeed)
            {
                DownloadAssetBundle();
            }

            return;
        }

        // On failure, loadedAsset stays null, and the following RefreshAnimation also clears the
        // sprite animation.
        loadedAsset = petAssetManager.LoadAsset(pet, this);
        if (loadedAsset == null)
        {
            Debug.LogWarning("Failed to load pet asset.");
            renderer.enabled = false;

            return;
        }
    }

    void RefreshAnimation()
    {
        if (downloading)
        {
            if (placeholderWhileDownload != null)
            {
                placeholderWhileDownload.SetActive(true);
            }

            return;
        }
        else
        {
            if (placeholderWhileDownload != null)
            {
                placeholderWhileDownload.SetActive(false);
            }
        }

        if (loadedAsset == null)
        {
            renderer.enabled = false;
            ssSprite.Animation = null;
            return;
        }

        PetAssetDescription.AnimationEntry enableAnimation;

        // When the tag has no animation, the first entry is used. Only an empty or null animation
        // list leaves the renderer off.
        if (!loadedAsset.TryGetTaggedAnimation(animationTag, out enableAnimation))
        {
            Debug.LogWarning("Fallback pet animation because there are no animation for pet " + pet.GetName() +" with type " + animationTag);
            if (loadedAsset.animations == null || loadedAsset.animations.Length == 0)
            {
                Debug.LogError("Failed to fallback pet animation.");
                renderer.enabled = false;
                return;
            }

            enableAnimation = loadedAsset.animations[0];
        }

        ssSprite.Animation = enableAnimation.animation;

        if (applyOriginalScale)
        {
            // Applies the entry's scale to all three axes, for example a scale of 2 gives (2, 2,
            // 2).
            ssSprite.transform.localScale = enableAnimation.scale * Vector3.one;
        }

        renderer.enabled = true;

        // Raised only after an animation has been assigned and the renderer enabled.
        if (OnAnimationRefreshed != null)
        {
            OnAnimationRefreshed();
        }
    }

    void DownloadAssetBundle()
    {
        var downloadToken = ++lastDownloadToken;

        var downloader = new LSPetAssetBundleDownloader();

        downloading = true;

        downloader.Download(pet).Callback((succeeded, error) =>
        {
            if (lastDownloadToken != downloadToken)
            {
                return;
            }

            downloading = false;

            // Results that arrive while destroyed, disabled or inactive are dropped after
            // downloading is cleared. Nothing reloads until RefreshAsset runs again.
            if (destroyed || !enabled || gameObject == null || !gameObject.activeInHierarchy)
            {
                return;
            }

            if (error != null)
            {
                Debug.LogWarning(error);
                // リトライ
                LSCoroutineExecutor.CallDelay(DONWLOAD_RETRY_INTERVAL_SECONDS, () => DownloadAssetBundle());
            }
            else
            {
                RefreshAsset();
                RefreshAnimation();
            }

        });
    }

}
