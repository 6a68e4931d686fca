/*
 * Describes a pet's animation assets: an animator controller plus animation entries that can be
 * looked up by tag, by name or by any predicate.
 */
using System;
using UnityEngine;

public class PetAssetDescription : ScriptableObject
{
    [Serializable]
    public struct AnimationEntry
    {
        public string name;
        public PetAnimationTag tag;
        public SsAnimation animation;
        public float scale;
    }

    public RuntimeAnimatorController animatorController;

    public AnimationEntry[] animations;

    public bool TryGetTaggedAnimation(PetAnimationTag tag, out AnimationEntry entry)
    {
        return TryFindAnimation(x => x.tag == tag, out entry);
    }

    public bool TryGetNamedAnimation(string name, out AnimationEntry entry)
    {
        return TryFindAnimation(x => x.name == name, out entry);
    }

    /// <summary>
    /// Returns the first entry in array order that matches; a null array or no match returns false
    /// with a default entry.
    /// </summary>
    public bool TryFindAnimation(Predicate<AnimationEntry> predicate, out AnimationEntry foundEntry)
    {
        foundEntry = default(AnimationEntry);

        if (animations == null)
        {
            return false;
        }

        for (int i = 0; i < animations.Length; i++)
        {
            var anim = animations[i];
            if (predicate(anim))
            {
                foundEntry = anim;
                return true;
            }
        }

        return false;
    }
}
