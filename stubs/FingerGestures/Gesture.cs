// Stand-in for FingerGestures' gesture event data: the base Gesture and the tap, drag, swipe,
// pinch and long-press gestures with the fields the game reads. Whoever raises a gesture fills
// them in; a recognizer adds the finger, the selection and the start selection if they are missing.
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended,
}

public class Gesture
{
    public Vector2 Position;
    public Vector2 StartPosition;
    /// <summary>Object under the finger now.</summary>
    public GameObject Selection;
    /// <summary>Object under the finger when the gesture began.</summary>
    public GameObject StartSelection;
    public RaycastHit Hit;
    public List<FingerGestures.Finger> Fingers = new List<FingerGestures.Finger>();
    public float StartTime;
    public float ElapsedTime;
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase;
}

public class TapGesture : Gesture
{
}

public class LongPressGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
    /// <summary>Screen movement since the last update.</summary>
    public Vector2 DeltaMove;
}

public class PinchGesture : ContinuousGesture
{
    /// <summary>Change of the gap between the two fingers since the last update.</summary>
    public float Delta;
}

public class SwipeGesture : Gesture
{
    public Vector2 Move;
    public float Velocity;
    public FingerGestures.SwipeDirection Direction;
}

/// <summary>A finger touching the screen, sent as "OnFingerDown".</summary>
public class FingerDownEvent
{
}
