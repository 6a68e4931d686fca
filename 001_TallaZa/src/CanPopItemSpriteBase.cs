/*
 * Base for a pop item's visual. Subclasses supply the collection animation, the pause, the bounds
 * and the icon check, while the spawn tween shared by both types runs here.
 */
using System;
using UnityEngine;

public abstract class CanPopItemSpriteBase : MonoBehaviour
{
    /// <summary>
    /// 両タイプに共通で適用される、出現時の演出に使うTween
    /// </summary>
    [SerializeField, Tooltip("出現時の演出に使うTween")]
    private UITweener spawnTween;

    public PlayerCanPopItem PlayerCanPopItem { get; set; }

    abstract public void PlayCollectingAnimation( int sequenceIndex, Action<CanPopItemSpriteBase> onPlayingFinished );

    abstract public void PauseWaitingToBeCollected( int sequenceIndex );

    abstract public Bounds GetBounds();

    abstract public bool ShouldPopItemIcon( int sequenceIndex );

    public void PlaySpawnAnimation( int sequenceIndex, Action<CanPopItemSpriteBase> onPlayingFinished )
    {
        // Pauses the waiting behaviour first, so it does not run during the spawn effect.
        this.PauseWaitingToBeCollected( sequenceIndex );

        // Resets so each spawn plays from the start, and replaces onFinished so only the latest
        // caller is notified.
        spawnTween.Reset();
        spawnTween.onFinished = _ =>
        {
            if ( onPlayingFinished != null ) { onPlayingFinished( this ); }
        };
        spawnTween.Play( true );
    }
}
