/*
 * Serialized asset holding tutorial navigation settings for each target type, looked up by target
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorConfig : ScriptableObject
{
    [System.Serializable]
    public class Entry
    {
        public tutorial_navigations_target_type targetType;

        public int layer;
        public Vector2 offset;
        public float zPosition;

        public bool ignoreIfOutOfScreen;
        /// <summary>
        /// True for entries created in code. The other flags start false.
        /// </summary>
        public bool ignoreIfInFriendScene = true;

        public Entry(tutorial_navigations_target_type targetType)
        {
            this.targetType = targetType;
        }
    }

    public List<TutorConfig.Entry> entries;

    /// <summary>
    /// Linear scan that returns the first entry for the type, or null when the list is null or has
    /// no match. Any later duplicates are never returned.
    /// </summary>
    public TutorConfig.Entry FindEntry(tutorial_navigations_target_type targetType)
    {
        if (entries == null)
        {
            return null;
        }

        for (var i = 0; i < entries.Count; i++)
        {
            if (entries[i].targetType == targetType)
            {
                return entries[i];
            }
        }

        return null;
    }
}
