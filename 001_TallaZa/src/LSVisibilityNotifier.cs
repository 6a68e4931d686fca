/*
 * Tracks whether registered transforms' horizontal extents overlap the scroll manager's visible x
 * range, and raises events when that changes. Static targets live in an interval tree, so on a
 * scroll only the strips entering or leaving view are queried. Dynamic targets are instead checked
 * one by one on every range change. Moved targets queue themselves through MarkAsPositionChanged,
 * and LateUpdate then recomputes their bounds and afterwards their state. Removal is lazy: entries
 * are flagged and later purged by CleanupTargets on a timer.
 */
using System;
using System.Collections.Generic;
using BrookNovak.Collections;
using UnityEngine;
using System.Linq;

public class LSVisibilityNotifier : SE9Singleton<LSVisibilityNotifier> {
    /// <summary>
    /// Every entry starts as NotSettled. Its first change away from NotSettled raises
    /// OnStateSettled once.
    /// </summary>
    public enum TargetState {
        NotSettled = 0,
        Invisible,
        Visible,
    }
    
    public enum TargetTreeAdditionState {
        NotRequiredToAddToTree = 0,	// static off
        WaitingToAddToTree,			// static on, didn't add to tree yet
        AddedToTree                 // static on, added to tree
    }
    
    public interface ITargetEntry {
        event Action OnStateSettled;
        event Action OnBecameVisible;
        event Action OnBecameInvisible;
        
        TargetState State{ get; }
        
        /// <summary>
        /// accounting that target object has margin. it acts negatively(zoomed in) on screen.
        /// default is 0.
        /// </summary>
        float Margin{ get; set; }

        /// <summary>
        /// should be applied in local space.
        /// default is false.
        /// </summary>
        bool ApplyMarginInLocalSpace{ get; set; }
        
        /// <summary>
        /// marks as dirty. triggers updating its own state.
        /// </summary>
        void MarkAsPositionChanged();
    }
    
    /// <summary>
    /// Exposes Interval, the entry's x-range, which the interval tree indexes on.
    /// </summary>
    private class TargetEntry : ITargetEntry, IIntervalProvider<float> {
        LSVisibilityNotifier                notifier;
        IntervalTree<TargetEntry, float>    tree;
        TargetTreeAdditionState            treeAdditionState;

        bool                                validatesBehaviour;
        MonoBehaviour                       behaviour;
        
        /// <summary>
        /// Static entries do not enter the tree until their first UpdateBounds. A non-null
        /// behaviour turns on an extra liveness check in IsValid.
        /// </summary>
        public TargetEntry(LSVisibilityNotifier notifier, IntervalTree<TargetEntry, float> tree, Transform trans, bool @static, MonoBehaviour behaviour = null) {
            this.notifier               = notifier;
            this.tree                   = tree;
            this.Trans                  = trans;
            this.behaviour              = behaviour;

            this.State                  = TargetState.NotSettled;

            if(@static)     { this.treeAdditionState = TargetTreeAdditionState.WaitingToAddToTree; }
            else            { this.treeAdditionState = TargetTreeAdditionState.NotRequiredToAddToTree; }

            validatesBehaviour = this.behaviour != null;
        }

        public event Action OnStateSettled;
        public event Action OnBecameVisible;
        public event Action OnBecameInvisible;
        
        public Transform            Trans       { get; private set; }
        /// <summary>
        /// current state of target.
        /// </summary>
        /// <value>The state.</value>
        public TargetState          State       { get; private set; }
        
        /// <summary>
        /// Holds the world x-position plus and minus the margin. It stays at its default until the
        /// first UpdateBounds.
        /// </summary>
        public Interval<float>      Interval    { get; private set; }
        
        /// <summary>
        /// if positions of target is modified by someone, this value
        /// will be validated.
        /// </summary>
        /// <value><c>true</c> if position any was changed after bounds update; otherwise, <c>false</c>.</value>
        public bool                 PositionChangedAfterBoundsUpdate { get; private set; }
        /// <summary>
        /// Set by UpdateBounds and cleared by SetState. The second pass of CheckVisibility
        /// re-evaluates only queued entries that have this flag set.
        /// </summary>
        public bool                 StateUpdateRequired { get; private set; }
        public bool                 Removed     { get; private set; }

