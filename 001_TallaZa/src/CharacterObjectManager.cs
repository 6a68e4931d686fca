using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// 街に出ているキャラクター (住人と NPC) のゲームオブジェクトと、そのデータ (ICharacter) の対応を管理する。
/// オブジェクトは residentPrefab / npcPrefabs から作り、LSGameManager.characters の下に置く。
/// </summary>
public class CharacterObjectManager : SE9Singleton<CharacterObjectManager>
{
	/// <summary>
	/// キャラクターの位置 (FindCharactersBetweenPosition の結果)。
	/// </summary>
	public class CharacterPositionEntry
	{
		public CharacterPositionEntry(Lane lane)
		{
			Lane = lane;
		}

		/// <summary>いるレーン</summary>
		public Lane Lane { get; private set; }
	}

	/// <summary>住人のプレハブ</summary>
	public GameObject residentPrefab;
	/// <summary>NPC のプレハブ。プレハブの名前は characters_id の名前 (Jheon など)</summary>
	public GameObject[] npcPrefabs;
	/// <summary>キャラクターから浮かぶコインのプレハブ</summary>
	public GameObject floatingCoinPrefab;
	/// <summary>乗り物の乗客のプレハブ</summary>
	public GameObject vehiclePassengerPrefab;
	/// <summary>住人アイコンのプール</summary>
	public SE9GenericObjectPool<GameObject> residentIconPool;
	/// <summary>住人アイコンのプレハブ (UISprite とコライダーを持つ)。プールが IconsContainer の下に作る</summary>
	public GameObject residentIconPrefab;

	// The objects are keyed by reference: two objects never share a model entry.
	readonly Dictionary<GameObject, ICharacter> models = new Dictionary<GameObject, ICharacter>(new ReferenceEqualityComparer<GameObject>());

	/// <summary>
	/// 起動時に呼ぶ。前の街のオブジェクトの記録を捨てる。
	/// </summary>
	public void Initialize()
	{
		models.Clear();
		// Icons are made when first needed, over the town on the icons' camera, and wait hidden in the pool.
		residentIconPool = new SE9GenericObjectPool<GameObject> {
			CreateLogic = () => NGUITools.AddChild(LSTaggedObjectCache.Instance.Get(TagUtil.IconsContainer), residentIconPrefab),
			SaveLogic = icon => { icon.SetActive(false); return icon; },
		};
	}

	/// <summary>
	/// 今のシーンに住む住人と、住人のように街を歩く NPC を街に出し、ほかのシーンの住人や街にいなくなった住人を消す。
	/// </summary>
	public void PutResidentsInScene()
	{
		var scene = LSGameManager.CurrentScene;
		var residents = LSGameManager.GameContext.ActiveStreet.PlayerCharacters
			.Where(x => x.Home != null && x.Home.SceneId == scene)
			.ToList();

		// An animal of the town (from Owlmina on) is only in the scene it lives in.
		System.Func<Character, bool> livesElsewhere = c => c.CharacterId >= characters_id.Owlmina && c.LivingSceneId != scene;
		foreach (var pair in models.ToList()) {
			var resident = pair.Value as PlayerCharacter;
			var animal = pair.Value as Character;
			if ((resident != null && !residents.Contains(resident)) || (animal != null && livesElsewhere(animal))) {
				Remove(pair.Key);
				Destroy(pair.Key);
			}
		}

		foreach (var resident in residents) {
			GetOrGenerate(resident);
		}

		// The NPCs who stroll the town as its residents do (their prefab's ResidentLikeNpcController) are in every scene, an animal in its own.
		foreach (var prefab in (npcPrefabs ?? new GameObject[0]).Where(x => x != null && x.GetComponent<ResidentLikeNpcController>() != null)) {
			var characterId = (characters_id)System.Enum.Parse(typeof(characters_id), prefab.name);
			Character animal = LSGameManager.GameContext.Characters.Get(characterId);
			if (animal != null ? !livesElsewhere(animal) : characterId < characters_id.Owlmina) {
				GetOrGenerate(characterId);
			}
		}
	}

	/// <summary>
	/// 住人のオブジェクトを返す。まだなければ作る。
	/// </summary>
	public GameObject GetOrGenerate(PlayerCharacter resident)
	{
		return Get(resident) ?? Generate(residentPrefab, resident);
	}

