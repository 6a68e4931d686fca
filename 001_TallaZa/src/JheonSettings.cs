/*
 * Holds one row of the jheon_settings table as a plain object and exposes its settings. The two
 * probability fields are stored as percentages and read back as fractions clamped to 0..1. The
 * three item weights can be fetched by enum value through GetItemCandidateWeight. The Id stays
 * unset until a value is assigned. The nested provider named in the Table attribute hands the data
 * layer a typed getter and setter delegate for each mapped field, chosen by field name.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;
using UnityEngine;

/// <summary>
/// 지혼시스템 설정 데이터
/// </summary>
[Table("jheon_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(JheonSettings.MappedFieldAccessorProvider))]
public class JheonSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	/// <summary>
	/// Nullable so that a row without an Id can be told apart from one with Id 0; IdAssigned reads
	/// this, and Id throws while it is null.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;

	/// <summary>
	/// Holds a percentage (for example 25 for a quarter), not the 0..1 fraction that
	/// AppearanceProbability returns; the same holds for _winItemsProbability.
	/// </summary>
	[Column("appearance_probability")]
	protected float _appearanceProbability;

	[Column("win_items_probability")]
	protected float _winItemsProbability;

	[Column("mission_requirements_weight")]
	protected float _missionRequirementsWeight;

	[Column("mission_building_requirements_weight")]
	protected float _missionBuildingRequirementsWeight;

	[Column("level_up_building_requirements_weight")]
	protected float _levelUpBuildingRequirementsWeight;

	[Column("won_hearts_quantity")]
	protected int _wonHeartsQuantity;
	
	[Column("required_seconds_to_help")]
	protected int _requiredSecondsToHelp;
	
	/// <summary>
	/// Leaves _id null and every number at zero until the fields or properties are set.
	/// </summary>
	public JheonSettings() {}
	/// <summary>
	/// Each member selects one of the three weight properties in GetItemCandidateWeight; adding a
	/// member needs a matching case there.
	/// </summary>
	public enum ItemCandidateType {
		MissionRequriements,
		MissionBuildingRequirements,
		LevelUpBuildingRequirements
	}
	
	[ProtectFromCodeGenerator]
	public float AppearanceProbability {
		get {
			// Converts the stored percentage to a fraction and clamps it: 25 gives 0.25, 150 gives
			// 1, and -10 gives 0.
			return Mathf.Clamp01(_appearanceProbability / 100f);
		}
		set
		{
			// Clamps before scaling, so the stored value stays within 0..100: 0.3 stores 30 and
			// 1.5 stores 100.
			_appearanceProbability = Mathf.Clamp01(value) * 100f;
		}
	}
	
	[ProtectFromCodeGenerator]
	public float WinItemsProbability {
		get {
			return Mathf.Clamp01(_winItemsProbability / 100f);
		}
		set {
			_winItemsProbability = Mathf.Clamp01(value) * 100f;
		}
	}

	/// <summary>
	/// Returns the stored weight for the given type without normalising it against the other two
	/// weights.
	/// </summary>
	public float GetItemCandidateWeight(ItemCandidateType type) {
		switch (type) {
		case ItemCandidateType.MissionRequriements:
			return this.MissionRequirementsWeight;
		case ItemCandidateType.MissionBuildingRequirements:
			return this.MissionBuildingRequirementsWeight;
		case ItemCandidateType.LevelUpBuildingRequirements:
			return this.LevelUpBuildingRequirementsWeight;
		}
		// Reached only for a value outside the declared members, such as an integer cast to the
		// enum; it returns a zero weight instead of throwing.
		Debug.LogWarning("unknown type: " + type);
		return 0;
	}

	#region IHasContext implementation
	/// <summary>
	/// Not a mapped column, so Equals, GetHashCode and ToString ignore it.
	/// </summary>
	public GameContext Context { get; set; }
	#endregion

	#region IIdAssignableEntity implementation
	/// <summary>
	/// Callers that may hold an unsaved row should test IdAssigned first, since reading Id while
	/// _id is null throws InvalidOperationException.
	/// </summary>
	public virtual int Id {
		get {
			if (!this._id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return this._id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return this._id.HasValue; }
	}
	#endregion

	public float MissionRequirementsWeight {
		get {
			return _missionRequirementsWeight;
		}
		set {
			_missionRequirementsWeight = value;
		}
	}

	public float MissionBuildingRequirementsWeight {
		get {
			return _missionBuildingRequirementsWeight;
		}
		set {
			_missionBuildingRequirementsWeight = value;
		}
	}

	public float LevelUpBuildingRequirementsWeight {
		get {
			return _levelUpBuildingRequirementsWeight;
		}
		set {
			_levelUpBuildingRequirementsWeight = value;
		}
	}

	public int WonHeartsQuantity {
		get {
			return _wonHeartsQuantity;
		}
		set {
			_wonHeartsQuantity = value;
		}
	}

	public int RequiredSecondsToHelp {
		get {
			return _requiredSecondsToHelp;
		}
		set {
			_requiredSecondsToHelp = value;
		}
	}

	#region System.Object overrides
	public override bool Equals(object obj) {
		if (obj == null) return false;
		if (object.ReferenceEquals(this, obj)) return true;
		// Requires the exact runtime type, so an instance of a subclass never equals a
		// JheonSettings.
		if (obj.GetType() != typeof(JheonSettings)) return false;
		var other = (JheonSettings) obj;
		// Compares the raw stored values, so probabilities are compared as percentages; two rows
		// that both lack an Id compare equal on that field.
		return
		this._id == other._id &&
		this._appearanceProbability == other._appearanceProbability &&
		this._winItemsProbability == other._winItemsProbability &&
		this._missionRequirementsWeight == other._missionRequirementsWeight &&
		this._missionBuildingRequirementsWeight == other._missionBuildingRequirementsWeight &&
		this._levelUpBuildingRequirementsWeight == other._levelUpBuildingRequirementsWeight &&
		this._wonHeartsQuantity == other._wonHeartsQuantity &&
		this._requiredSecondsToHelp == other._requiredSecondsToHelp;
	}
	
	/// <summary>
	/// XORs the hashes of the same fields that Equals compares, so equal objects hash alike; an
	/// unset _id adds 0.
	/// </summary>
	public override int GetHashCode() {
		return
			this._id.GetHashCode() ^
			this._appearanceProbability.GetHashCode() ^
			this._winItemsProbability.GetHashCode() ^
			this._missionRequirementsWeight.GetHashCode() ^
			this._missionBuildingRequirementsWeight.GetHashCode() ^
			this._levelUpBuildingRequirementsWeight.GetHashCode() ^
			this._wonHeartsQuantity.GetHashCode() ^
			this._requiredSecondsToHelp.GetHashCode();
	}

	/// <summary>
	/// Prints raw field values, so probabilities show as percentages (for example 25, not 0.25).
	/// </summary>
	public override string ToString() {
		return string.Format(
			"[JheonSettings:  _id={0}, _appearanceProbability={1}, _winItemsProbability={2}, " +
			"_missionRequirementsWeight={3}, _missionBuildingRequirementsWeight={4}, " +
			"_levelUpBuildingRequirementsWeight={5}, _wonHeartsQuantity={6}, _requiredSecondsToHelp={7}]",
			this._id, this._appearanceProbability, this._winItemsProbability,
			this._missionRequirementsWeight, this._missionBuildingRequirementsWeight,
			this._levelUpBuildingRequirementsWeight, this._wonHeartsQuantity, this._requiredSecondsToHelp);
	}
	#endregion
	
	#region MappedFieldAccessorProvider
	/// <summary>
	/// Delegates are picked by C# field name, not by column name; a new mapped field needs a case
	/// in both methods, or lookups for it throw NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				case "_id":
					// Boxes the nullable Id, so an unset _id comes back as null.
					return (obj) => ((JheonSettings) obj)._id;
				case "_appearanceProbability":
					return (obj) => ((JheonSettings) obj)._appearanceProbability;
				case "_winItemsProbability":
					return (obj) => ((JheonSettings) obj)._winItemsProbability;
				case "_missionRequirementsWeight":
					return (obj) => ((JheonSettings) obj)._missionRequirementsWeight;
				case "_missionBuildingRequirementsWeight":
					return (obj) => ((JheonSettings) obj)._missionBuildingRequirementsWeight;
				case "_levelUpBuildingRequirementsWeight":
					return (obj) => ((JheonSettings) obj)._levelUpBuildingRequirementsWeight;
				case "_wonHeartsQuantity":
					return (obj) => ((JheonSettings) obj)._wonHeartsQuantity;
				case "_requiredSecondsToHelp":
					return (obj) => ((JheonSettings) obj)._requiredSecondsToHelp;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				case "_id":
					// The unbox cast needs val to be a boxed value of exactly that type; a boxed
					// long or double throws InvalidCastException, and the same applies to the
					// float and int setters below.
					return (obj, val) => ((JheonSettings) obj)._id = (int) val;
				case "_appearanceProbability":
					return (obj, val) => ((JheonSettings) obj)._appearanceProbability = (float) val;
				case "_winItemsProbability":
					return (obj, val) => ((JheonSettings) obj)._winItemsProbability = (float) val;
				case "_missionRequirementsWeight":
					return (obj, val) => ((JheonSettings) obj)._missionRequirementsWeight = (float) val;
				case "_missionBuildingRequirementsWeight":
					return (obj, val) => ((JheonSettings) obj)._missionBuildingRequirementsWeight = (float) val;
				case "_levelUpBuildingRequirementsWeight":
					return (obj, val) => ((JheonSettings) obj)._levelUpBuildingRequirementsWeight = (float) val;
				case "_wonHeartsQuantity":
					return (obj, val) => ((JheonSettings) obj)._wonHeartsQuantity = (int) val;
				case "_requiredSecondsToHelp":
					return (obj, val) => ((JheonSettings) obj)._requiredSecondsToHelp = (int) val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
	#endregion	
}
