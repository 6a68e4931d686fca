/*
 * Holds Item entities, picks the items that can spawn in the character gacha, optionally narrowed
 * to one scene or several, and turns their appearance weights into probabilities. The scene
 * overloads build on the first GetCanPopItems, which filters by pop flag, the player's language
 * and, unless told otherwise, the display condition.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class ItemSet : DbEntitySet<GameContext, Item> {
	#region Constructors
	public ItemSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public ItemSet(GameContext context, IEnumerable<Item> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public ItemSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// IDからアイテムを取得する
	/// </summary>
	public Item Get(items_id id) {
		return Get((int) id);
	}

	/// <summary>
	/// キャラクターガチャスポーン対象のアイテムを取得する
	/// </summary>
	public IEnumerable<Item> GetCanPopItems(bool containsItemThatNotMatchDisplayCondition = false) {
		LSUserLanguage language = Context.Player.Language;
		// Language is read when the method runs, but Where is lazy, so the other conditions are
		// checked only when the result is enumerated.
		return this.Where(x => x.IsCanPopItem && x.IsActiveWithLanguage(language) && (containsItemThatNotMatchDisplayCondition ||x.IsDisplay()));
	}

	/// <summary>
	/// 特定のシーンのキャラクターガチャスポーン対象のアイテムを取得する
	/// </summary>
	public IEnumerable<Item> GetCanPopItems(scenes_id scene, bool containsItemThatNotMatchDisplayCondition = false) {
		return GetCanPopItems(containsItemThatNotMatchDisplayCondition)
				.Where(x => x.FieldItemSceneId.HasValue && x.FieldItemSceneId.Value == (int)scene);
	}

	/// <summary>
	/// 特定のシーン群のキャラクターガチャスポーン対象のアイテムを取得する
	/// </summary>
	public IEnumerable<Item> GetCanPopItems(scenes_id[] scenes, bool containsItemThatNotMatchDisplayCondition = false) {
		return GetCanPopItems(containsItemThatNotMatchDisplayCondition)
				.Where(x => {
					// Items with no scene never match; an empty scenes array gives no items.
					if (!x.FieldItemSceneId.HasValue) return false;
					for (int i = 0; i < scenes.Length; ++i) {
						if ((int)scenes[i] == x.FieldItemSceneId.Value) return true;
					}
					return false;
				});
	}

	/// <summary>
	/// 重み係数に従って、特定のシーンのキャラクターガチャスポーン対象のアイテム（かつ表示条件を満たす）の確率を算出して返します
	/// </summary>
	public Dictionary<Item, float> GetCanPopItemProbabilities(scenes_id scene) {
		return CalculateCanPopItemProbabilities(GetCanPopItems(scene, false));
	}

	/// <summary>
	/// Each weight is divided by the sum of all weights: weights 1 and 3 give 0.25 and 0.75. Every
	/// item must have FieldItemAppearedWeight set, since .Value is read. Keys compare by entity id.
	/// </summary>
	public static Dictionary<Item, float> CalculateCanPopItemProbabilities(IEnumerable<Item> canPopItems) {
		int totalWeight = canPopItems.Sum(x => x.FieldItemAppearedWeight.Value);

		return canPopItems.ToDictionary(x => x, x => (float)x.FieldItemAppearedWeight.Value / (float)totalWeight, new EntityIdEqualityComparer<Item>());
	}
}