        /// <summary>
        /// accounting that target object has margin. it acts negatively(zoomed in) on screen.
        /// default is 0.
        /// </summary>
        public float                Margin      { get; set; }
    
        /// <summary>
        /// should be applied in local space.
        /// default is false.
        /// </summary>
        public bool                 ApplyMarginInLocalSpace { get; set; }
        
        public void UpdateBounds() {
            if(!IsValid()) { return; }
            
            // On the first update the interval is computed before Add, because the tree places the
            // entry by that interval. Later updates go through tree.Update, which recomputes the
            // interval through the delegate.
            if(treeAdditionState == TargetTreeAdditionState.WaitingToAddToTree) {
                _UpdateIntervalFunc(this);
                tree.Add(this);
                treeAdditionState = TargetTreeAdditionState.AddedToTree;
            } else if(treeAdditionState == TargetTreeAdditionState.AddedToTree) {
                tree.Update(this, _updateIntervalFunc);             
            } else {
                // Dynamic entries are never stored in the tree, so only their interval is
                // refreshed.
                _UpdateIntervalFunc(this);
            }
            
            PositionChangedAfterBoundsUpdate = false;
            StateUpdateRequired              = true;
        }

        /// <summary>
        /// Caching the method group in a static delegate avoids allocating a new delegate on every
        /// tree update.
        /// </summary>
        static Func<TargetEntry, TargetEntry> _updateIntervalFunc = _UpdateIntervalFunc;
        
        /// <summary>
        /// Events fire only on a real change and only while the entry is valid, with OnStateSettled
        /// before the visible or invisible event. The pending flag is cleared even when the state
        /// is unchanged.
        /// </summary>
        public void SetState(TargetState newState) {
            if(State != newState) {
                var prevState = State;
                State = newState;
                
                if(IsValid()) {
                    Action callOnState = null;
                    if(prevState == TargetState.NotSettled && OnStateSettled != null) {
                        OnStateSettled();
                    }
                    
                    if(newState == TargetState.Visible) {
                        callOnState = OnBecameVisible;
                    } else if(newState == TargetState.Invisible) {
                        callOnState = OnBecameInvisible;
                    }

                    if(callOnState != null) {
                        callOnState();
                    }
                }
            }
            
            StateUpdateRequired = false;
        }
        
        /// <summary>
        /// Marking twice in one frame queues the entry twice. The duplicate is then skipped in both
        /// passes, because the first occurrence clears PositionChangedAfterBoundsUpdate and
        /// StateUpdateRequired.
        /// </summary>
        public void MarkAsPositionChanged() {
            PositionChangedAfterBoundsUpdate = true;
            notifier.positionChangedTargets.Add(this);
        }

        /// <summary>
        /// This only sets a flag, and the entry stays in the tree and list until CleanupTargets
        /// runs. In the meantime IsValid returns false, which stops bounds updates and events.
        /// </summary>
        public void MarkAsRemoved() {
            Removed = true;
        }
        
        /// <summary>
        /// Comparing Trans and behaviour with null uses Unity's overloaded equality, so destroyed
        /// objects also count as invalid.
        /// </summary>
        public bool IsValid() {
            if(Removed) { return false; }

            if(Trans     == null) { return false; }
            if(Trans.gameObject == null) { return false; }
            
            if(validatesBehaviour) {
                if(behaviour == null) { return false; }
                if(behaviour.gameObject == null) { return false; }
            }
            
            return true;
        }

        /// <summary>
        /// Only the x axis is used. For example, with position.x 10, Margin 2,
        /// ApplyMarginInLocalSpace set and a parent lossyScale.x of 0.5, the interval is [9, 11].
        /// </summary>
        static TargetEntry _UpdateIntervalFunc(TargetEntry entry) {
            var multiple = 1f;
            if( entry.ApplyMarginInLocalSpace &&
                entry.Trans.parent != null) {
                multiple = entry.Trans.parent.lossyScale.x;
            }

            var pos = entry.Trans.position.x;
            entry.Interval = new Interval<float>(pos - (entry.Margin * multiple),
                                                 pos + (entry.Margin * multiple));
            return entry;
        }
    }
    
