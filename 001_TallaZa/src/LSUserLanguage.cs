/*
 * Describes one game language: its enum code, a display name, an IETF tag and a CultureInfo,
 * filled in together by Initialize. CurrentDeviceLanguage maps the device country to a code and
 * falls back to the system language when no country is known. GetAllAvailableLanguages builds one
 * instance per code except unknown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


/// <summary>
/// ユーザー言語。
/// 言語はデータのマルチランゲージIDで判別。
/// UI上に取りうる値は、ゲーム内言語設定より。
/// </summary>
public struct LSUserLanguage
{
	// 端末設定によりデフォルトサポート言語と合致するものがなかった場合のコード
	public const LSUserLanguageCode DEFAULT_CODE = LSUserLanguageCode.en;

    /// <summary>
    /// 現在の端末言語。
    /// 現在の端末国設定に基づき判定する。
	/// </summary>
	public static LSUserLanguage CurrentDeviceLanguage {
        get {
			var code = LSUserLanguage.DEFAULT_CODE;
			var region = LSUserRegion.CurrentDeviceRegion;
            // A known country that is not listed, such as "FR", keeps the default en; the system
            // language is only consulted when the region code is empty.
            if (!string.IsNullOrEmpty(region.Code))
            {
                switch (region.Code)
                {
                    case "JP": // 日本
                        code = LSUserLanguageCode.ja; break;
                    case "US": // アメリカ合衆国
                        code = LSUserLanguageCode.en; break;
                    case "TW": // 台湾
                        code = LSUserLanguageCode.zh_tw; break;
                    case "TH": // タイ
                        code = LSUserLanguageCode.th; break;
                }
            }
            else
            {
				// 国コードが取得できなかったらシステム言語から設定されることもあるよー
				// さもなければ en になるよー
				switch (Application.systemLanguage) {
				case SystemLanguage.Japanese:
					code = LSUserLanguageCode.ja;
					break;
				case SystemLanguage.English:
					code = LSUserLanguageCode.en;
					break;
				case SystemLanguage.Chinese:
					code = LSUserLanguageCode.zh_tw;
					break;
				case SystemLanguage.Thai:
					code = LSUserLanguageCode.th;
					break;
				}
            }
			return new LSUserLanguage(code);
       	}
	}

	/// <summary>
	/// The : this() call zero-initialises the struct so its auto-properties may be assigned and
	/// Initialize called.
	/// </summary>
	public LSUserLanguage(string codeStr) : this()
	{
		if (string.IsNullOrEmpty(codeStr)) {
			Code = LSUserLanguageCode.unknown;
		} else {
			try{
				// Parsing ignores case, so "JA" or "Ja" give ja; an unknown name is logged and
				// becomes unknown, as does null or empty input.
				Code  = (LSUserLanguageCode)System.Enum.Parse (typeof(LSUserLanguageCode), codeStr, true);
			} catch (System.Exception e) {
				Debug.LogWarning (e);
				Code = LSUserLanguageCode.unknown;
			}
		}
		DisplayName = string.Empty;
		CodeIETF = null;
		Initialize ();
	}

	public LSUserLanguage(LSUserLanguageCode code) : this()
	{
		Code = code;
		DisplayName = string.Empty;
		CodeIETF = null;
		Initialize ();
	}

	// 言語データが初期化されているか
	public bool Initialized { get { return Code != LSUserLanguageCode.unknown; } }

	// コード、国際化標準準拠
	public LSUserLanguageCode		Code { get; private set; }

	// IETF BCP 47 形式の言語タグ(RFC5646 3. 形式を参照)
	public string					CodeIETF { get; private set; }

	// カルチャー情報
	public System.Globalization.CultureInfo Culture { get; private set; }

	// 表示名
	public string					DisplayName { get; set; }

	/// <summary>
	/// Codes outside the four listed, unknown included, keep an empty DisplayName and a null
	/// CodeIETF.
	/// </summary>
	void Initialize ()
	{
		switch (Code) {
		case LSUserLanguageCode.ja:
			DisplayName = "日本語"; CodeIETF = "ja-JP"; break;
		case LSUserLanguageCode.en:
			DisplayName = "English"; CodeIETF = "en-US"; break;
		case LSUserLanguageCode.zh_tw:
			DisplayName = "繁体中文"; CodeIETF = "zh-TW"; break;
		case LSUserLanguageCode.th:
			DisplayName = "ภาษาไทย"; CodeIETF = "th-TH"; break;
		}
		try {
			// With a null tag the constructor throws ArgumentNullException, which derives from
			// ArgumentException and so is caught here, giving the invariant culture.
			Culture = new System.Globalization.CultureInfo (CodeIETF);
		} catch (ArgumentException e) {
			Debug.Log (e);
			Debug.Log ("CultureInfo not found for " + CodeIETF + ". default to invariant culture.");
			Culture = System.Globalization.CultureInfo.InvariantCulture;
		}
	}

	public static LSUserLanguage[] GetAllAvailableLanguages ()
	{
		// Each call builds new instances, one per enum value other than unknown.
		return ((LSUserLanguageCode[])Enum.GetValues (typeof(LSUserLanguageCode))).Where (x => x != LSUserLanguageCode.unknown).Select(x => new LSUserLanguage(x)).ToArray();
	}

	System.Collections.Generic.IEnumerator<LSUserLanguageCode> _IOSWorkAround ()
	{
		return Enumerable.Empty<LSUserLanguageCode>().GetEnumerator();
	}

	public override string ToString ()
	{
		return Code.ToString ();
	}
}
