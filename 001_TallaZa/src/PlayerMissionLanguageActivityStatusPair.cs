/*
 * Pairs a mission's current-language flag with its status as a key that compares by value, so two
 * pairs with the same flag and status find the same entry in hashed collections.
 */
using System;

/// <summary>
/// プレイヤーミッションを「今の言語で有効か」と「状態」の組で引くためのキー。値で比べる。
/// </summary>
public class PlayerMissionLanguageActivityStatusPair : IEquatable<PlayerMissionLanguageActivityStatusPair>
{
	public bool IsActiveWithCurrentLanguage { get; set; }

	public player_missions_status Status { get; set; }

	public bool Equals(PlayerMissionLanguageActivityStatusPair other)
	{
		return other != null && IsActiveWithCurrentLanguage == other.IsActiveWithCurrentLanguage && Status == other.Status;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as PlayerMissionLanguageActivityStatusPair);
	}

	public override int GetHashCode()
	{
		// Status moves up one bit and the flag fills bit 0, so status 2 gives 5 when active and 4
		// when not.
		return ((int)Status << 1) ^ (IsActiveWithCurrentLanguage ? 1 : 0);
	}
}
