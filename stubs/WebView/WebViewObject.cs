// Stand-in for unity-webview's WebViewObject: nothing is shown; LoadURL checks that the page can be reached (a file
// that exists, or an http(s) URL answering with success), logs it, and reports OnLoadFinished, or OnLoadFailed, a frame later.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

	public Action<WebViewObject, string> OnLoadFinished;
	public Action<WebViewObject, string> OnLoadFailed;

	Action<string> mCallback;
	bool mVisibility;
	int mLeft, mTop, mRight, mBottom;

	/// cb receives the messages the page sends to the game.
	public void Init(Action<string> cb)
	{
		mCallback = cb;
	}

	public void SetVisibility(bool v)
	{
		mVisibility = v;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		mLeft = left;
		mTop = top;
		mRight = right;
		mBottom = bottom;
	}

	public void LoadURL(string url)
	{
		StartCoroutine(Load(url));
	}

	IEnumerator Load(string url)
	{
		Task<bool> check = Reachable(url);
		yield return null;
		while (!check.IsCompleted) yield return null;
		bool ok = check.Status == TaskStatus.RanToCompletion && check.Result;
		Debug.Log("WebView: " + url + (ok ? " loaded" : " failed to load"));
		Action<WebViewObject, string> handler = ok ? OnLoadFinished : OnLoadFailed;
		if (handler != null) handler(this, url);
	}

	static async Task<bool> Reachable(string url)
	{
		Uri uri;
		if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri)) return false;
		if (uri.IsFile) return File.Exists(uri.LocalPath);
		if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return false;
		try
		{
			using (HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
				return response.IsSuccessStatusCode;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
