/*
 * Maps character part types to the layer names of a SpriteStudio character sprite, in both
 * directions. LAYER_NAMES pairs each of the 28 CharacterPartOnSsSpriteType layers with its layer
 * string. Two switch methods convert between that layer enum and CharacterPartType. The
 * CharacterPartType overload of GetPartName chains the two steps: it converts to the layer type,
 * then looks the string up. Several CharacterPartType values share one layer (sad and normal face,
 * open and closed eyes), so converting to a layer and back can lose which variant was meant.
 */
using System.Collections.Generic;

/// <summary>
/// キャラクターパーツの変換をいい感じにしてくれるヘルパークラス
/// </summary>
public static class CharacterPartHelper {

	/// <summary>
	/// SS上のレイヤー名の対応表。
	/// サンプル実装から拝借してみました…。
	/// </summary>
	private static readonly Dictionary<CharacterPartOnSsSpriteType, string> LAYER_NAMES = new Dictionary<CharacterPartOnSsSpriteType, string>() {
		{ CharacterPartOnSsSpriteType.SleeveFront,		"0001_sleeve_f" },
		{ CharacterPartOnSsSpriteType.HandFront,		"0002_hand_f" },
		{ CharacterPartOnSsSpriteType.Drop,				"0003_drop" },
		{ CharacterPartOnSsSpriteType.Mask,				"0004_mask" },
		{ CharacterPartOnSsSpriteType.FaceFront,		"0005_face_f" },
		{ CharacterPartOnSsSpriteType.Reserve,			"0006_reserve" },
		{ CharacterPartOnSsSpriteType.EarOrHatFront,	"0007_earhat_f" },
		{ CharacterPartOnSsSpriteType.EyeFront,			"0008_eye_f" },
		{ CharacterPartOnSsSpriteType.EyeBack,			"0009_eye_b" },
		{ CharacterPartOnSsSpriteType.Head,				"0010_head" },
		{ CharacterPartOnSsSpriteType.FaceBack,			"0011_face_b" },
		{ CharacterPartOnSsSpriteType.ShirtFront,		"0012_shirt_f" },
		{ CharacterPartOnSsSpriteType.Pants,			"0013_pants" },
		{ CharacterPartOnSsSpriteType.ShoesFront,		"0014_shoes_f" },
		{ CharacterPartOnSsSpriteType.FootFront,		"0015_foot_f" },
		{ CharacterPartOnSsSpriteType.BottomFront,		"0016_botm_f" },
		{ CharacterPartOnSsSpriteType.LegFront,			"0017_leg_f" },
		{ CharacterPartOnSsSpriteType.Body,				"0018_body" },
		{ CharacterPartOnSsSpriteType.EarOrHatBack,		"0019_earhat_b" },
		{ CharacterPartOnSsSpriteType.ShirtBack,		"0020_shirt_b" },
		{ CharacterPartOnSsSpriteType.ShoesBack,		"0021_shoes_b" },
		{ CharacterPartOnSsSpriteType.FootBack,			"0022_foot_b" },
		{ CharacterPartOnSsSpriteType.BottomBack,		"0023_botm_b" },
		{ CharacterPartOnSsSpriteType.LegBack,			"0024_leg_b" },
		{ CharacterPartOnSsSpriteType.Tail,				"0025_tail" },
		{ CharacterPartOnSsSpriteType.Item,				"0026_item" },
		{ CharacterPartOnSsSpriteType.SleeveBack,		"0027_sleeve_b" },
		{ CharacterPartOnSsSpriteType.HandBack,			"0028_hand_b" },
	};

	/// <summary>
	/// CharacterPartOnSsSpriteTypeに対応するパーツの名前を返します。
	/// </summary>
	/// <returns>The part name.</returns>
	/// <param name="type">Type.</param>
	public static string GetPartName(CharacterPartOnSsSpriteType type) {

		// Stays null when the lookup fails. CharacterPartOnSsSpriteType.None has no entry in
		// LAYER_NAMES, so GetPartName(None) returns null rather than throwing.
		string result;
		// The bool from TryGetValue is ignored on purpose: a null result is how a missing layer is
		// reported to the caller.
		LAYER_NAMES.TryGetValue(type, out result);
		return result;
	}

