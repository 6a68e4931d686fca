/*
 * Holds one row of the pets table and resolves its references through game data. The public
 * properties wrap the same column fields that the nested accessor provider reads and writes for
 * the table mapper. The tribe lookup, the name and the breeding count read from the Context
 * property, which must be set before they are used. Asset bundle lookups and sound loading go
 * through LSGameManager.GameContext instead. Id throws until a value is assigned, so IdAssigned is
 * the check for an unsaved row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("pets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PetData.MappedFieldAccessorProvider))]
public class PetData : IAssetBundleRequirer, IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	[Column("id"), PrimaryKey]
	protected int? _id;
	
	[Column("language_mask")]
	protected long _languageMask;
	
	[Column("pet_tribe_id")]
	protected int _petTribeId;
	
	[Column("pet_favorite_id")]
	protected int _petFavoriteId;
	
	[Column("pet_state")]
	protected pet_status _petState;
	
	[Column("asset_bundle_id")]
	protected int _assetBundleId;
	
	[Column("until_evolution_seconds")]
	protected int _untilEvolutionSeconds;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;
	
	[Column("sound_asset_bundle_id")]
	protected int? _soundAssetBundleId;
	
	public PetData()
	{
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask {
		get { return new LSLanguageMask(_languageMask); }
		set { _languageMask = value.BitMask; }
	}
	
	public PetTribe MasterPetTribeItem {
		// Returns whatever PetTribes.Get gives for PetTribeId; GetAssetBundleRequirements and
		// GetName both treat null as no tribe.
		get { return this.Context.PetTribes.Get(PetTribeId); }
	}
	
	/// <summary>
	/// An iterator, so nothing is looked up until it is enumerated. It yields the sprite bundle,
	/// then the sound bundle when SoundAssetBundleId is set, then each bundle the tribe requires,
	/// and skips any lookup that returns null; no duplicate check is made here.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		AssetBundleData spriteAB = LSGameManager.GameContext.AssetBundleData.Get(AssetBundleId);
		if(spriteAB != null) yield return spriteAB;

		if(SoundAssetBundleId != null) {
			AssetBundleData soundAB = LSGameManager.GameContext.AssetBundleData.Get(SoundAssetBundleId.Value);
			if(soundAB != null) yield return soundAB;
		}

		var tribe = MasterPetTribeItem;
		if(tribe != null) {
			foreach(var r in tribe.GetAssetBundleRequirements()) {
				yield return r;
			}
		}
 	}

	/// <summary>
	/// Counts the street's player pet entries that point at this pet and are walking in the street
	/// or staying in the hotel. Example: three entries with this Id in states WalkInStreet, Hotel
	/// and any other state give 2.
	/// </summary>
	public int GetBreedingNum()
	{
		var pets = Context.Street.PlayerPets;
		int c = 0;
		foreach(var player in pets) {
			// The null test comes first, so Id, which throws when unassigned, is read only for
			// entries that carry a pet id.
			if(player.PetId != null && player.PetId == Id) {
				if(player.Status == pet_status.WalkInStreet || player.Status == pet_status.Hotel) {
					c++;
				}
			}
		}
		return c;
	}

	/// <summary>
	/// Returns the tribe's name, or null when PetTribeId matches no tribe.
	/// </summary>
	public string GetName()
	{
		var tribe = Context.PetTribes.Get(PetTribeId);
		if(tribe != null) {
			return tribe.Name;
		}
		return null;
	}

	/// <summary>
	/// Returns false in three cases: no sound bundle id (plain log), no bundle row for that id
	/// (warning), or LoadSmartRef or LoadMainSoundEffectContainer failing (warning).
	/// </summary>
	public bool LoadSEContainer(PetCrySoundSource seSource)
	{
		if(SoundAssetBundleId == null) {
			Debug.Log("this pet has no sound effects.");
			return false;
		}

		var seab = LSGameManager.GameContext.AssetBundleData.Get(SoundAssetBundleId.Value);
		if(seab == null) {
			Debug.LogWarning($@"AssetBundle data with id {SoundAssetBundleId.Value} not found.");
			return false;
		}
		var smartRef = seab.LoadSmartRef();
		if(smartRef != null && smartRef.LoadMainSoundEffectContainer(seSource)) {
			return true;
		}

		Debug.LogWarning($@"Failed to load pet sound asset bundle.");
		return false;
	}

	/// <summary>
	/// Same lookup steps as the overload above, but passes checkReferenceFunc to LoadMain and
	/// returns the container, or null where that overload returns false.
	/// </summary>
	public LSAssetBundleSoundContainer LoadSEContainer(Func<LSAssetBundleSoundContainer, bool> checkReferenceFunc)
	{
		if(SoundAssetBundleId == null) {
			Debug.Log("this pet has no sound effects.");
			return null;
		}

		var seab = LSGameManager.GameContext.AssetBundleData.Get(SoundAssetBundleId.Value);
		if(seab == null) {
			Debug.LogWarning($@"AssetBundle data with id {SoundAssetBundleId.Value} not found.");
			return null;
		}
		var smartRef = seab.LoadSmartRef();
		LSAssetBundleSoundContainer container = null;
		// The assignment inside the condition keeps the loaded container so it is returned without
		// a second load.
		if(smartRef != null && (container = smartRef.LoadMain<LSAssetBundleSoundContainer>(checkReferenceFunc)) != null) {
			return container;
		}

		Debug.LogWarning($@"Failed to load pet sound asset bundle.");
		return null;
	}

	public GameContext Context { get; set; }

	/// <summary>
	/// Throws InvalidOperationException while no id has been assigned; check IdAssigned first.
	/// </summary>
	public virtual int Id {
		get {
			if(!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public int PetTribeId {
		get { return _petTribeId; }
		set { _petTribeId = value; }
	}

	public int PetFavoriteId {
		get { return _petFavoriteId; }
		set { _petFavoriteId = value; }
	}

	public pet_status PetState {
		get { return _petState; }
		set { _petState = value; }
	}

	public int AssetBundleId {
		get { return _assetBundleId; }
		set { _assetBundleId = value; }
	}

	public int UntilEvolutionSeconds {
		get { return _untilEvolutionSeconds; }
		set { _untilEvolutionSeconds = value; }
	}

	public DateTime? Created {
		get { return _created; }
		set { _created = value; }
	}

	public DateTime? Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	public int? SoundAssetBundleId {
		get { return _soundAssetBundleId; }
		set { _soundAssetBundleId = value; }
	}

	/// <summary>
	/// Requires the exact type PetData, so an instance of a subclass never equals a PetData even
	/// with equal fields; all ten mapped fields must match.
	/// </summary>
	public override bool Equals(object obj)
	{
		if(obj == null) return false;
		if(ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(PetData)) return false;
		var other = (PetData)obj;
		return _id == other._id
			&& _languageMask == other._languageMask
			&& _petTribeId == other._petTribeId
			&& _petFavoriteId == other._petFavoriteId
			&& _petState == other._petState
			&& _assetBundleId == other._assetBundleId
			&& _untilEvolutionSeconds == other._untilEvolutionSeconds
			&& _created == other._created
			&& _modified == other._modified
			&& _soundAssetBundleId == other._soundAssetBundleId;
	}

	/// <summary>
	/// XOR of the same fields Equals compares, so equal objects hash alike; nullable fields without
	/// a value hash as 0.
	/// </summary>
	public override int GetHashCode()
	{
		return _id.GetHashCode()
			^ _languageMask.GetHashCode()
			^ _petTribeId.GetHashCode()
			^ _petFavoriteId.GetHashCode()
			^ _petState.GetHashCode()
			^ _assetBundleId.GetHashCode()
			^ _untilEvolutionSeconds.GetHashCode()
			^ _created.GetHashCode()
			^ _modified.GetHashCode()
			^ _soundAssetBundleId.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PetData:  _id={0}, _languageMask={1}, _petTribeId={2}, _petFavoriteId={3}, _petState={4}, _assetBundleId={5}, _untilEvolutionSeconds={6}, _created={7}, _modified={8}, _soundAssetBundleId={9}]",
			_id, _languageMask, _petTribeId, _petFavoriteId, _petState, _assetBundleId, _untilEvolutionSeconds, _created, _modified, _soundAssetBundleId);
	}

	/// <summary>
	/// Hands the table mapper one getter and one setter delegate per mapped field, keyed by field
	/// name; a new column field needs a case in both switches, or these throw
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider()
		{
		}

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
			case "_id": return obj => ((PetData)obj)._id;
			case "_languageMask": return obj => ((PetData)obj)._languageMask;
			case "_petTribeId": return obj => ((PetData)obj)._petTribeId;
			case "_petFavoriteId": return obj => ((PetData)obj)._petFavoriteId;
			case "_petState": return obj => ((PetData)obj)._petState;
			case "_assetBundleId": return obj => ((PetData)obj)._assetBundleId;
			case "_untilEvolutionSeconds": return obj => ((PetData)obj)._untilEvolutionSeconds;
			case "_created": return obj => ((PetData)obj)._created;
			case "_modified": return obj => ((PetData)obj)._modified;
			case "_soundAssetBundleId": return obj => ((PetData)obj)._soundAssetBundleId;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
			case "_id": return (obj, val) => ((PetData)obj)._id = (int)val;
			case "_languageMask": return (obj, val) => ((PetData)obj)._languageMask = (long)val;
			case "_petTribeId": return (obj, val) => ((PetData)obj)._petTribeId = (int)val;
			case "_petFavoriteId": return (obj, val) => ((PetData)obj)._petFavoriteId = (int)val;
			// The stored value is unboxed as int and then converted to the enum.
			case "_petState": return (obj, val) => ((PetData)obj)._petState = (pet_status)(int)val;
			case "_assetBundleId": return (obj, val) => ((PetData)obj)._assetBundleId = (int)val;
			case "_untilEvolutionSeconds": return (obj, val) => ((PetData)obj)._untilEvolutionSeconds = (int)val;
			case "_created": return (obj, val) => ((PetData)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((PetData)obj)._modified = (DateTime?)val;
			case "_soundAssetBundleId": return (obj, val) => ((PetData)obj)._soundAssetBundleId = (int?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
