/*
 * Picks the device region and the user's language and hands the language to the text lookup.
 * LSUserRegion cleans the device country code, LSLanguageMask tests one language against a bit
 * field, and ResetLanguage writes the chosen code into Localization.instance.
 */
using System;
using UnityEngine;
using System.Linq;


/// <summary>
/// ユーザー地域。
/// 地域はデバイス側で設定されている国コードで判別。
/// </summary>
public struct LSUserRegion
{
	public string Code;

	public LSUserRegion(string code)
	{
		code = code ?? string.Empty;
		// Upper-casing lets "jp" match "JP" in LSUserLanguage; null was turned into an empty
		// string first.
		Code = code.ToUpperInvariant ();
	}


	/// <returns>The current device region.</returns>
	public static LSUserRegion CurrentDeviceRegion {
		get {
			var countryCode = HSPUtil.GetCountryCode ();
			// ZZ counts as no country, so it ends as an empty code, the same as null.
			if (countryCode == null || countryCode == "ZZ") {
				countryCode = string.Empty;
			}

			return new LSUserRegion(countryCode);
		}
	}
}

public static class IHasLanguageMaskExtension
{
	public static bool IsActiveWithLanguage(this IHasLanguageMask languageMaskContainer, LSUserLanguage lang)
    {
        return languageMaskContainer.LanguageMask.Contains(lang);
    }

	public static System.Collections.Generic.IEnumerable<T> OfLanguage<T>(this System.Collections.Generic.IEnumerable<T> objs, LSUserLanguage lang) where T : IHasLanguageMask
	{
		return objs.Where (x => x.IsActiveWithLanguage (lang));
	}
}


/// <summary>
/// LanguageMask実装構造体。
/// 
/// セットビットが右からID 1のビット、ID 2のビット・・・に対応する。
/// </summary>
public struct LSLanguageMask
{
	const int BIT_POSITION_JA = 1;


	public long BitMask;

	public LSLanguageMask(long bitMask)
	{
		BitMask = bitMask;
	}

	public bool Contains(LSUserLanguage lang)
	{
        if (!lang.Initialized)
        {
            Debug.LogWarning("lang not yet initialized.");
            return false;
        }
		var codeInt = (int)lang.Code;
		// Subtraction binds tighter than the shift, so a code with integer value 3 tests bit 1 <<
		// 2 = 4; a code of zero or below is never contained.
		return 0 < codeInt && (BitMask & (1 << codeInt - BIT_POSITION_JA)) != 0;
	}
}

public class LSLocalization {

	public static void Initialize()
	{
		ResetLanguage();
	}

	/// <summary>
	/// 言語を再設定。
	/// Player#Language 値により、ローカライズテキストを再読み込み、再適用する。
	/// </summary>
	public static void ResetLanguage ()
	{
		var player = LSGameManager.GameContext.Player;
		// Before a player exists the device language is used; after that, the player's Language.
		var lang = player == null ? LSUserLanguage.CurrentDeviceLanguage : player.Language;
		Localization.instance.currentLanguage = lang.Code.ToString();	
	}
}
