/*
 * On Awake, sets BestHTTP's global request timeout to TimeSpan.MaxValue, so requests never time
 * out.
 */
using UnityEngine;
using System;
using BestHTTP;

public class BestHTTPSetUp : MonoBehaviour {

	void Awake () {

		//通信が切れたときにタイムアウトにならないように設定
		HTTPManager.RequestTimeout = TimeSpan.MaxValue;
	}
}
