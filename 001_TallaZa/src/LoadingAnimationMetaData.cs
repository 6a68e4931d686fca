/*
 * Holds the settings of one requested loading overlay and tracks its life cycle. It is Ready when
 * created, Showing once the manager dequeues it and it takes an instance from the prefab's pool,
 * and Dismissed after Dismiss. Every setter stores its value and, once an instance exists, pushes
 * all four values to it, so changes apply both before and during display. Dismiss returns the
 * instance to the pool and tells the manager, which may show the next queued overlay.
 */
using UnityEngine;

/// <summary>
/// Metadata object. To show a loading animation, create this intermidiate object
/// using LoadingAnimationManager, change the attributes you want, then pass it
/// through LoadingAnimationManager#showLoadingAnimation().
/// </summary>
public class LoadingAnimationMetaData
{
    LoadingAnimationManager manager;
    LoadingAnimation behaviour;

    LoadingAnimationOption options;
    LoadingAnimationContentsType contentsType;
    string message;
    float maskAlpha;

    SE9PrefabObjectPool pool;

    /// <summary>
    /// Defaults are an empty message and 0.75 mask alpha. The setters run here too but do nothing
    /// until an instance exists; the pool is looked up from the prefab once.
    /// </summary>
    public LoadingAnimationMetaData(LoadingAnimation prefab, LoadingAnimationOption options)
    {
        this.Prefab = prefab;
        this.Options = options;
        this.Message = string.Empty;
        this.MaskAlpha = 0.75f;

        this.manager = LoadingAnimationManager.Instance;

        this.pool = SE9PrefabObjectPool.GetPool(prefab);

        this.State = LoadingAnimationState.Ready;
    }

    public LoadingAnimation Prefab
    {
        get;
        private set;
    }

    public LoadingAnimationState State
    {
        get;
        private set;
    }

    public LoadingAnimationOption Options
    {
        get
        {
            return this.options;
        }
        set
        {
            this.options = value;
            this.UpdateBehaviourProperties();
        }
    }

    /// <summary>
    /// Toggles one bit through Options so the change is pushed, e.g. UseTips plus setting true
    /// gives UseTips | UseProgressBar.
    /// </summary>
    public bool UsesProgressBar
    {
        get
        {
            return (this.options & LoadingAnimationOption.UseProgressBar) == LoadingAnimationOption.UseProgressBar;
        }

        set
        {
            if (value)
            {
                this.Options |= LoadingAnimationOption.UseProgressBar;
            }
            else
            {
                this.Options &= ~LoadingAnimationOption.UseProgressBar;
            }
        }
    }

    public bool UsesTips
    {
        get
        {
            return (this.options & LoadingAnimationOption.UseTips) == LoadingAnimationOption.UseTips;
        }

        set
        {
            if (value)
            {
                this.Options |= LoadingAnimationOption.UseTips;
            }
            else
            {
                this.Options &= ~LoadingAnimationOption.UseTips;
            }
        }
    }

    public LoadingAnimationContentsType ContentsType
    {
        get
        {
            return this.contentsType;
        }
        set
        {
            this.contentsType = value;
            this.UpdateBehaviourProperties();
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
        set
        {
            this.message = value;
            this.UpdateBehaviourProperties();
        }
    }

    public float MaskAlpha
    {
        get
        {
            return this.maskAlpha;
        }
        set
        {
            this.maskAlpha = value;
            this.UpdateBehaviourProperties();
        }
    }

    public ProgressBar ProgressBar
    {
        get
        {
            if (this.behaviour == null)
            {
                return null;
            }
            return this.behaviour.ProgressBar;
        }
    }

    public LoadingAnimationParameter Components
    {
        get
        {
            if (this.behaviour == null)
            {
                return null;
            }
            return this.behaviour.components;
        }
    }

    /// <summary>
    /// Works for queued as well as shown requests: without an instance, only the manager is told,
    /// and it drops the request from the queue. The manager is notified before State changes, so
    /// the next overlay may already be showing when this one becomes Dismissed.
    /// </summary>
    public void Dismiss()
    {
        if (this.behaviour != null)
        {
            this.behaviour.OnDismiss();
            SE9PrefabObjectPool.SaveToPool(this.behaviour);
        }
        this.manager.OnDismiss(this);
        this.State = LoadingAnimationState.Dismissed;
    }

    /// <summary>
    /// Values are pushed to the pooled instance before its OnDequeue, so the first refresh already
    /// uses this request's texts and options.
    /// </summary>
    public void OnDequeue()
    {
        this.behaviour = (LoadingAnimation)this.pool.Get();
        this.UpdateBehaviourProperties();
        this.behaviour.OnDequeue();
        this.State = LoadingAnimationState.Showing;
    }

    /// <summary>
    /// The instance's setters ignore an unchanged type and options, so pushing all four values each
    /// time does little extra work.
    /// </summary>
    void UpdateBehaviourProperties()
    {
        if (this.behaviour == null)
        {
            return;
        }

        this.behaviour.Options = this.options;
        this.behaviour.ContentsType = this.contentsType;
        this.behaviour.Message = this.message;
        this.behaviour.MaskAlpha = this.maskAlpha;
    }
}
