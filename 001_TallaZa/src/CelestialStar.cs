/*
 * Places a star sprite over one section and slides it up and down between a hidden height,
 * fadedOutY, and a resting height, bottomY. Each slide returns a promise that resolves when it
 * ends. Initialize sets x from the section plus a random offset, and picks a y group that differs
 * from an adjacent star found through the parent controller. The fade methods share
 * activeDeferred, and starting any slide first resolves the pending one. While faded in, the star
 * flickers on a repeating timer.
 */
using System;
using UnityEngine;
using EVVEVEX.Promise;
using Object = UnityEngine.Object;

public class CelestialStar : MonoBehaviour {

    public UISprite sprite;

    public string[] starSpriteNames;

    public float flashStarSpan = 3f;

    public float fadingDuration = 3f;

    public float[] xOffsets = new []{ 0.3f, 0.5f, 0.7f };

    public YOffsetGroup[] yOffsetGroups;

    public float fadedOutY = 2480;

    /// <summary>
    /// Set by Initialize and cleared only by OnSaveToPool, so Initialize does nothing more until
    /// that reset has run.
    /// </summary>
    private bool initialized = false;



    public int Section { get; private set; }

    public CelestialObjectController ParentController { get; private set; }

    /// <summary>
    /// Index into yOffsetGroups; neighbouring stars read it to avoid picking the same group.
    /// </summary>
    private int yGroupIdx;

    private float bottomY;

    /// <summary>
    /// Deferred of the slide in progress, or null when none is pending.
    /// </summary>
    private IDeferred activeDeferred;

    /// <summary>
    /// Picks a random sprite name and resets size, scale and position before the star is used
    /// again.
    /// </summary>
    private void OnGetFromPool() {
        sprite.spriteName = starSpriteNames.PickRandom();
        sprite.MakePixelPerfect();
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
    }

    public void Initialize(CelestialObjectController parentController, int section, float baseY) {
        if (initialized) {
            Debug.LogWarning("already initialized");
            return;
        }
        initialized = true;
        ParentController = parentController;
        Section = section;

        // X座標を決める

        var baseX = LSMoveObjectUtil.ConvertSectionNumberToXPosition(section);
        var offsetX = xOffsets.PickRandom();
        // For example, an offset of 0.5 places the star 95 units right of baseX.
        var x = baseX + offsetX * 190f;
        transform.SetTransformLocalPositionX(x);

        // Y座標を決める

        var beforeGroupIdx = -1f;
        var beforeStar = GetNeighborStar();
        if (beforeStar != null) {
            beforeGroupIdx = beforeStar.yGroupIdx;
        }
        // Range(0, 3) on ints yields 0 to 2, so yOffsetGroups needs at least three entries. With
        // no neighbour, beforeGroupIdx stays -1 and the first pick is kept; otherwise picks repeat
        // until they differ.
        do {
            yGroupIdx = UnityEngine.Random.Range(0, 3);
        } while (yGroupIdx == beforeGroupIdx);

        var yGroup = yOffsetGroups[yGroupIdx];
        bottomY = baseY + yGroup.offsets.PickRandom();
    }

    private void OnSaveToPool() {
        // Stops movement and flicker so the star stays hidden and still while it is not in use.
        if (gameObject != null) {
            FadeOutImmediately();
            foreach (var tween in GetComponents<UITweener>()) {
                tween.enabled = false;
            }
            DisableFlash();
        }
        // Resolves a pending slide so anything awaiting it continues instead of waiting forever.
        if (activeDeferred != null) {
            activeDeferred.Resolve();
            activeDeferred = null;
        }
        initialized = false;
        ParentController = null;
        Section = 0;
        yGroupIdx = 0;
    }

    public IPromise FadeInImmediately() {
        return FadeIn(fadedOutY, 0f);
    }

