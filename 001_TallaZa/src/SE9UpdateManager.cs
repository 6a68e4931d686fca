/*
 * A singleton kept across scene loads that runs queued one-shot actions on its next Update and
 * records the last frame on which it updated.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SE9UpdateManager : SE9Singleton<SE9UpdateManager> {
    public bool AlreadyUpdatedInCurrentFrame { get { return lastUpdateFrame == Time.frameCount; } }

    protected override void Awake() {
        base.Awake();
        Object.DontDestroyOnLoad(gameObject);
    }

    public static void AddOneTimeUpdateAction(Action action) {
        var instance = Instance;
        instance.oneTimeUpdateActions += action;
    }

    private Action oneTimeUpdateActions;

    private void Update() {
        if (oneTimeUpdateActions != null) {
            // The delegate is cleared before it runs, so actions added during the call wait for
            // the following frame instead of running in this one.
            var actions = oneTimeUpdateActions;
            oneTimeUpdateActions = null;
            actions();
        }

        lastUpdateFrame = Time.frameCount;
    }

    int lastUpdateFrame = -1;
}
