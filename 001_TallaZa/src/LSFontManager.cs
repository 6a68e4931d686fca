/*
 * Holds the fonts for the current language, keyed by font type, and downloads and loads them from
 * asset bundles. Per-language arrays give each font bundle's type, name and version, and
 * GetFontAssetBundleDataFor picks the array. DownloadLatestFonts fetches every bundle in it and
 * then calls LoadFonts, which fills the type-to-font map and broadcasts OnFontLoaded. GetFont
 * reads that map and can fall back to the built-in Arial. The first instance becomes Instance;
 * each later one destroys its own component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LSFontAssetBundleData
{
	public LSFontType type;

	public string name;

	public int version;
}

public class LSFontManager : SE9MonoBehaviour
{
	public LSFontAssetBundleData[] jaAssetBundles;

	public LSFontAssetBundleData[] enAssetBundles;

	public LSFontAssetBundleData[] zhTwAssetBundles;

	public LSFontAssetBundleData[] thAssetBundles;

	private Dictionary<LSFontType, Font> typeToFonts = new Dictionary<LSFontType, Font>();

	private Font alternativeFont;

	public static LSFontManager Instance { get; private set; }

	public bool HasLoadedFonts
	{
		get
		{
			// True only when every LSFontType has a loaded font; the Arial fallback is switched
			// off so it cannot count as loaded.
			return Enumerable.OfType<LSFontType>(Enum.GetValues(typeof(LSFontType))).All((LSFontType x) => GetFont(x, false) != null);
		}
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Debug.LogWarning("FontManager already instantiated.");
			UnityEngine.Object.Destroy(this);
		}
	}

	public void LoadFonts(LSUserLanguage lang)
	{
		// The map is emptied first, so a language with no bundle list leaves the manager with no
		// fonts and sends no broadcast.
		if (typeToFonts != null)
		{
			typeToFonts.Clear();
		}
		LSFontAssetBundleData[] fontAssetBundleDataFor = GetFontAssetBundleDataFor(lang);
		if (fontAssetBundleDataFor == null)
		{
			return;
		}
		Dictionary<LSFontType, Font> dictionary = new Dictionary<LSFontType, Font>();
		foreach (LSFontAssetBundleData fontData in fontAssetBundleDataFor)
		{
			// A font under Resources takes precedence; the asset bundle is opened only when none
			// is found there.
			Font font = Resources.Load<Font>("RawFont/" + fontData.name);
			if (font == null)
			{
				SE9AssetBundleManager.AssetBundleRef assetBundleRef = SE9AssetBundleManager.Load(fontData.name);
				font = ((assetBundleRef == null) ? null : assetBundleRef.GetObject<Font>("font"));
			}
			// When two entries share a type, the later one wins; a font that failed to load is
			// stored as null.
			dictionary[fontData.type] = font;
		}
		typeToFonts = new Dictionary<LSFontType, Font>(dictionary);
		UIRoot.Broadcast("OnFontLoaded", this);
	}

	public SE9TriedCoroutine DownloadLatestFonts(LSUserLanguage lang, Action onSuccess, Action<float> onProgress)
	{
		return TryCoroutine(_DownloadLatestFonts(lang, onSuccess, onProgress), null);
	}

	private IEnumerator _DownloadLatestFonts(LSUserLanguage lang, Action onSuccess, Action<float> onProgress)
	{
		onSuccess = (onSuccess ?? new Action(SE9UnityTools.Noop));
		onProgress = (onProgress ?? new Action<float>(SE9UnityTools.Noop));
		LSGameManager gameManager = LSGameManager.Instance;
		if (gameManager == null)
		{
			Debug.LogWarning("there are no game managers.");
			yield break;
		}
		string baseUrl = gameManager.config.fontBaseUrl;
		LSFontAssetBundleData[] data = GetFontAssetBundleDataFor(lang);
		if (data == null)
		{
			yield break;
		}
		Exception exp = null;
		int size = data.Length;
		for (int i = 0; i < size; i++)
		{
			LSFontAssetBundleData d = data[i];
			EVVEVEX.Promise.IPromise download = SE9AssetBundleManager.Download(d.name, d.version, baseUrl, delegate(float progress)
			{
				// Downloads fill 95 percent of the bar in equal shares: with two bundles, half
				// done on the second gives 0.95 * 1.5 / 2 = 0.7125.
				onProgress(0.95f * ((float)i + progress) / (float)size);
			});
			while (download.State == EVVEVEX.Promise.PromiseState.Pending)
			{
				yield return null;
			}
			// A rejection does not stop the loop; the remaining bundles still download, and the
			// last error is thrown afterwards, before any font is loaded.
			if (download.State == EVVEVEX.Promise.PromiseState.Rejected)
			{
				exp = (download.Error as Exception);
				if (exp == null)
				{
					exp = new Exception("Unknown type error: " + download.Error);
				}
			}
		}
		if (exp != null)
		{
			throw exp;
		}
		LoadFonts(lang);
		onProgress(1f);
		yield return new WaitForSeconds(0.3f);
		onSuccess();
	}

	public bool HasLatestFontsOf(LSUserLanguage lang)
	{
		LSFontAssetBundleData[] fontAssetBundleDataFor = GetFontAssetBundleDataFor(lang);
		if (fontAssetBundleDataFor == null)
		{
			// A language without a bundle list has nothing to download, so it counts as up to
			// date.
			return true;
		}
		return fontAssetBundleDataFor.All((LSFontAssetBundleData d) => SE9AssetBundleManager.IsDownloaded(d.name, d.version));
	}

	public LSFontAssetBundleData[] GetFontAssetBundleDataFor(LSUserLanguage lang)
	{
		LSFontAssetBundleData[] result = null;
		switch (lang.Code)
		{
		case LSUserLanguageCode.en:
			result = enAssetBundles;
			break;
		case LSUserLanguageCode.ja:
			result = jaAssetBundles;
			break;
		case LSUserLanguageCode.th:
			result = thAssetBundles;
			break;
		case LSUserLanguageCode.zh_tw:
			result = zhTwAssetBundles;
			break;
		default:
			Debug.LogWarning("unknown language: " + lang.Code);
			break;
		}
		return result;
	}

	public Font GetFont(LSFontType type, bool fallbackToBuiltinArial = true)
	{
		Font value = null;
		typeToFonts.TryGetValue(type, out value);
		if (value == null && fallbackToBuiltinArial)
		{
			value = (Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font);
		}
		return value;
	}
}