    public IPromise ResumeFadingIn(float startTime) {
        // Finds how far a slide begun at startTime would be by now. Example: fadedOutY 2480,
        // bottomY 400, duration 3, started 1.5 s ago gives 0.5, a start y of 1440 and 1.5 s left.
        // After 3 s or more it jumps straight to bottomY.
        var timeElapsed = Mathf.Clamp01((Time.time - startTime) / fadingDuration);
        var startY = fadedOutY + (bottomY - fadedOutY) * timeElapsed;
        var remainTime = fadingDuration * (1f - timeElapsed);
        return FadeIn(startY, remainTime);
    }

    public IPromise FadeIn() {
        return FadeIn(fadedOutY, fadingDuration);
    }

    private IPromise FadeIn(float startY, float duration) {
        if (activeDeferred != null) {
            activeDeferred.Resolve();
            activeDeferred = null;
        }
        var deferred = Promise.Defer();
        activeDeferred = deferred;

        EnableFlash();
        var localPosition = transform.localPosition;
        var startPos = new Vector3(localPosition.x, startY, localPosition.z);
        var endPos = new Vector3(localPosition.x, bottomY, localPosition.z);
        if (duration > 0) {
            transform.localPosition = startPos;
            var tween = TweenPosition.Begin(gameObject, duration, endPos);
            tween.onFinished += _ => {
                deferred.Resolve();
                // Clears the field only if no newer slide has replaced this deferred in the
                // meantime.
                if (deferred == activeDeferred) {
                    activeDeferred = null;
                }
            };
        } else {
            transform.localPosition = endPos;
            deferred.Resolve();
            activeDeferred = null;
        }
        return deferred.Promise;
    }

    public IPromise FadeOutImmediately() {
        return FadeOut(bottomY, 0f);
    }

    public IPromise ResumeFadingOut(float startTime) {
        var timeElapsed = Mathf.Clamp01((Time.time - startTime) / fadingDuration);
        // Mirrors ResumeFadingIn, moving from bottomY toward fadedOutY.
        var startY = bottomY + (fadedOutY - bottomY) * timeElapsed;
        var remainTime = fadingDuration * (1f - timeElapsed);
        return FadeOut(startY, remainTime);
    }

    public IPromise FadeOut() {
        var localPosition = transform.localPosition;
        // Starts from the current y, so a fade-out that interrupts a fade-in continues from where
        // the star is.
        return FadeOut(localPosition.y, fadingDuration);
    }

    private IPromise FadeOut(float startY, float duration) {
        if (activeDeferred != null) {
            activeDeferred.Resolve();
            activeDeferred = null;
        }
        var deferred = Promise.Defer();
        activeDeferred = deferred;

        DisableFlash();
        var localPosition = transform.localPosition;
        var startPos = new Vector3(localPosition.x, startY, localPosition.z);
        var endPos = new Vector3(localPosition.x, fadedOutY, localPosition.z);
        if (duration > 0) {
            transform.localPosition = startPos;
            var tween = TweenPosition.Begin(gameObject, duration, endPos);
            tween.onFinished += _ => {
                deferred.Resolve();
                if (activeDeferred == deferred) {
                    activeDeferred = null;
                }
            };
        } else {
            transform.localPosition = endPos;
            deferred.Resolve();
            activeDeferred = null;
        }
        return deferred.Promise;
    }

    private void EnableFlash() {
        if (flashStarSpan > 0) {
            // First flicker after 0.01 s, then every flashStarSpan seconds; a span of 0 or less
            // turns flicker off.
            InvokeRepeating("Flash", 0.01f, flashStarSpan);
        }
    }

    private void DisableFlash() {
        CancelInvoke("Flash");
    }

    private void Flash() {
        // Alpha changes only while the sprite's visibleFlag is 1, to a random value from 0.2 to 1.
        if (sprite.visibleFlag == 1) {
            sprite.alpha = UnityEngine.Random.Range(0.2f, 1f);
        }
    }

    private CelestialStar GetNeighborStar() {
        // Checks the left section first and falls back to the right one.
        return ParentController.GetStarAt(Section - 1) ?? ParentController.GetStarAt(Section + 1);
    }

    [Serializable]
    public struct YOffsetGroup {
        public float[] offsets;
    }
}