	/// <summary>
	/// NPC のオブジェクトを返す。まだなければ作る。NPC のデータかプレハブがなければ null。
	/// </summary>
	public GameObject GetOrGenerate(characters_id characterId)
	{
		var existing = Get(characterId);
		if (existing != null) {
			return existing;
		}
		Character character = LSGameManager.GameContext.Characters.Get(characterId);
		string prefabName = characterId.ToString();
		GameObject prefab = npcPrefabs == null ? null : npcPrefabs.FirstOrDefault(x => x != null && x.name == prefabName);
		if (character == null || prefab == null) {
			Debug.LogWarning("no character or prefab for " + characterId);
			return null;
		}
		return Generate(prefab, character);
	}

	/// <summary>
	/// キャラクターのオブジェクトを返す。街に出ていなければ null。
	/// NPC (Character と、NPC が住人になった PlayerUniqueCharacterTableItem) は characters_id で探す。
	/// </summary>
	public GameObject Get(ICharacter character)
	{
		if (character == null) {
			return null;
		}
		var npc = character as INpc;
		if (npc != null) {
			return Get(npc.CharacterId);
		}
		return models.Where(x => character.Equals(x.Value)).Select(x => x.Key).FirstOrDefault();
	}

	/// <summary>
	/// NPC のオブジェクトを返す。街に出ていなければ null。
	/// </summary>
	public GameObject Get(characters_id characterId)
	{
		return models.Where(x => x.Value is INpc && ((INpc)x.Value).CharacterId == characterId)
			.Select(x => x.Key).FirstOrDefault();
	}

	/// <summary>
	/// オブジェクトのキャラクターのデータを返す。キャラクターのオブジェクトでなければ null。
	/// </summary>
	public ICharacter GetModel(GameObject characterObject)
	{
		ICharacter model;
		if (characterObject == null || !models.TryGetValue(characterObject, out model)) {
			return null;
		}
		return model;
	}

	/// <summary>
	/// オブジェクトのキャラクターのデータを T として返す。T でなければ null。
	/// </summary>
	public T GetModel<T>(GameObject characterObject) where T : class, ICharacter
	{
		return GetModel(characterObject) as T;
	}

	/// <summary>街に出ているすべてのキャラクターのオブジェクト</summary>
	public IEnumerable<GameObject> GetAll()
	{
		return models.Keys.ToList();
	}

	/// <summary>街に出ているすべての住人のオブジェクト</summary>
	public IEnumerable<GameObject> GetAllPlayerCharacterGameObjects()
	{
		return models.Where(x => x.Value is PlayerCharacter).Select(x => x.Key).ToList();
	}

	/// <summary>
	/// 区画 minSection から maxSection の間にいるキャラクター。
	/// </summary>
	public IEnumerable<CharacterPositionEntry> FindCharactersBetweenPosition(float minSection, float maxSection)
	{
		var result = new List<CharacterPositionEntry>();
		foreach (var characterObject in models.Keys) {
			float section = LSMoveObjectUtil.CalcSectionNumberOf(characterObject);
			if (minSection <= section && section <= maxSection) {
				result.Add(new CharacterPositionEntry(LSMoveObjectUtil.CalcLaneOf(characterObject)));
			}
		}
		return result;
	}

	/// <summary>
	/// オブジェクトの記録を消す (オブジェクトが壊れたときに CharacterObjectCore が呼ぶ)。
	/// </summary>
	public void Remove(GameObject characterObject)
	{
		models.Remove(characterObject);
	}

	/// <summary>
	/// NPC がステータスを持つ (住人として暮らす) キャラクターか。
	/// </summary>
	public static bool IsNpcWithStatus(characters_id characterId)
	{
		Character character = LSGameManager.GameContext.Characters.Get(characterId);
		return character != null && character.Status != 0;
	}

	GameObject Generate(GameObject prefab, ICharacter model)
	{
		if (prefab == null) {
			Debug.LogWarning("no prefab for " + model.Name);
			return null;
		}

		// The copy is made inactive and registered before it wakes, so components can read their
		// model in Awake.
		bool prefabActive = prefab.activeSelf;
		prefab.SetActive(false);
		var characterObject = NGUITools.AddChild(LSGameManager.Instance.characters, prefab);
		prefab.SetActive(prefabActive);
		characterObject.name = prefab.name;
		models[characterObject] = model;
		SE9UnityTools.GetOrAddComponent<CharacterObjectCore>(characterObject);

		characterObject.SetActive(prefabActive);
		return characterObject;
	}
}
