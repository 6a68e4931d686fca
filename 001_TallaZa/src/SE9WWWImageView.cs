using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a picture from the web on the UITexture beside it: Download fetches url, Reset clears
/// the picture and forgets a download still under way.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class SE9WWWImageView : MonoBehaviour
{
	public string url;

	// A download whose number is no longer current is dropped when it ends.
	private int downloadId = 0;

	public void Download()
	{
		this.downloadId++;
		if (string.IsNullOrEmpty(this.url) || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		this.StartCoroutine(this.Load(this.url, this.downloadId));
	}

	public void Reset()
	{
		this.downloadId++;
		this.GetComponent<UITexture>().mainTexture = null;
	}

	private IEnumerator Load(string from, int id)
	{
		var www = new WWW(from);
		while (!www.isDone)
		{
			yield return null;
		}
		if (id != this.downloadId)
		{
			yield break;
		}
		if (www.error != null)
		{
			SE9Logger.LogWarning("SE9WWWImageView: " + from + ": " + www.error);
			yield break;
		}
		this.GetComponent<UITexture>().mainTexture = www.texture;
	}
}
