/*
 * Disables its collider on click, then forwards the tap to Honey.
 */
using UnityEngine;

public class HoneyTapController : MonoBehaviour {

	public Honey honey;

	void OnClick(){
		this.collider.enabled = false;
		honey.OnTap ();
	}
}