	/// <summary>
	/// CharacterPartTypeに対応するパーツの名前を返します。
	/// </summary>
	/// <returns>The part name.</returns>
	/// <param name="type">Type.</param>
	public static string GetPartName(CharacterPartType type) {

		// SpriteStudioSetから来た場合の変換を挟む
		var typeOnSsSprite = Type2TypeOnSsSprite(type);
		// Example: EyeFrontClosed converts to EyeFront, which gives "0008_eye_f", the same name
		// EyeFrontOpened gets. A type unknown to the switch becomes None and then gives a null
		// name, after a warning has been logged.
		return GetPartName(typeOnSsSprite);
	}

	/// <summary>
	/// SS6のスプライトに定義されているレイヤー名から、
	/// CharacterPartTypeに変換します。
	/// </summary>
	/// <returns>The type on ss sprite2 type.</returns>
	/// <param name="typeOnSsSprite">Type on ss sprite.</param>
	public static CharacterPartType TypeOnSsSprite2Type(CharacterPartOnSsSpriteType typeOnSsSprite) {

		// Most cases map one to one onto the member of the same name; only the last three layer
		// cases must pick among several CharacterPartType values.
		switch(typeOnSsSprite) {

		case CharacterPartOnSsSpriteType.EarOrHatFront: return CharacterPartType.EarOrHatFront;
		case CharacterPartOnSsSpriteType.EarOrHatBack:  return CharacterPartType.EarOrHatBack;

		case CharacterPartOnSsSpriteType.SleeveFront: return CharacterPartType.SleeveFront;
		case CharacterPartOnSsSpriteType.SleeveBack:  return CharacterPartType.SleeveBack;

		case CharacterPartOnSsSpriteType.ShirtFront: return CharacterPartType.ShirtFront;
		case CharacterPartOnSsSpriteType.ShirtBack:  return CharacterPartType.ShirtBack;

		case CharacterPartOnSsSpriteType.Pants: return CharacterPartType.Pants;

		case CharacterPartOnSsSpriteType.BottomFront: return CharacterPartType.BottomFront;
		case CharacterPartOnSsSpriteType.BottomBack:  return CharacterPartType.BottomBack;

		case CharacterPartOnSsSpriteType.Item:    return CharacterPartType.Item;
		case CharacterPartOnSsSpriteType.Reserve: return CharacterPartType.Reserve;

		case CharacterPartOnSsSpriteType.ShoesFront: return CharacterPartType.ShoesFront;
		case CharacterPartOnSsSpriteType.ShoesBack:  return CharacterPartType.ShoesBack;

		case CharacterPartOnSsSpriteType.Mask: return CharacterPartType.Mask;
		case CharacterPartOnSsSpriteType.Drop: return CharacterPartType.Drop;

		case CharacterPartOnSsSpriteType.HandFront: return CharacterPartType.HandFront;
		case CharacterPartOnSsSpriteType.HandBack:  return CharacterPartType.HandBack;

		case CharacterPartOnSsSpriteType.FaceBack: return CharacterPartType.FaceBack;

		case CharacterPartOnSsSpriteType.Head: return CharacterPartType.Head;

		case CharacterPartOnSsSpriteType.FootFront: return CharacterPartType.FootFront;
		case CharacterPartOnSsSpriteType.FootBack:  return CharacterPartType.FootBack;

		case CharacterPartOnSsSpriteType.LegFront: return CharacterPartType.LegFront;
		case CharacterPartOnSsSpriteType.LegBack:  return CharacterPartType.LegBack;

		case CharacterPartOnSsSpriteType.Body: return CharacterPartType.Body;
		case CharacterPartOnSsSpriteType.Tail: return CharacterPartType.Tail;

		// One face layer stands for both FaceFront and FaceFrontSad. The plain variant is chosen,
		// and the warning marks that the sad variant cannot be recovered from the layer alone.
		case CharacterPartOnSsSpriteType.FaceFront:
			SE9Logger.LogWarning("there are ambiguous parts... FaceFront and FaceFrontSad.");
			return CharacterPartType.FaceFront;

		// The front eye layer holds both the open and the closed state. The open state is returned
		// as the default guess.
		case CharacterPartOnSsSpriteType.EyeFront:
			SE9Logger.LogWarning("there are ambiguous parts... EyeFrontOpened and EyeFrontClosed.");
			return CharacterPartType.EyeFrontOpened;

		// The back eye layer follows the same rule as the front one and resolves to the open
		// state.
		case CharacterPartOnSsSpriteType.EyeBack:
			SE9Logger.LogWarning("there are ambiguous parts... EyeBackOpened and EyeBackClosed.");
			return CharacterPartType.EyeBackOpened;

		// Reached for CharacterPartOnSsSpriteType.None and for any value added to the enum without
		// a case here. The warning names the value, and None is returned instead of throwing.
		default:
			SE9Logger.LogWarning("unknown type: " + typeOnSsSprite);
			return CharacterPartType.None;
		}
	}

