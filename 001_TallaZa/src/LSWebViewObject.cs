/*
 * Keeps a pool of web views under one container object that survives scene loads, creating new
 * views lazily with unique names. Saving a view hides it, clears its load callbacks and
 * deactivates it for reuse. Messages from JavaScript are queued by the callback registered in
 * Init. They are handed to LSURLHandler on the next Update, and an empty message is dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 	Pooled WebViewObject that forwards messages from JS.
/// </summary>
public class LSWebViewObject : WebViewObject
{
	#region pooling system

	private static SE9GenericObjectPool<LSWebViewObject> pool;

	public static LSWebViewObject Get()
	{
		return GetPool().Get();
	}

	public static void Save(LSWebViewObject webView)
	{
		GetPool().Save(webView);
	}

	/// <summary>
	/// The pool and its container are created on first use, and the four logic delegates below
	/// define how views are created, handed out, returned and destroyed.
	/// </summary>
	private static SE9GenericObjectPool<LSWebViewObject> GetPool()
	{
		if (pool != null) return pool;

		var poolContainer = (new GameObject("_LSWebViewObjectPool")).transform;
		DontDestroyOnLoad(poolContainer);

		pool = new SE9GenericObjectPool<LSWebViewObject>();
		pool.CreateLogic =
			delegate ()
			{
				var go = new GameObject();
				go.transform.parent = poolContainer;
				go.name = "LSWebView" + System.Guid.NewGuid().ToString();
				var webView = go.AddComponent<LSWebViewObject>();
				// Init registers OnCallFromJS, so every pooled view queues its JavaScript messages
				// for Update.
				webView.Init(webView.OnCallFromJS);
				return webView;
			};

		pool.GetLogic =
			delegate (LSWebViewObject webView)
			{
				webView.gameObject.SetActive(true);
				return webView ?? pool.Get();
			};

		// The load callbacks are cleared so that the next user of this view does not receive the
		// previous owner's handlers.
		pool.SaveLogic =
			delegate (LSWebViewObject webView)
			{
				webView.SetVisibility(false);
				webView.transform.parent = poolContainer;
				webView.OnLoadFailed = null;
				webView.OnLoadFinished = null;
				webView.gameObject.SetActive(false);

				return webView;
		};

		pool.DestroyLogic =
			delegate (LSWebViewObject webView)
			{
				Destroy(webView.gameObject);
			};

		return pool;
	}

	#endregion

	Queue<string> messageQueue;
	
	void Awake()
	{
		messageQueue = new Queue<string>();
	}
	
	void Update()
	{
		// All queued messages are drained in one frame, in arrival order.
		while (messageQueue.Count > 0)
		{
			var msg = messageQueue.Dequeue();
			ProcessMessage(msg);
		}
	}
	
	/// <summary>
	/// set margin by world corner coordinates
	/// </summary>
	/// <param name="fromCamera">UICamera.cachedCamera</param>
	/// <param name="worldTopLeft">WorldTopLeft Corner to set margin o WebView.</param>
	/// <param name="worldBottomRight">WorldBottomRight Corner to set margin o WebView.</param>
	public void SetMargins(Camera fromCamera, Vector3 worldTopLeft, Vector3 worldBottomRight) {
		var stl = fromCamera.WorldToScreenPoint(worldTopLeft);
		var sbr = fromCamera.WorldToScreenPoint(worldBottomRight);
		SetMargins(stl, sbr);
	}

	/// <summary>
	/// set margin by screen corner coordinates
	/// </summary>
	public void SetMargins(Vector3 screenTopLeft, Vector3 screenBottomRight) {
		// Unity screen coordinates start at the bottom-left, and each margin is measured in from
		// its own edge. For example, on a 1080×1920 screen, top-left (100, 1800) and bottom-right
		// (980, 200) give left 100, top 120, right 100 and bottom 200.
		var left    = Mathf.RoundToInt(screenTopLeft.x)             ;
		var top     = Mathf.RoundToInt(Screen.height - screenTopLeft.y) ;
		var right   = Mathf.RoundToInt(Screen.width - screenBottomRight.x);
		var bottom  = Mathf.RoundToInt(screenBottomRight.y) ;
		Debug.Log (string.Format ("[LSWebViewObject.SetMargins]left = {0}, top = {1}, right = {2}, bottom = {3}",left, top, right, bottom));
		base.SetMargins(left, top, right, bottom);
	}

	void OnCallFromJS(string message)
	{
		if (!string.IsNullOrEmpty(message))
		{
			messageQueue.Enqueue(message);
		}
	}

	public void ProcessMessage(string msg)
	{
		LSURLHandler.HandleUnityScheme(msg);
	}

	/// <summary>
	/// Returns this view to the shared pool.
	/// </summary>
	public void Save()
	{
		Save(this);
	}
}
