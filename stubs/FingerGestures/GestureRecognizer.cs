// Stand-in for FingerGestures' gesture recognizers. Raise(gesture) plays the part of the touch
// input: if the recognizer is active and GlobalTouchFilter lets the touch through, it fills in
// the selection with its ScreenRaycaster, raises OnGesture and FingerGestures.OnGestureEvent, and
// with UseSendMessage sends EventMessageName to EventMessageTarget (default: its own object) and,
// per SendMessageToSelection, to the selected objects.
using System;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    public enum SelectionType
    {
        StartSelection,
        Selection,
        Both,
        None,
    }

    public bool UseSendMessage = true;
    public string EventMessageName;
    public GameObject EventMessageTarget;
    public SelectionType SendMessageToSelection = SelectionType.Selection;
}

public abstract class GestureRecognizer<T> : GestureRecognizer where T : Gesture
{
    public event Action<T> OnGesture;

    protected GestureRecognizer(string defaultMessageName)
    {
        EventMessageName = defaultMessageName;
    }

    /// <summary>Delivers a gesture; false when the recognizer is inactive or the touch is filtered out.</summary>
    public bool Raise(T gesture)
    {
        if (!enabled || !gameObject.activeInHierarchy)
            return false;
        if (gesture.Fingers.Count == 0)
            gesture.Fingers.Add(new FingerGestures.Finger());
        if (!FingerGestures.AcceptsTouch(gesture.Fingers[0].Index, gesture.Position))
            return false;
        if (gesture.Selection == null)
            PickSelection(gesture);
        if (gesture.StartSelection == null)
            gesture.StartSelection = gesture.Selection;

        if (OnGesture != null)
            OnGesture(gesture);
        FingerGestures.FireEvent(gesture);

        if (UseSendMessage && !string.IsNullOrEmpty(EventMessageName))
        {
            var target = EventMessageTarget != null ? EventMessageTarget : gameObject;
            target.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
            if (SendMessageToSelection == SelectionType.Selection || SendMessageToSelection == SelectionType.Both)
                SendToSelection(gesture.Selection, target, gesture);
            if (SendMessageToSelection == SelectionType.StartSelection ||
                (SendMessageToSelection == SelectionType.Both && gesture.StartSelection != gesture.Selection))
                SendToSelection(gesture.StartSelection, target, gesture);
        }
        return true;
    }

    void SendToSelection(GameObject selection, GameObject alreadySent, T gesture)
    {
        if (selection != null && selection != alreadySent)
            selection.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The first object hit by a ray from one of the raycaster's cameras through the position.</summary>
    void PickSelection(T gesture)
    {
        var raycaster = GetComponent<ScreenRaycaster>();
        if (raycaster == null || raycaster.Cameras == null)
            return;
        foreach (var cam in raycaster.Cameras)
        {
            if (cam == null)
                continue;
            RaycastHit hit;
            if (Physics.Raycast(cam.ScreenPointToRay(gesture.Position), out hit, Mathf.Infinity, cam.cullingMask))
            {
                gesture.Hit = hit;
                gesture.Selection = hit.collider.gameObject;
                return;
            }
        }
    }
}

public class TapRecognizer : GestureRecognizer<TapGesture>
{
    public TapRecognizer() : base("OnTap") { }
}

public class DragRecognizer : GestureRecognizer<DragGesture>
{
    public DragRecognizer() : base("OnDrag") { }
}

public class SwipeRecognizer : GestureRecognizer<SwipeGesture>
{
    public SwipeRecognizer() : base("OnSwipe") { }
}

public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
    public PinchRecognizer() : base("OnPinch") { }
}

public class LongPressRecognizer : GestureRecognizer<LongPressGesture>
{
    public LongPressRecognizer() : base("OnLongPress") { }
}
