/*
 * Keeps a change state (Unchanged, Modified, Added, Deleted) for each object that raises
 * PropertyChanged, and promotes Unchanged objects to Modified when any of their properties change.
 * Objects enter through Track or any MarkAs call. States are read back with GetTargetsWith or
 * IsAlive. ClearState resets entries to Unchanged once changes have been handled, and can
 * optionally drop the Deleted ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

namespace TallaZa.Data
{
    public class ChangeTracker
    {
        /// <summary>
        /// Keys are compared with the supplied ReferenceEqualityComparer rather than the keys' own
        /// equality. The dictionary holds strong references, so tracked objects stay reachable
        /// until removed.
        /// </summary>
        private Dictionary<INotifyPropertyChanged, ChangeTrackingEntityState> targetStates;

        public ChangeTracker()
        {
            targetStates = new Dictionary<INotifyPropertyChanged, ChangeTrackingEntityState>(new ReferenceEqualityComparer<INotifyPropertyChanged>());
        }

        /// <summary>
        /// Throws on a duplicate rather than overwriting, so a target's handler is subscribed at
        /// most once through Track.
        /// </summary>
        public void Track(INotifyPropertyChanged target, ChangeTrackingEntityState initialState = ChangeTrackingEntityState.Unchanged)
        {
            if (IsTracking(target))
            {
                throw new ArgumentException("already tracking target", "target");
            }

            targetStates[target] = initialState;
            target.PropertyChanged += Target_PropertyChanged;
        }

        public bool Untrack(INotifyPropertyChanged target)
        {
            // Unsubscribing only after a successful remove keeps the handler attachment in step
            // with dictionary membership.
            if (targetStates.Remove(target))
            {
                target.PropertyChanged -= Target_PropertyChanged;
                return true;
            }

            return false;
        }

        public bool IsTracking(INotifyPropertyChanged target)
        {
            return targetStates.ContainsKey(target);
        }

        public void MarkAsModified(INotifyPropertyChanged target)
        {
            MarkAs(target, ChangeTrackingEntityState.Modified);
        }

        public void MarkAsAdded(INotifyPropertyChanged target)
        {
            MarkAs(target, ChangeTrackingEntityState.Added);
        }

        public void MarkAsDeleted(INotifyPropertyChanged target)
        {
            MarkAs(target, ChangeTrackingEntityState.Deleted);
        }

        public void MarkAllAsDeleted()
        {
            // Iterates a copied key list, because assigning through the indexer while enumerating
            // the live dictionary would invalidate the enumeration.
            foreach (var target in targetStates.Keys.ToList())
            {
                // 所有権は渡したく無いので、remove は使わない
                targetStates[target] = ChangeTrackingEntityState.Deleted;
            }
        }

        /// <summary>
        /// Lazy iterator over the live dictionary. Changing states inside the loop would break it,
        /// so copy the results first when acting on them.
        /// </summary>
        public IEnumerable<INotifyPropertyChanged> GetTargetsWith(ChangeTrackingEntityState state)
        {
            foreach(var targetStatePair in targetStates)
            {
                if (targetStatePair.Value == state)
                {
                    yield return targetStatePair.Key;
                }
            }
        }

        public void ClearState(bool untrackDeletedTargets)
        {
            foreach (var targetStatePair in targetStates.ToList())
            {
                var target = targetStatePair.Key;
                var state = targetStatePair.Value;

                // With the flag set, Deleted entries are removed outright. Every other entry,
                // including Deleted ones when the flag is false, goes back to Unchanged.
                if (untrackDeletedTargets && state == ChangeTrackingEntityState.Deleted)
                {
                    targetStates.Remove(target);
                    continue;
                }

                targetStates[target] = ChangeTrackingEntityState.Unchanged;
            }
        }

        public bool IsAlive(INotifyPropertyChanged target)
        {
            return IsTracking(target) && targetStates[target] != ChangeTrackingEntityState.Deleted;
        }

        /// <summary>
        /// Marking an untracked target starts tracking it directly in the requested state, so
        /// MarkAsAdded on a new object needs no prior Track.
        /// </summary>
        private void MarkAs(INotifyPropertyChanged target, ChangeTrackingEntityState state)
        {
            if (!IsTracking(target))
            {
                Track(target, state);
                return;
            }

            targetStates[target] = state;
        }

        private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var target = (INotifyPropertyChanged)sender;

            // Events from a sender that is no longer in the dictionary are ignored.
            if (IsTracking(target))
            {
                // Unchanged のままだったら、Modified に
                if (targetStates[target] == ChangeTrackingEntityState.Unchanged)
                {
                    // Added, Modified and Deleted are left as they are, so an Added object still
                    // counts as Added after later edits.
                    targetStates[target] = ChangeTrackingEntityState.Modified;
                }
            }
        }
    }
}
