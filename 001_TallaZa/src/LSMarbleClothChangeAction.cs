/*
 * A marble-consuming action that dresses a character in a list of clothes. The target is either a
 * regular player character or an NPC custom part, chosen by isUniqueCharacterClothChange. The
 * public constructors reduce objects to ids. The dictionary constructor reads the same three keys
 * that GetDataDictionary writes. ExecuteAction looks the ids up in the context only when it runs.
 * If any cloth or the target is missing, nothing is applied.
 */
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;
using UnityEngine;

/// <summary>
/// 服チェンジ
/// </summary>
public class LSMarbleClothChangeAction : LSMarbleRemoveAction
{
	/// <summary>
	/// 服チェンジのアイテムタイプコード
	/// </summary>
	public new const string ITEM_TYPE_CODE = "dreamgarden_coin_009";
	/// <summary>
	/// These keys are shared by the dictionary constructor and GetDataDictionary, so changing one
	/// breaks data already stored under the old key.
	/// </summary>
	private const string DATA_KEY_IS_UNIQUE_CHARACTER_CLOTH_CHANGE = "isUniqueCharacterClothChange";
    private const string DATA_KEY_CLOTH_IDS = "clothIds";
	private const string DATA_KEY_TARGET_PLAYER_CHARACTER_ID = "targetPlayerCharacterId";
	
	/// <summary>
	/// ユニークな見た目のキャラクターへの着替えかどうか
	/// </summary>
	private bool isUniqueCharacterClothChange;

	/// <summary>
	/// NPCのカスタム用かどうか
	/// </summary>
	private bool isNpcCustom;

	/// <summary>
	/// 着ている服
	/// </summary>
	private int[] clothIds;

	/// <summary>
	/// 着せ替え対象のキャラクター
	/// </summary>
	private int targetPlayerCharacterId;

	/// <summary>
	/// 服IDが指定されたインスタンスを初期化する。
	/// </summary>
	/// <param name="context">コンテキスト</param>
	/// <param name="marbleAmount">消費する数</param>
	/// <param name="isUniqueCharacterClothChange">ユニークなキャラクターへの服チェンジ</param>
	/// <param name="clothIds">着る服のID列（null可）</param>
	/// <param name="targetPlayerCharacterId">着せ替えるキャラクターのプレイヤーキャラクターID</param>
	private LSMarbleClothChangeAction(
		GameContext context,
		int marbleAmount,
		bool isUniqueCharacterClothChange,
		IEnumerable<int> clothIds,
		int targetPlayerCharacterId
	) : 
		base(
			context,
			LSMarbleActionType.ClothChange,
			marbleAmount,
			ITEM_TYPE_CODE
		)
	{
		this.isUniqueCharacterClothChange = isUniqueCharacterClothChange;
		// A null sequence becomes an empty array. ToArray takes a snapshot, so later changes to
		// the caller's sequence have no effect.
		this.clothIds = clothIds != null
			? clothIds.ToArray()
			: new int[0];
		this.targetPlayerCharacterId = targetPlayerCharacterId;
	}

	/// <summary>
	/// 服が指定されたインスタンスを初期化する。
	/// </summary>
	/// <param name="context">コンテキスト</param>
	/// <param name="marbleAmount">消費する数</param>
	/// <param name="clothes">着る服の列</param>
	/// <param name="targetPlayerCharacter">着せ替えるプレイヤーキャラクター</param>
	public LSMarbleClothChangeAction(
		GameContext context,
		int marbleAmount,
		IEnumerable<Cloth> clothes,
		PlayerCharacter targetPlayerCharacter
	) : this(
		context, marbleAmount, false,
		clothes.Compact().Select(x => x.Id).ToArray(),
		targetPlayerCharacter.Id
	) { }

