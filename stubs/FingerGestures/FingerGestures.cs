// Stand-in for FingerGestures' FingerGestures component: the scene's gesture hub. There is no touch
// input here; gestures come in through a recognizer's Raise, which asks GlobalTouchFilter first and
// then reports every delivered gesture on OnGestureEvent.
using System;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    [Flags]
    public enum SwipeDirection
    {
        None = 0,
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8,
    }

    public class Finger
    {
        public int Index;
    }

    public static FingerGestures Instance { get; private set; }

    /// <summary>A touch that this refuses is not turned into gestures.</summary>
    public static GlobalTouchFilterDelegate GlobalTouchFilter { get; set; }

    /// <summary>Raised for every gesture a recognizer delivers.</summary>
    public static event Action<Gesture> OnGestureEvent;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    internal static bool AcceptsTouch(int fingerIndex, Vector2 position)
    {
        return GlobalTouchFilter == null || GlobalTouchFilter(fingerIndex, position);
    }

    internal static void FireEvent(Gesture gesture)
    {
        if (OnGestureEvent != null)
            OnGestureEvent(gesture);
    }
}
