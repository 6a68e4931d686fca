/*
 * Base behaviour that picks, loads and shows an SsSprite animation for a building from asset
 * bundles. Setting Building, Level, Color, TargetScheduledAnimationData or a subclass property
 * marks the sprite changed. UpdateAnimation runs from Start, from OnEnable or when called from
 * outside. It calls Load when the sprite is visible, has a building, and is either not yet loaded
 * or changed, and then switches the renderer on or off. Load tries the scheduled animation's
 * bundle first, then the names a subclass yields from the building's own bundle, then a regex
 * fallback, and raises Loaded. Unload releases the animation and bundle reference and raises
 * Unloaded; OnDestroy runs it if the sprite is still loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SsSprite型のプレハブ化されたスプライトを構成するスクリプトの基底クラス.
/// 本プロジェクトの要求に合わせた機能を実装.
/// 主に屋台等の建物で利用されるが, 汎用性を考慮してSsSpriteを基底に設計された.
/// 派生先で複雑な状態管理および表示制御を行う.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(SsSprite))]
abstract public class BuildingSpriteBase : MonoBehaviour
{
    /// <summary>
    /// Frame that Load sets on the sprite after every successful load, so each reload starts from
    /// this frame.
    /// </summary>
    [SerializeField]
    protected int initialAnimFrame;
    protected SsSprite ssSprite;
    protected MeshFilter meshFilter;
    /// <summary>
    /// Reference to the building's own animation bundle; it is reused across loads and is only
    /// fetched again after Unload clears it.
    /// </summary>
    protected LSSmartAssetBundleRef assetBundleRef;
    /// <summary>
    /// Reference to the scheduled animation's bundle; the TargetScheduledAnimationData setter
    /// clears it so the next Load fetches the bundle for the new data.
    /// </summary>
    protected LSSmartAssetBundleRef scheduledAssetBundleRef;
    /// <summary>
    /// Set in Start; until then UpdateAnimation returns at once and OnEnable does nothing.
    /// </summary>
    protected bool started = false;
    /// <summary>
    /// Set in OnDestroy so that Unload leaves the SsSprite animation untouched on an object being
    /// destroyed.
    /// </summary>
    protected bool destroyed = false;
    /// <summary>
    /// Dirty flag raised by the property setters and cleared only by a successful Load; while it is
    /// set, UpdateAnimation reloads.
    /// </summary>
    protected bool changed = false;
    /// <summary>
    /// True after Load applied some animation; it gates turning the renderer on and whether
    /// OnDestroy unloads.
    /// </summary>
    protected bool loaded = false;
    /// <summary>
    /// Cache for GetSpriteMesh; OnLoaded and OnUnloaded reset it so the next call reads the mesh
    /// again after each load or unload.
    /// </summary>
    protected Mesh spriteMesh;

    ///////////////////////////////////////////////////////////////////////////////
    // Events.
    ///////////////////////////////////////////////////////////////////////////////

    public event Action<BuildingSpriteBase> Loaded;
    /// <summary>
    /// Raised from OnUnloaded, only when Unload found an SsSprite to release.
    /// </summary>
    public event Action<BuildingSpriteBase> Unloaded;
    /// <summary>
    /// Raised only when Visible actually changes; assigning the current value raises nothing.
    /// </summary>
    public event Action<BuildingSpriteBase> VisibleChanged;

    ///////////////////////////////////////////////////////////////////////////////
    // Fields representing internal states.
    ///////////////////////////////////////////////////////////////////////////////

    private Building _building;
    private int _level;
    private CharacterColor _color;
    /// <summary>
    /// Starts true, so a sprite shows as soon as it has a building and an animation loads.
    /// </summary>
    private bool _visible = true;
    private ScheduledAnimationBuilding _targetScheduledAnimationData;

    /// <summary>
    /// このスプライトで表示する建物を取得/設定する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public Building Building
    {
        get { return _building; }
        set
        {
            // Comparing first means reassigning the same building leaves changed as it is and
            // causes no reload.
            if (value != _building)
            {
                _building = value;
                this.changed = true;
            }
        }
    }

    /// <summary>
    /// 現在のレベルを取得/設定する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public int Level
    {
        get { return _level; }
        set
        {
            if (value != _level)
            {
                _level = value;
                this.changed = true;
            }
        }
    }

    /// <summary>
    /// エッグが産まれるなどして色が更新された際の色情報を管理する.
    /// 変更すると, それに連鎖して変更されるべき状態を自動的にマークする.
    /// </summary>
    public CharacterColor Color
    {
        get { return _color; }
        set
        {
            if (value != _color)
            {
                _color = value;
                this.changed = true;
            }
        }
    }

    /// <summary>
    /// このスプライトの表示状態を取得/設定する.
    /// </summary>
    public bool Visible
    {
        get { return _visible; }
        set
        {
            // Unlike the other setters this does not mark changed; callers run UpdateAnimation
            // afterwards to apply it.
            if (value != _visible)
            {
                _visible = value;
                if (VisibleChanged != null)
                    VisibleChanged(this);
            }
        }
    }

    /// <summary>
    /// 本オブジェクトへ適用する予定の特殊演出アニメーションデータを取得/設定する.
    /// </summary>
    public ScheduledAnimationBuilding TargetScheduledAnimationData
    {
        get
        {
            return _targetScheduledAnimationData;
        }
        set
        {
            // Dropping the old bundle reference makes Load look up the bundle named by the new
            // data instead of reusing the previous one.
            if (value != _targetScheduledAnimationData)
            {
                _targetScheduledAnimationData = value;
                this.scheduledAssetBundleRef = null;
                this.changed = true;
            }
        }
    }

    /// <summary>
    /// アニメーションが適用済かどうかを確認する. 取得専用プロパティ.
    /// </summary>
    public bool IsAnimationLoaded
    {
        // True once any animation is set on the SsSprite, whether it came from the scheduled,
        // regular or fallback source.
        get { return ssSprite != null && ssSprite.Animation != null; }
    }

    ///////////////////////////////////////////////////////////////////////////////
    // Methods for MonoBehavior.
    ///////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 本スプライトの構成要素を取得して保存する.
    /// SsSpriteが必須. Meshが描画に必要.
    /// </summary>
    private void Awake()
    {
        ssSprite = GetComponent<SsSprite>();
        meshFilter = GetComponent<MeshFilter>();
        // If either component is missing, the behaviour disables itself, and UpdateAnimation then
        // always returns early.
        if (ssSprite == null || meshFilter == null)
        {
            Debug.LogWarning("SsSprite not attached.");
            this.enabled = false;
        }
        this.TargetScheduledAnimationData = null;
    }

    /// <summary>
    /// 本スプライトの初期化を行う.
    ///  - 起動後のパフォーマンスに影響のほとんどないタイミングで
    ///  　適用可能な状態であれば初期設定に従ってアニメーションを適用する.
    /// </summary>
    private void Start()
    {
        started = true;
        // First point where loading happens; property values set before Start are applied here in
        // one pass.
        UpdateAnimation();
    }

    /// <summary>
    /// 原則として変更が必要な場合は必ず本メソッドから大部分の処理を開始して状態へ反映する.
    /// アニメーションを適用し, 表示状態を制御する.
    /// </summary>
    public void UpdateAnimation()
    {
        // Does nothing before Start or while disabled; OnEnable calls this again once started.
        if (!started || !this.enabled) return;
        // A hidden sprite, or one with no building, only has its renderer turned off; its
        // animation and bundle stay loaded.
        if (this.Visible && this.Building != null)
        {
            // visibleになったらload or reload
            if (!loaded || changed)
                Load();
            // Checked again because Load can fail; in that case the renderer is left in its
            // previous state.
            if (loaded)
                SetRendererActive(true);
        }
        else
        {
            SetRendererActive(false);
        }
    }
    
    /// <summary>
    /// Returns the MeshFilter's shared mesh, cached until forceUpdate is true or a load or unload
    /// clears the cache.
    /// </summary>
    public Mesh GetSpriteMesh(bool forceUpdate=false)
    {
        if (!forceUpdate && spriteMesh != null) return spriteMesh;
        spriteMesh = meshFilter.sharedMesh;
        return spriteMesh;
    }

    /// <summary>
    /// Copies the state that selects the animation; each target setter marks the target changed
    /// only where a value differs. Subclasses add their own properties.
    /// </summary>
    public virtual void CopyParametersTo(BuildingSpriteBase target)
    {
        target.Building = this.Building;
        target.Level = this.Level;
        target.Color = this.Color;
    }

    /// <summary>
    /// Loads ahead of time without touching visibility or the renderer; it is skipped when the
    /// object is inactive or has no building.
    /// </summary>
    public void WarmUp()
    {
        if (isActiveAndEnabled && this.Building != null)
            Load();
    }

    /// <summary>
    /// アニメーション等をロードして適用する.
    /// </summary>
    protected virtual void Load()
    {
        // Default used by UpdateAnimation and WarmUp: fall back to the regex match and log
        // failures.
        Load(loadFallbackAnimationIfFailed: true, suppressWarningEvenIfFailed: false);
    }

    /// <summary>
    /// アニメーション等をロードして適用する.
    /// </summary>
    /// <param name="loadFallbackAnimationIfFailed">失敗した時にフォールバックアニメーションを適用するかどうか.</param>
    /// <param name="suppressWarningEvenIfFailed">失敗した時に警告を記録しないか.</param>
    protected void Load(bool loadFallbackAnimationIfFailed, bool suppressWarningEvenIfFailed)
    {
        // Unity's overloaded == makes this true both when no SsSprite was found and when it has
        // been destroyed.
        if (ssSprite == null)
        {
            Debug.LogWarning("SsSprite destroyed?");
            return;
        }
        // UpdateAnimation and WarmUp check Building first; a direct call without one throws.
        if (this.Building == null) throw new System.InvalidOperationException("Building not set.");

        // サブクラス共通アルゴリズム.
        loaded = false;
        if (TargetScheduledAnimationData != null)
        {
            // 予約されたアニメーションデータがあれば先に試す.
            if (scheduledAssetBundleRef == null)
            {
                var bundleData = TargetScheduledAnimationData.AssetBundleData;
                if (bundleData != null && bundleData.IsDownloaded())
                    scheduledAssetBundleRef = SE9Singleton<LSAssetBundleManager>.Instance.LoadSmartRef(bundleData.Name);
            }

            if (scheduledAssetBundleRef != null && scheduledAssetBundleRef.LoadSsAnimation(TargetScheduledAnimationData.ResourceName, ssSprite))
            {
                loaded = true;
                // 一度でもロードしたら, 継続的にロードするかの判定処理を行う指定にはしておらずロードされたままになる.
            }
        }
        // Regular path: the building's bundle for Level, then the first name from
        // GetPossibleAnimationNames that loads. Example: a CollectBuildingSprite with CanCollect
        // false tries "1_unavailable_ssa" first.
        if (!loaded)
        {
            // Fetched once and kept until Unload, so the bundle used is the one for the Level
            // current at the first load after an unload.
            if (assetBundleRef == null)
                assetBundleRef = this.Building.LoadAnimationAssetBundle(Level);
            if (assetBundleRef == null)
            {
                Debug.LogWarning("Failed to load asset bundle of " + this.Building.Name);
                // Returns with loaded false and without raising Loaded; the renderer is left as it
                // was.
                return;
            }

            // Load an animation.
            var animationNames = GetPossibleAnimationNames();
            foreach (var an in animationNames)
            {
                if (assetBundleRef.LoadSsAnimation(an, ssSprite))
                {
                    loaded = true;
                    break;
                }
            }
        }
        if (!loaded)
        {
            // Reached only when both the scheduled and the regular attempts failed.
            if (loadFallbackAnimationIfFailed)
            {
                if (!suppressWarningEvenIfFailed)
                    Debug.LogWarning("Load fallback animation of " + this.Building.Name);
                loaded = LoadFallbackAnimation();
            }
        }
        // On success the animation restarts at initialAnimFrame and the dirty flag is cleared. On
        // failure the animation is removed so IsAnimationLoaded reports false, and changed stays
        // set so UpdateAnimation tries again.
        if (loaded)
        {
            ssSprite.AnimFrame = initialAnimFrame;
            changed = false;
        }
        else
        {
            if (!suppressWarningEvenIfFailed)
                Debug.LogError("Failed to load animation of " + this.Building.Name);
            ssSprite.Animation = null;
        }
        // Raised on success and failure alike; handlers can check IsAnimationLoaded.
        OnLoaded();
    }

    /// <summary>
    /// メッシュのプロパティ割当を外してからアセットバンドルリソースを開放する.
    /// 描画中に呼び出すとメッシュの描画エラーが生じるのでそのままだとこのスプライトを使うべきではない.
    /// </summary>
    public virtual void Unload()
    {
        // Refuses while the sprite could be drawn, so callers hide or disable it first;
        // OffScreenBuildingSpriteUnloader sets Visible to false before calling this.
        if (Visible && isActiveAndEnabled && this.Building != null)
        {
            Debug.LogWarning("cannot unload while sprite is visible and enabled.");
            return;
        }
        bool unloaded = false;
        if (ssSprite != null)
        {
            // During destruction the animation is left alone and only the bundle reference is
            // released.
            if (!destroyed)
                ssSprite.Animation = null;
            unloaded = true;
        }
        if (assetBundleRef != null)
        {
            // The bundle is freed only when nothing else references it; the scheduled bundle
            // reference is kept.
            assetBundleRef.UnloadIfNoReferences();
            assetBundleRef = null;
        }
        // unloaded depends only on an SsSprite being present, so Unloaded fires even if nothing
        // was loaded.
        if (unloaded)
        {
            loaded = false;
            OnUnloaded();
        }
    }

    /// <summary>
    /// スプライトの描画状態を変更する.
    /// </summary>
    /// <param name="active"></param>
    protected virtual void SetRendererActive(bool active)
    {
        // Toggles both the SsSprite component and the renderer; subclasses extend this to their
        // extra renderers.
        ssSprite.enabled = active;
        renderer.enabled = active;
    }

    /// <summary>
    /// ロード完了通知イベントを発行する.
    /// </summary>
    protected void OnLoaded()
    {
        spriteMesh = null;  // Should be set after Load().
        if (Loaded != null) Loaded(this);
    }

    /// <summary>
    /// アンロード完了通知イベントを発行する.
    /// </summary>
    protected void OnUnloaded()
    {
        spriteMesh = null;  // Should be set after Load().
        if (Unloaded != null) Unloaded(this);
    }

    /// <summary>
    /// フォールバックアニメーションを適用する. フォールバックとして適切なアニメーションが適用できたらtrueを返す.
    /// </summary>
    /// <returns>アニメーション適用が成功したらtrueを返す.</returns>
    protected virtual bool LoadFallbackAnimation()
    {
        // For Id 12 at Level 3 this matches names such as "12_3_ssa", "3_ssa" or "3_night_ssa".
        // IsMatch is not anchored, so the pattern may appear anywhere in the name. assetBundleRef
        // is non-null here because the regular path returns when it is missing.
        var pattern = string.Format("({0}_)?{1}_([a-zA-Z]+_)?ssa", this.Building.Id, Level);
        var regex = new System.Text.RegularExpressions.Regex(pattern);
        return assetBundleRef.LoadMatchedSsAnimation(anim => regex.IsMatch(anim.name), ssSprite);
    }

    /// <summary>
    /// 有効化された際に, 開始済であればアニメーションの状態を更新する.
    /// </summary>
    private void OnEnable()
    {
        // Applies state that changed while disabled; the first enable, which comes before Start,
        // is covered by Start itself.
        if (started)
            UpdateAnimation();
    }

    /// <summary>
    /// MeshとSsSpriteを外してアセットバンドルの開放を行う.
    /// </summary>
    private void OnDestroy()
    {
        // Set before Unload so that Unload skips clearing the animation.
        destroyed = true;
        if (loaded)
            Unload();
    }

    ///////////////////////////////////////////////////////////////////////////////
    // Pass throughs of fields and methods of SsSprite.
    ///////////////////////////////////////////////////////////////////////////////

    public int PlayCount
    {
        // The getters return defaults when the SsSprite is missing, but the setters throw.
        get { return (ssSprite != null) ? ssSprite.PlayCount : 0; }
        set
        {
            // ReferenceEquals bypasses Unity's destroyed-object check, so only a truly null field
            // throws here.
            if (object.ReferenceEquals(ssSprite, null))
                throw new InvalidOperationException("ssSprite not set?");
            ssSprite.PlayCount = value;
        }
    }

    public SsSprite.AnimationCallback AnimationFinished
    {
        get { return (ssSprite != null) ? ssSprite.AnimationFinished : null; }
        set
        {
            if (object.ReferenceEquals(ssSprite, null))
                throw new InvalidOperationException("ssSprite not set?");
            ssSprite.AnimationFinished = value;
        }
    }

    /// <summary>
    /// Play, Pause and ResetAnimationStatus log a warning and do nothing when there is no SsSprite.
    /// </summary>
    public void Play()
    {
        if (ssSprite == null)
        {
            Debug.LogWarning("SsSprite destroyed?");
            return;
        }

        ssSprite.Play();
    }

    public void Pause()
    {
        if (ssSprite == null)
        {
            Debug.LogWarning("SsSprite destroyed?");
            return;
        }

        ssSprite.Pause();
    }

    public void ResetAnimationStatus()
    {
        if (ssSprite == null)
        {
            Debug.LogWarning("SsSprite destroyed?");
            return;
        }

        ssSprite.ResetAnimationStatus();
    }

    public bool IsPlaying()
    {
        return (ssSprite != null) && ssSprite.IsPlaying();
    }

    public SsPart GetPart(string name)
    {
        return (ssSprite != null) ? ssSprite.GetPart(name) : null;
    }

    /// <summary>
    /// アニメーションで使用される文字列を生成して返す. サブクラスで各建物ごとに実装する必要がある.
    /// </summary>
    /// <returns></returns>
    abstract protected System.Collections.Generic.IEnumerable<string> GetPossibleAnimationNames();    
};
