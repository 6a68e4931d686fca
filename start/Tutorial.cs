using System;
using System.Collections;

namespace TallaZa.Start
{
    /// <summary>
    /// The tutorial finger's settings asset (Tutor.config), which no rule gives: a TutorConfig with one entry for each
    /// target type, the finger drawn on the default layer at the target, as a blank configuration would place it; the
    /// finger itself, a panel.
    /// </summary>
    public static class Tutorial
    {
        /// <summary>Gives the Tutor prefab its configuration; returns the prefab.</summary>
        public static UnityEngine.GameObject Configure(SceneBuilder s, UnityEngine.GameObject tutorPrefab)
        {
            var config = s.Asset("TutorConfig");
            var entryType = SceneBuilder.FindType("TutorConfig+Entry");
            var targetTypes = SceneBuilder.FindType("tutorial_navigations_target_type");
            if (config == null || entryType == null || targetTypes == null) return tutorPrefab;
            var entries = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(entryType));
            foreach (var targetType in Enum.GetValues(targetTypes))
                entries.Add(Activator.CreateInstance(entryType, targetType));
            SceneBuilder.Set(config, "entries", entries);
            var tutor = tutorPrefab.GetComponent("Tutor");
            SceneBuilder.Set(tutor, "config", config);
            // The finger is drawn by a panel of its own.
            var finger = s.Child(s.Assets, "TutorFinger");
            s.Add(finger, "UIPanel");
            SceneBuilder.Set(tutor, "fingerPrefab", finger);
            return tutorPrefab;
        }
    }
}
