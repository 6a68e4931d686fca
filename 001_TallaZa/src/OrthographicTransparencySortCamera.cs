/*
 * Sets the attached camera to sort transparent objects orthographically when the component wakes.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OrthographicTransparencySortCamera : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        this.camera.transparencySortMode = TransparencySortMode.Orthographic;
	}
}
