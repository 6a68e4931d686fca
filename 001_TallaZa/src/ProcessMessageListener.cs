using UnityEngine;

public class ProcessMessageListener : MonoBehaviour {

	public bool startState = false;
	public float delay = 0.2f;

	/* <summary>
	* Start this instance
	* </summary> */
	void Start () {
		// After the delay the object takes startState, even when Show was called in between.
		Invoke("HideWithDelay",delay);
	}

	private void HideWithDelay(){
		this.gameObject.SetActive(startState);
	}

	/* <summary>
	* 強制的にActiveをTrueにする
	* </summary> */
	public void Show(){
		this.gameObject.SetActive(true);
	}
}
