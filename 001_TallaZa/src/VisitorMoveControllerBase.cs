/*
 * Moves an existing visitor toward a shop. Start only registers with the visibility notifier.
 * Proceed stores the target and repeats MovingSequence until Reset clears the moving flag. While
 * the Carnival singleton reports open, the sprite plays its skip motion.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 訪問者のお店への移動を制御する基底クラス。屋台は元々存在するため、Prefabの生成を行わない。
/// </summary>
public abstract class VisitorMoveControllerBase : CharacterMoveControllerBase
{
    protected bool moving;
    private Carnival carnival;

    public PlayerShopBuilding TargetShop
    {
        get;
        protected set;
    }

    protected override void Awake()
    {
        base.Awake();
        // Falls back to a child CharacterSprite when none was assigned.
        if (sprite == null)
        {
            sprite = GetComponentInChildren<CharacterSprite>();
        }
    }

    protected override IEnumerator Start()
    {
        RegisterToVisibilityNotifier();
        yield break; // Not use base-class method Deploy.
    }

    public void Proceed(PlayerShopBuilding targetShop)
    {
        StartCoroutine(_Proceed(targetShop));
    }

    protected virtual IEnumerator _Proceed(PlayerShopBuilding targetShop)
    {
        // A second Proceed while one is running is ignored; Reset must clear moving before a new
        // target is taken.
        if (moving)
        {
            yield break;
        }
        moving = true;

        this.TargetShop = targetShop;
        OnPositionChanged();

        // The carnival reference is cached, so the handler is added once per object and removed in
        // OnDestroy.
        if (carnival == null)
        {
            carnival = Carnival.Instance;
            carnival.OnCarnivalStateChanged += OnCarnivalStateChanged;
        }

        if (carnival.IsCarnivalOpen)
        {
            PlayCarnivalMotion();
        }

        // Reset ends this loop only after the current MovingSequence finishes.
        while (moving)
        {
            yield return StartCoroutine(MovingSequence());
        }
    }

    public virtual void Reset()
    {
        moving = false;
        TargetShop = null;
    }

    protected override SpeedType GetSpeedType()
    {
        // Chosen anew on each call, either Normal or Dash.
        return SE9Utility.PickRandom(SpeedType.Normal, SpeedType.Dash);
    }

    void OnClick()
    {
        SoundManager.Instance.PlayRandomVoice();
    }

    void OnCarnivalStateChanged(bool open)
    {
        // Only opening is handled; when the carnival closes, the skip animation stops through
        // PlayCarnivalMotion's wait condition.
        if (this.gameObject != null && this.gameObject.activeInHierarchy)
        {
            if (open)
            {
                PlayCarnivalMotion();
            }
        }
    }

    private void PlayCarnivalMotion()
    {
        StartCoroutine(this.sprite.PlayAnimationAndWaitUntil(CharacterMotionType.Skip, delegate { return this.carnival == null || !this.carnival.IsCarnivalOpen || !moving; }, true));
    }

    protected virtual void OnDestroy()
    {
        if (this.carnival != null)
        {
            this.carnival.OnCarnivalStateChanged -= OnCarnivalStateChanged;
        }
    }
}
