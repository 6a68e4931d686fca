/*
 * A static event hub between progress-bar triggers and their listeners. FillBucket, EntityTapped
 * and LinkSpriteAnimation each raise their event only when it has subscribers. The static
 * constructor clears all three events on any game state other than Playing, dropping handlers from
 * the scene being reloaded.
 */
using System;
using UnityEngine;

public static class ProgressBarNotificationCenter
{

    public static event Action<LSPanel> OnFillBucket;

    public static event Action<ProgressBarType, Vector3> OnEntityTapped;

    public static event Action<ProgressBarType> OnLinkSpriteAnimation;

    static ProgressBarNotificationCenter()
    {
        LSGameManager.OnGameStateChanged +=
            state =>
        {
            if( state != LSGameState.Playing )
            {
                //Reset because GameManager load/recreate the whole scene
                Reset();
            }
        };
    }

    public static void FillBucket( LSPanel panel)
    {
        if( OnFillBucket != null )
        {
            OnFillBucket( panel );
        }
    }

    public static void EntityTapped( ProgressBarType type , Vector3 anchor )
    {
        if( OnEntityTapped != null )
        {
            OnEntityTapped( type , anchor);
        }
    }

    public static void LinkSpriteAnimation( ProgressBarType type )
    {
        if( OnLinkSpriteAnimation != null )
        {
            OnLinkSpriteAnimation( type );
        }
    }

    public static void Reset()
    {
        // Assigning null inside the class removes every subscriber at once, not just one handler.
        OnFillBucket = null;
        OnEntityTapped = null;
        OnLinkSpriteAnimation = null;
    }

}
