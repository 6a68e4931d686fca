/*
 * Forwards NGUI input events on its GameObject to target as a SendMessage call, firing only for
 * the event chosen by trigger. Start marks the component as started so that OnEnable can recheck
 * the hover state.
 */
using UnityEngine;

public class SE9ButtonMessage : MonoBehaviour
{
    public enum Trigger {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    public UnityEngine.GameObject target;
    public string methodName;
    public string argument;
    public Trigger trigger = Trigger.OnClick;

    bool mStarted = false;
    bool mHighlighted = false;

    void Start() { mStarted = true; }

    /// <summary>
    /// On re-enable, if the object was highlighted before, the current highlight is reread so that
    /// a mouse-out missed while disabled can still fire.
    /// </summary>
    void OnEnable() { if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject)); }

    void OnHover(bool isOver) {
        if (enabled) {
            if (isOver && trigger == Trigger.OnMouseOver ||
                !isOver && trigger == Trigger.OnMouseOut) Send();
            mHighlighted = isOver;
        }
    }

    void OnPress(bool isPressed) {
        if (enabled) {
            if (isPressed && trigger == Trigger.OnPress ||
                !isPressed && trigger == Trigger.OnRelease) Send();
        }
    }

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

    void Send() {
        if (string.IsNullOrEmpty(methodName))
        {
            return;
        }

        if (target == null)
        {
            // Defaults to this GameObject and keeps it for later sends.
            target = gameObject;
        }

        if (argument == null)
        {
            // With no argument, the sender GameObject is passed instead; a missing receiver is not
            // an error.
            target.SendMessage(methodName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
