// Stand-in for NGUI's Localization: the text of the current language, read from a "key = value" text asset named
// after the language (Resources.Load(language)); a key with no text answers the key itself. Changing the language
// broadcasts OnLocalize to every UI root.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	/// The localization object, created on first use when the scene has none.
	static public Localization instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	/// A language asset bundled with the object (used when its name is the language asked for).
	public TextAsset languages;

	readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	void Awake()
	{
		if (mInst == null) mInst = this;
	}

	void OnDestroy()
	{
		if (mInst == this) mInst = null;
	}

	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			TextAsset asset = null;
			if (!string.IsNullOrEmpty(value))
			{
				if (languages != null && languages.name == value) asset = languages;
				else asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			}
			mLanguage = value;
			mDictionary.Clear();
			if (asset != null) Read(asset.text);
			else if (!string.IsNullOrEmpty(value)) Debug.LogWarning("Localization: no text for language " + value);
			UIRoot.Broadcast("OnLocalize", this);
		}
	}

	/// Reads "key = value" lines ("//" starts a comment line; "\n" in a value is a line break).
	void Read(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		foreach (string raw in text.TrimStart('\uFEFF').Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			mDictionary[key] = val;
		}
	}

	/// The text for key in the current language, or the key itself when there is none.
	public string Get(string key)
	{
		if (key == null) return null;
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