    /// <summary>
    /// Given in seconds. It is read only in Awake, so changing it later does not alter the timer.
    /// </summary>
    public float intervalToCleanup = 10f;

    IntervalTree<TargetEntry, float>   targetTree = new IntervalTree<TargetEntry, float>();
    List<TargetEntry>                   dynamicTargets = new List<TargetEntry>();
    List<TargetEntry>                   positionChangedTargets = new List<TargetEntry>();

    /// <summary>
    /// The range [+inf, +inf] makes the first CheckVisibility see a change. There, the left strip
    /// of the current range becomes the whole range [L, R] and nothing intersects the infinite
    /// range, so every static target overlapping the view becomes Visible. Cleanup first runs
    /// almost at once and then repeats every intervalToCleanup seconds.
    /// </summary>
    protected override void Awake() {
        DontDestroyOnLoad(gameObject);
        lastScreenRange = new Interval<float>(float.PositiveInfinity, float.PositiveInfinity);
        InvokeRepeating("CleanupTargets", 0.001f, intervalToCleanup);
    }
    
    /// <summary>
    /// constructs a notify target
    /// </summary>
    /// <returns>the registered target entry.</returns>
    /// <param name="targetTrans">target transform</param>
    /// <param name="static">static if set to <c>true</c>.</param>
    /// <param name="observeTargetMoving">observes positions are changed and listens by calling MarkAsPositionChanged method directly.</param>
    /// <param name="behaviour">behaviour validation object. accounting target instance is being alive by validating its behaviour</param>
    public ITargetEntry AddTarget(Transform targetTrans, bool @static = true, bool observeTargetMoving = false, MonoBehaviour behaviour = null) {
        // Marking the new entry queues it, so the next LateUpdate computes its bounds, inserts it
        // into the tree if it is static, and settles its state.
        var entry = new TargetEntry(this, targetTree, targetTrans, @static, behaviour);
        entry.MarkAsPositionChanged();
        
        if(!@static) {
            dynamicTargets.Add(entry);
        }
        
        if(observeTargetMoving) {
            SE9MoveEventListener.Get(targetTrans.gameObject).onMoved += delegate(GameObject _1, Vector3 _2) {
                entry.MarkAsPositionChanged();
            };
        }
        
        return entry;
    }
    
    /// <summary>
    /// removes target. after removing, the target won't be computed by notifier at all.
    /// </summary>
    /// <param name="target">target.</param>
    public void RemoveTarget(ITargetEntry target) {
        // Any other ITargetEntry implementation is ignored.
        if(target is TargetEntry) {
            ((TargetEntry)target).MarkAsRemoved();
        }
    }
    
    Interval<float> lastScreenRange;
    
    /// <summary>
    /// removes invalid targets. occasionally calls them by timer event.
    /// </summary>
    public void CleanupTargets() {
        // The loop walks a snapshot array, so entries can be removed from the tree while it runs.
        foreach(var scr in targetTree.ToArray()) {
            if(!scr.IsValid()) {
                targetTree.Remove(scr);
            }
        }
        
        dynamicTargets.RemoveAll(x => !x.IsValid());
    }
    
    void LateUpdate() {
        CheckVisibility();
    }
    
