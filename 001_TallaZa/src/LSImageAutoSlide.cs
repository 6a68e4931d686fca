/*
 * Moves this object left by widthToMove for each slide index using a position tween. An optional
 * timed loop advances one slide every waitTime seconds and wraps back to the first.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 複数の画像を並べたGameObjectを一定時間ごとに横方向へスライドさせるコンポーネント
/// </summary>
public class LSImageAutoSlide : MonoBehaviour
{
    public int slideCount = 3;
    public int waitTime = 5;
    public float duration = 0.3f;
    public float widthToMove = 100.0f;

    // 移動可能か
    private bool canMove = true;

    private TweenPosition tweenPosition;

    // スライドしたイベント--------
    public event Action<LSImageAutoSlide, int> OnSlide;

    public int CurrentIndex { get; protected set; }

    protected virtual void Start()
    {
        // The tween component is fetched or added once here, and SlideTo relies on Start having
        // run.
        tweenPosition = SE9UnityTools.GetOrAddComponent<TweenPosition>( gameObject );
        gameObject.transform.localPosition = Vector3.zero;
    }

    /**************************************************
     * 自動オートスライドセット
     * 使用方法: StartAutoSlide()でスライド開始
     ************************************************/
    public void StartAutoSlide()
    {
        StartCoroutine( AutoSlide() );
    }

    protected virtual IEnumerator AutoSlide()
    {
        while ( true )
        {
            yield return new WaitForSeconds( waitTime );
            SlideNext();
        }
    }

    public virtual void SlideNext()
    {
        SlideTo( CurrentIndex + 1 );
    }

    public virtual void SlidePrev()
    {
        SlideTo( CurrentIndex - 1 );
    }

    public virtual void SlideFirst()
    {
        SlideTo( 0 );
    }

    public virtual void SlideLast()
    {
        SlideTo( slideCount - 1 );
    }

    public virtual void SlideTo( int idx )
    {
        // Indexes wrap into 0 to slideCount - 1: with slideCount 3, 4 becomes 1 and -1 becomes 2.
        // slideCount must not be zero.
        idx %= slideCount;
        if ( idx < 0 )
        {
            idx += slideCount;
        }

        // A request made while a tween is still running is dropped, not queued. The tween's
        // finished callback allows movement again.
        if ( canMove )
        {
            canMove = false;
            CurrentIndex = idx;

            // The target x is minus widthToMove times the index, so index 2 with width 100 goes to
            // x -200.
            var tweenPosTarget = -Vector3.right * widthToMove * CurrentIndex;
            TweenPosition.Begin( gameObject, duration, tweenPosTarget );
            tweenPosition.onFinished = delegate { canMove = true; };

            // Listeners get the new index when the tween starts, not when it ends.
            if ( OnSlide != null )
            {
                OnSlide( this, CurrentIndex );
            }
        }
    }
}
