// Stand-in for FingerGestures' ScreenRaycaster: the cameras a recognizer on the same object casts
// through to find which object a gesture selects.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
    public Camera[] Cameras;
}