	/// <summary>
	/// 服が指定されたインスタンスを初期化する。
	/// </summary>
	/// <param name="context">コンテキスト</param>
	/// <param name="marbleAmount">消費する数</param>
	/// <param name="clothes">着る服の列</param>
	/// <param name="targetPlayerCharacter">着せ替えるNPCカスタムパーツ</param>
	public LSMarbleClothChangeAction(
		GameContext context,
		int marbleAmount,
		IEnumerable<NpcClothChange> clothes,
		PlayerNpcCustomPart targetPlayerCharacter
	) : this(
		context, marbleAmount, true,
		clothes.Compact().Select(x => x.Id).ToArray(),
		targetPlayerCharacter.Id
	) { }

	public LSMarbleClothChangeAction(GameContext context, Dictionary<string, object> data)
		: base(context, data) {
        // Ids arrive as a list of objects. Only elements that are long are kept and cast to int,
        // so [3L, "x", 5L] becomes {3, 5}. A missing list yields no clothes.
        var clothIds = LSMarbleAction.GetSafely<List<object>>(data, DATA_KEY_CLOTH_IDS);
        if (clothIds != null)
        {
            this.clothIds = clothIds.OfType<long>().Select(x => (int)x).ToArray();
        }
        else
        {
            this.clothIds = new int[0];
        }
		this.targetPlayerCharacterId = (int)LSMarbleAction.GetSafely<long>(
			data, DATA_KEY_TARGET_PLAYER_CHARACTER_ID);
		this.isUniqueCharacterClothChange = LSMarbleAction.GetSafely<bool>(
			data, DATA_KEY_IS_UNIQUE_CHARACTER_CLOTH_CHANGE);
	}

	/// <summary>
	/// アクション固有の実行処理。
	/// </summary>
	protected override void ExecuteAction()
	{
		IEnumerable<IClothChangeUnit> clothes;
		IClothChangeTarget targetPlayerCharacter;
		if (this.isUniqueCharacterClothChange)
		{
			// Select is lazy, so the lookups run once for the null check and again in the foreach.
			clothes = this.clothIds.Select(clothId => base.Context.NpcClothChanges.Get(clothId))
				.Cast<IClothChangeUnit>();
			targetPlayerCharacter = base.Context.Street
				.PlayerNpcCustomParts.Get(this.targetPlayerCharacterId);
		}
		else
		{
			clothes = this.clothIds.Select(clothId => base.Context.Clothes.Get(clothId))
				.Cast<IClothChangeUnit>();
			targetPlayerCharacter = base.Context.Street
				.PlayerCharacters.Get(this.targetPlayerCharacterId);
		}

		// The null check runs before anything is dressed, so one unknown id or a missing target
		// cancels the whole change rather than applying part of it.
		if (clothes.Any(x => x == null) || targetPlayerCharacter == null)
		{
			Debug.LogWarning(
				string.Format(
					"cloth/targetPlayerCharacter is null(clothId={0}, targetPlayerCharacterId={1})",
					string.Join(",", this.clothIds.Select(x => x.ToString()).ToArray()),
					this.targetPlayerCharacterId
				)
			);
			return;
		}

		foreach (var cloth in clothes)
		{
			// Clothes are applied in id order, so a later cloth can override an earlier one if
			// DressIn replaces by slot.
			targetPlayerCharacter.DressIn(cloth);
		}
	}

	/// <summary>
	/// メッセージの引数用辞書データを取得する。
	/// </summary>
	/// <returns>データ辞書</returns>
	public override Dictionary<string, object> GetDataDictionary()
	{
		Dictionary<string, object> result = base.GetDataDictionary();
		
		// Written after the base entries, so these keys overwrite any base value with the same
		// name.
		result[DATA_KEY_CLOTH_IDS] = this.clothIds;
		result[DATA_KEY_TARGET_PLAYER_CHARACTER_ID] = this.targetPlayerCharacterId;
		result[DATA_KEY_IS_UNIQUE_CHARACTER_CLOTH_CHANGE] = this.isUniqueCharacterClothChange;
		
		return result;
	}
}
