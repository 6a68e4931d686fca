/*
 * Plays panel open and close animations on a given Animation component through coroutines, taking
 * clips from an inspector array indexed by AnimationType. StartAnimation waits for the component
 * to go idle, plays the start-setting clip, waits for any close that ReverseAnimation is running,
 * and then plays the requested clip forward. ReverseAnimation plays a clip backward and records
 * its component in closingAimation, so that openings wait for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SE9AnimationManager : SE9Singleton<SE9AnimationManager>
{
    public AnimationClip[] animationClip;
    /// <summary>
    /// Set only while ReverseAnimation runs and cleared when it ends; StartAnimation polls it once
    /// per frame.
    /// </summary>
    private Animation closingAimation;
    private const float ANIMATION_SPEED = 1.0f;

    public enum AnimationType
    {
        UnderAnimation,
        PanelAnimationStartSetting,
        None,
        ChangeViewAnimation,
        NoticeUnderAnimation,
    }

    public IEnumerator StartAnimation(Animation animation, AnimationType type)
    {
        while (animation != null && animation.isPlaying)
        {
            yield return null;
        }
        if (type != AnimationType.None)
        {
            AnimationClip animationClip = GetClip(AnimationType.PanelAnimationStartSetting);
            animation.AddClip(animationClip, animationClip.name);
            animation.Play(animationClip.name);
            while (closingAimation != null && closingAimation.isPlaying)
            {
                yield return null;
            }
            animationClip = GetClip(type);
            yield return StartCoroutine(PlaySetting(animation, animationClip));
        }
    }

    public IEnumerator ReverseAnimation(Animation animation, AnimationType type)
    {
        if (type != AnimationType.None)
        {
            closingAimation = animation;
            AnimationClip animationClip = GetClip(type);
            yield return StartCoroutine(PlaySetting(animation, animationClip, true));
        }
        closingAimation = null;
    }

    IEnumerator PlaySetting(Animation animation, AnimationClip clip, bool isReverse = false)
    {
        animation.AddClip(clip, clip.name);
        // Reverse playback starts at the clip's end with speed -1, so it runs from clip.length
        // back to 0.
        animation[clip.name].time = animationTime(clip, isReverse);
        animation[clip.name].speed = animationSpeed(isReverse);
        animation.Play(clip.name);
        while (animation != null && animation.isPlaying)
        {
            yield return null;
        }
    }

    public AnimationClip GetClip(AnimationType type)
    {
        // The enum's integer value is the array index, so clips must be ordered like the enum:
        // ChangeViewAnimation (3) reads animationClip[3], and None (2) still takes a slot.
        return animationClip[(int)type];
    }


    float animationSpeed(bool isReverse)
    {
        if (isReverse)
        {
            return -ANIMATION_SPEED;
        }
        return ANIMATION_SPEED;
    }

    float animationTime(AnimationClip clip, bool isReverse)
    {
        if (isReverse)
        {
            return clip.length;
        }
        return 0.0f;
    }
}
