/*
 * Makes the SsSprite on this GameObject follow a target SsSprite. StartSync copies the target's
 * animation, frame range, speed, debug drawing, play direction and chosen flips once, then a
 * coroutine copies the current frame and the chosen rotation, scale and play state every
 * IntervalSecondsToSync seconds until StopSync, Reset or OnDisable stops it.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent (typeof (SsSprite))]
public class SsSpriteSync : MonoBehaviour {
    /// <summary>
    /// Used when StartSync gets null: flips and play state, but not rotation or scale. Every caller
    /// passing null shares this one object.
    /// </summary>
    public static readonly SsSpriteItemsToSync DEFAULT_ITEMS_TO_SYNC = new SsSpriteItemsToSync {
        hFlip = true,
        vFlip = true,
        playingStatus = true
    };

    public SsSprite Target { get; set; }

    public float IntervalSecondsToSync { get; set; }

    private SsSpriteItemsToSync itemsToSync;
    private SsSprite sprite;

    private void Awake() {
        sprite = GetComponent<SsSprite>();
        // Set in Awake, so a value assigned right after AddComponent is kept.
        IntervalSecondsToSync = 0.2f;
    }

    public void StartSync(SsSpriteItemsToSync itemsToSync = null) {
        StartSync(Target, itemsToSync);
    }

    public void StartSync(SsSprite target, SsSpriteItemsToSync itemsToSync = null) {
        Target = target;
        if (itemsToSync == null) {
            itemsToSync = DEFAULT_ITEMS_TO_SYNC;
        }
        this.itemsToSync = itemsToSync;
        StartCoroutine("_StartSync");
    }

    private IEnumerator _StartSync() {
        // Settings are copied once; after a change to the target's animation, SyncSettings or
        // StartSync must run again.
        SyncSettings();
        while (true) {
            SyncState();
            yield return new WaitForSeconds(IntervalSecondsToSync);
        }
    }

    public void StopSync() {
        StopCoroutine("_StartSync");
    }

    public void SyncSettings() {
        sprite.Animation = Target.Animation;
        sprite.StartFrame = Target.StartFrame;
        sprite.EndFrame = Target.EndFrame;
        sprite.Speed = Target.Speed;
        sprite.DrawBoundingBox = Target.DrawBoundingBox;
        sprite.DrawBoundingParts = Target.DrawBoundingParts;

        sprite.SetPlayDirection(Target.PlayDirection, true);
        if (itemsToSync.hFlip) {
            sprite.hFlip = Target.hFlip;
        }
        if (itemsToSync.vFlip) {
            sprite.vFlip = Target.vFlip;
        }
    }

    public void SyncState() {
        sprite.AnimFrame = Target.AnimFrame;
        if (itemsToSync.rotation) {
            sprite.Rotation = Target.Rotation;
        }
        if (itemsToSync.localScale) {
            transform.localScale = Target.transform.localScale;
        }
        if (itemsToSync.playingStatus) {
            bool fromPlaying = sprite.IsPlaying();
            bool toPlaying = Target.IsPlaying();
            // Play or Pause is called only when the two states differ, so a sprite that already
            // matches is left alone.
            if (fromPlaying && !toPlaying) {
                sprite.Pause();
            } else if (!fromPlaying && toPlaying) {
                sprite.Play();
            }
        }
    }

    public void Reset() {
        StopSync();
        // With Target cleared, the parameterless StartSync needs a target set again before use.
        Target = null;

        sprite.Pause();
        sprite.Animation = null;
    }

    private void OnDisable() {
        StopSync();
    }
}

[Serializable]
public class SsSpriteItemsToSync {
    public bool rotation;
    public bool localScale;

    public bool hFlip;
    public bool vFlip;

    public bool playingStatus;
}
