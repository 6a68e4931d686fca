/*
 * Relays OnTap messages carrying a TapGesture to subscribers of onTap, passing along its
 * GameObject.
 */
using System;
using UnityEngine;

public class SE9FingerGesturesEventListener : MonoBehaviour
{
    public object parameter;

    public event Action<GameObject, TapGesture> onTap;

    void OnTap(TapGesture gesture) {
        if (onTap != null) {
            onTap(gameObject, gesture);
        }
    }

    public static SE9FingerGesturesEventListener Get(GameObject go) {
        var listener = go.GetComponent<SE9FingerGesturesEventListener>();
        // The listener is added on first use, so repeated calls share one component.
        if (listener == null) {
            listener = go.AddComponent<SE9FingerGesturesEventListener>();
        }

        return listener;
    }
}