	/// <summary>
	/// CharacterPartTypeから、
	/// SS6のスプライトに定義されているレイヤー名のタイプに変換します。
	/// 色換えなどで使われています。
	/// </summary>
	/// <returns>The type on ss sprite2 type.</returns>
	/// <param name="typeOnSsSprite">Type on ss sprite.</param>
	public static CharacterPartOnSsSpriteType Type2TypeOnSsSprite(CharacterPartType typeOnSsSprite) {

		// This is the reverse of TypeOnSsSprite2Type. Despite its name, the parameter holds a
		// CharacterPartType, and the result is the layer type used for the LAYER_NAMES lookup.
		switch(typeOnSsSprite) {

		// Each paired case here mirrors one case of TypeOnSsSprite2Type, so any new part type
		// needs a case in both switches to survive a round trip.
		case CharacterPartType.EarOrHatFront: return CharacterPartOnSsSpriteType.EarOrHatFront;
		case CharacterPartType.EarOrHatBack:  return CharacterPartOnSsSpriteType.EarOrHatBack;

		case CharacterPartType.SleeveFront: return CharacterPartOnSsSpriteType.SleeveFront;
		case CharacterPartType.SleeveBack:  return CharacterPartOnSsSpriteType.SleeveBack;

		case CharacterPartType.ShirtFront: return CharacterPartOnSsSpriteType.ShirtFront;
		case CharacterPartType.ShirtBack:  return CharacterPartOnSsSpriteType.ShirtBack;

		case CharacterPartType.Pants: return CharacterPartOnSsSpriteType.Pants;

		case CharacterPartType.BottomFront: return CharacterPartOnSsSpriteType.BottomFront;
		case CharacterPartType.BottomBack:  return CharacterPartOnSsSpriteType.BottomBack;

		case CharacterPartType.Item:    return CharacterPartOnSsSpriteType.Item;
		case CharacterPartType.Reserve: return CharacterPartOnSsSpriteType.Reserve;

		case CharacterPartType.ShoesFront: return CharacterPartOnSsSpriteType.ShoesFront;
		case CharacterPartType.ShoesBack:  return CharacterPartOnSsSpriteType.ShoesBack;

		case CharacterPartType.Mask: return CharacterPartOnSsSpriteType.Mask;
		case CharacterPartType.Drop: return CharacterPartOnSsSpriteType.Drop;

		case CharacterPartType.HandFront: return CharacterPartOnSsSpriteType.HandFront;
		case CharacterPartType.HandBack:  return CharacterPartOnSsSpriteType.HandBack;

		case CharacterPartType.FaceBack: return CharacterPartOnSsSpriteType.FaceBack;

		case CharacterPartType.Head: return CharacterPartOnSsSpriteType.Head;

		case CharacterPartType.FootFront: return CharacterPartOnSsSpriteType.FootFront;
		case CharacterPartType.FootBack:  return CharacterPartOnSsSpriteType.FootBack;

		case CharacterPartType.LegFront: return CharacterPartOnSsSpriteType.LegFront;
		case CharacterPartType.LegBack:  return CharacterPartOnSsSpriteType.LegBack;

		case CharacterPartType.Body: return CharacterPartOnSsSpriteType.Body;
		case CharacterPartType.Tail: return CharacterPartOnSsSpriteType.Tail;

		// Several part types map onto one layer. Here the conversion is exact and needs no
		// warning: both face variants draw on the "0005_face_f" layer.
		case CharacterPartType.FaceFront:
		case CharacterPartType.FaceFrontSad:
			return CharacterPartOnSsSpriteType.FaceFront;

		// The open and closed front eye states share the EyeFront layer, so swapping eye state
		// changes the image drawn on the same layer.
		case CharacterPartType.EyeFrontOpened:
		case CharacterPartType.EyeFrontClosed:
			return CharacterPartOnSsSpriteType.EyeFront;

		// The back eye states share the EyeBack layer in the same way as the front eyes.
		case CharacterPartType.EyeBackOpened:
		case CharacterPartType.EyeBackClosed:
			return CharacterPartOnSsSpriteType.EyeBack;

		// This covers CharacterPartType.None and any unmapped value. The None returned here has no
		// LAYER_NAMES entry, so GetPartName then gives null for the name.
		default:
			SE9Logger.LogWarning("unknown type: " + typeOnSsSprite);
			return CharacterPartOnSsSpriteType.None;
		}
	}
}