    /// <summary>
    /// checks visibilities. if visibility's changed, then notifies to targets.
    /// </summary>
    void CheckVisibility() {
        // The first pass refreshes the bounds of moved targets before any state is evaluated, so
        // both visibility passes below use current intervals.
        for(int i = 0, cnt = positionChangedTargets.Count ; i < cnt ; i ++) {
            var target = positionChangedTargets[i];
            if(!target.PositionChangedAfterBoundsUpdate) { continue; }
            target.UpdateBounds();
        }
        
        var scrollManager = LSScrollManager.Instance;
        // Without a scroll manager the method returns before the queue is cleared. Queued entries
        // keep StateUpdateRequired and are evaluated on a later frame.
        if(scrollManager == null) { 
            return; 
        }
        var currScreenRange = new Interval<float>(scrollManager.LeftBoundX, scrollManager.RightBoundX);

        // Approximately avoids reprocessing the tree for tiny floating-point differences in the
        // bounds.
        bool isEqual = 
            Mathf.Approximately(currScreenRange.From, lastScreenRange.From) && 
            Mathf.Approximately(currScreenRange.To, lastScreenRange.To);
        
        if(!isEqual) {
            // For example, with last [0, 10] and current [4, 14], the first call hides targets in
            // strip [0, 4] that do not reach into [4, 14]. The second call shows targets in strip
            // [10, 14] that did not overlap [0, 10].
            ExecuteWithTargetIntersectedOnlyFirstRange(lastScreenRange, currScreenRange,  target => target.SetState(TargetState.Invisible));
            ExecuteWithTargetIntersectedOnlyFirstRange(currScreenRange, lastScreenRange,  target => target.SetState(TargetState.Visible));
            
            // Dynamic targets are not in the tree, so each one is tested against the new range
            // directly.
            for(var i = 0 ; i < dynamicTargets.Count ; i ++) {
                var target = dynamicTargets[i];
                var state = !target.Interval.Intersects(currScreenRange) ? TargetState.Invisible : TargetState.Visible; 
                target.SetState(state);
            }
        }
        
        // Queued targets are tested against the whole current range. This covers new or moved
        // static targets that the strip queries cannot detect.
        for(int i = 0, cnt = positionChangedTargets.Count ; i < cnt ; i ++) {
            var target = positionChangedTargets[i];
            if(!target.StateUpdateRequired) { continue; }
            
            var state = !currScreenRange.Intersects(target.Interval) ? TargetState.Invisible : TargetState.Visible; 
            target.SetState(state);
        }

        positionChangedTargets.Clear();
        lastScreenRange = currScreenRange;
    }
    
    /// <summary>
    /// The list is reused across calls. It is set to null while in use, so a nested call made from
    /// an action gets a fresh list instead of clearing the one being iterated.
    /// </summary>
    List<TargetEntry> _ExecuteWithTargetIntersectedOnlyFirstRange_targets;
    
    /// <summary>
    /// executes with intersected targets by only first range.
    /// </summary>
    /// <param name="first">first.</param>
    /// <param name="second">second.</param>
    /// <param name="action">Action.</param>
    void ExecuteWithTargetIntersectedOnlyFirstRange(Interval<float> first, Interval<float> second, Action<TargetEntry> action) {
        var targets = _ExecuteWithTargetIntersectedOnlyFirstRange_targets ?? new List<TargetEntry>();
        _ExecuteWithTargetIntersectedOnlyFirstRange_targets = null;
        targets.Clear();
        
        try {
            // This is the part of first that lies left of second, capped at second.From. If the
            // two ranges do not overlap, the cap is first.To.
            if(first.From < second.From) {
                var rangeLeft = new Interval<float>(first.From, Mathf.Min(first.To, second.From));
                foreach(var target in targetTree.FindOverlapping(rangeLeft)) {
                    targets.Add(target);
                }
            }

            // This is the part of first that lies right of second, starting no earlier than
            // second.To.
            if(first.To > second.To) {
                var rangeRight = new Interval<float>(Mathf.Max(first.From, second.To), first.To);
                foreach(var target in targetTree.FindOverlapping(rangeRight)) {
                    targets.Add(target);
                }
            }
            
            // Targets that still overlap second keep their state and are dropped. The loop runs
            // backwards so that RemoveAt does not skip any elements.
            for(var i = targets.Count - 1; i >= 0 ; i--) {
                var tg = targets[i];
                if(tg.Interval.Intersects(second) == true) {
                    targets.RemoveAt(i);
                }
            }
            
            for(int i = 0, cnt = targets.Count; i < cnt ; i ++) {
                action(targets[i]);
            }
        } finally {
            // The list is returned to the cache even if an action throws. It is cleared so that it
            // holds no entries between calls.
            _ExecuteWithTargetIntersectedOnlyFirstRange_targets = targets;
            targets.Clear();
        }
    }
}
