/*
 * Represents one row of the player_pets table as a mutable entity. Nineteen [Column] fields hold
 * the stored values, and the public properties wrap them and raise PropertyChanged only when a
 * value really changes. The nested accessor provider lets the data layer read and write those
 * fields directly. Derived properties turn the stored status, ids and parameter levels into game
 * answers such as the current form, whether evolution is possible and whether the pet is out
 * visiting. Master data, personality and visit lookups all go through Context, so Context must be
 * set before any of them is read.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Debug = UnityEngine.Debug;

/// <summary>
/// The provider type named here is the nested MappedFieldAccessorProvider, which supplies the read
/// and write delegates for the mapped fields below.
/// </summary>
[Table("player_pets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerPet.MappedFieldAccessorProvider))]
public class PlayerPet : IAssetBundleRequirer, INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>
	/// Nullable so an entity can exist before its key is known; Id throws until this holds a value,
	/// and IdAssigned reports whether it does.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;

	[Column("name")]
	protected string _name;

	[Column("experience_value1")]
	protected int _experienceValue1;

	[Column("experience_value2")]
	protected int _experienceValue2;

	[Column("experience_value3")]
	protected int _experienceValue3;

	[Column("experience_value4")]
	protected int _experienceValue4;

	[Column("parameter_level1")]
	protected int _parameterLevel1;

	[Column("parameter_level2")]
	protected int _parameterLevel2;

	[Column("parameter_level3")]
	protected int _parameterLevel3;

	[Column("parameter_level4")]
	protected int _parameterLevel4;

	[Column("pet_event_id")]
	protected int? _petEventId;

	[Column("egg_id")]
	protected int? _eggId;

	[Column("larva_id")]
	protected int? _larvaId;

	[Column("pet_id")]
	protected int? _petId;

	[Column("last_rise_action_datetime")]
	protected DateTime? _lastRiseActionDatetime;

	/// <summary>
	/// Read by CurrentForm and IsOnPlayerStreet, which both throw for any value outside the cases
	/// they list.
	/// </summary>
	[Column("status")]
	protected pet_status _status;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;

	[Column("pet_personality_id")]
	protected int _petPersonalityId;

	/// <summary>
	/// Leaves every field at its default, so Id is unassigned and Context is null until the caller
	/// or the data layer fills them.
	/// </summary>
	public PlayerPet()
	{
	}

	#region INotifyPropertyChanged

	public event PropertyChangedEventHandler PropertyChanged;

	#endregion

	#region Custom partial class implementation.

	/// <summary>
	/// 進化できるかどうかを返します
	/// </summary>
	public bool EvolutionPossible {
		get {
			// True only when all four levels are at least 1; a single level at 0 or below blocks
			// evolution.
			return 
				this.ParameterLevel1 >= 1 &&
				this.ParameterLevel2 >= 1 &&
				this.ParameterLevel3 >= 1 &&
				this.ParameterLevel4 >= 1;
		}
	}

	/// <summary>
	/// パラメータレベルから生成されるパターンコードを返します。
	/// 比較に使います。
	/// </summary>
	public int ParameterPatternId {
		get {
			// Packs the four levels as decimal digits, e.g. levels 1, 2, 0, 3 give 1000 + 200 + 0
			// + 3 = 1203. Codes stay distinct only while each level lies in 0 to 9: levels 0, 0,
			// 1, 0 and 0, 0, 0, 10 both give 10.
			return
				this.ParameterLevel1 * 1000 +
				this.ParameterLevel2 * 100 +
				this.ParameterLevel3 * 10 +
				this.ParameterLevel4;
		}
	}

	/// <summary>
	/// 性格IDに合致する<see cref="PetPersonality"/>を返します。
	/// </summary>
	/// <returns>性格情報</returns>
	public PetPersonality PetPersonalityItem {
		get {
			// Looks the personality up again on every read, with no caching, and needs Context
			// set.
			return this.Context.PetPersonalities.Get(this.PetPersonalityId);
		}
	}

	/// <summary>
	/// 所持ペットの現在姿を返します。
	/// </summary>
	public PetForm CurrentForm {
		get {
			// Evolving statuses count as the form the pet is evolving from, e.g. EvolveForLarva
			// still reports Egg until Status moves to Larva.
			switch (this.Status) {
			case pet_status.Egg:
			case pet_status.EvolveForLarva:
			case pet_status.EvolveWaitingForLarva:
				return PetForm.Egg;
				
			case pet_status.Larva:
			case pet_status.EvolveForPet:
			case pet_status.EvolveWaitingForPet:
				return PetForm.Larva;

			// Hotel counts as adult here, although IsOnPlayerStreet treats it as off the street.
			case pet_status.WalkInStreet:
			case pet_status.Hotel:
				return PetForm.Adult;
				
			case pet_status.None:
				return PetForm.None;
				
			default:
				throw new InvalidOperationException("Unknown status: " + this.Status);
			}
		}
	}

	/// <summary>
	/// 現在の姿に関連したペットマスターデータを返します。
	/// 返るのは、卵、幼体、成体の内のひとつです。
	/// </summary>
	public PetData CurrentFormMasterData {
		get {
			// The form alone picks which stored id is resolved, so a pet in an egg status returns
			// egg data even when LarvaId or PetId is already set.
			switch (this.CurrentForm) {
			case PetForm.Egg:
				return this.EggMasterData;
				
			case PetForm.Larva:
				return this.LarvaMasterData;
				
			case PetForm.Adult:
				return this.AdultMasterData;

			// This switch returns null for Undecidable, and also for None, which CurrentForm
			// returns for the None status.
			case PetForm.None:
				return null;

			case PetForm.Undecidable:
				Debug.Log("Current form is undecidable.");
				return null;

			default:
				throw new InvalidOperationException("Unknown form: " + this.CurrentForm);
			}
		}
	}

	/// <summary>
	/// 卵のペットマスターデータを返します。
	/// </summary>
	public PetData EggMasterData {
		get {
			// A null EggId gives null without touching Context; otherwise whatever the lookup
			// yields is returned unchecked.
			if (this.EggId.HasValue) {
				return this.Context.PetData.Get(this.EggId.Value);
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// 幼体のペットマスターデータを返します。
	/// </summary>
	public PetData LarvaMasterData {
		get {
			// Same pattern as EggMasterData, keyed by LarvaId.
			if (this.LarvaId.HasValue) {
				return this.Context.PetData.Get(this.LarvaId.Value);
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// 成体のペットマスターデータを返します。
	/// </summary>
	public PetData AdultMasterData {
		get {
			// Same pattern again, keyed by PetId, the adult form's id.
			if (this.PetId.HasValue) {
				return this.Context.PetData.Get(this.PetId.Value);
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// True when the visit record for the context street belongs to this pet and the pet counts as
	/// away. That covers a lost pet not yet on its lost-return path, a returning pet that is lost
	/// and not on that path, and a visit with no return flagged at all.
	/// </summary>
	public bool IsGoOut {
		get
		{
			var visit = this.Context.PlayerPetVisits.GetOwnedByContextStreet(true);
			// Id is read only after a visit is found, so an unassigned id throws here instead of
			// giving false.
			if (visit != null && (visit.PlayerPetId == this.Id))
			{
				// If AlreadyLost is set but ToLostReturnHome is also set, control falls through to
				// the ToReturnHome test instead of returning false at once.
				if (visit.AlreadyLost && !visit.ToLostReturnHome)
				{
					return true;
				}
				else if (visit.ToReturnHome)
				{
					if (visit.IsLost && !visit.ToLostReturnHome)
					{
						return true;
					}
				}
				else
				{
					// A visit owned by this pet with no return flag means the pet is still out.
					return true;
				}
			}

			// No visit, or a visit for another pet, means the pet is at home.
			return false;
		}
	}
	
	public bool IsOnPlayerStreet {
		get {
			// Only WalkInStreet counts. Hotel adults and every egg, larva and evolving status are
			// off the street, and an unlisted status throws.
			switch (this.Status) {
			case pet_status.WalkInStreet:
				return true;
				
			case pet_status.None:
			case pet_status.Egg:
			case pet_status.Larva:
			case pet_status.Hotel:
			case pet_status.EvolveForLarva:
			case pet_status.EvolveForPet:
			case pet_status.EvolveWaitingForLarva:
			case pet_status.EvolveWaitingForPet:
				return false;
				
			default:
				throw new InvalidOperationException("Unknown status: " + this.Status);
			}
		}
	}

	/// <summary>
	/// 存在するすべてのフォームのペットマスターデータを返します。
	/// </summary>
	public IEnumerable<PetData> GetAllFormMasterData ()
	{
		// Order is adult, larva, egg, so a caller that takes the first item gets the most
		// developed form that resolves.
		int?[] masterPetIds = new int?[] {
			this.PetId,
			this.LarvaId,
			this.EggId,
		};

		// The body runs lazily through yield, so Context is read only when the sequence is
		// enumerated, and again on every enumeration.
		foreach (var masterPetId in masterPetIds) {
			// Unset ids are skipped, as are lookups that yield null, so the sequence may be empty.
			if (!masterPetId.HasValue) {
				continue;
			}
			
			var masterPet = this.Context.PetData.Get(masterPetId.Value);
			if (masterPet != null) {
				yield return masterPet;
			}	
		}
	}

	public IEnumerable<AssetBundleData> GetAssetBundleRequirements ()
	{
		// The cast requires each PetData to implement IAssetBundleRequirer. Because Cast is lazy,
		// a failing cast surfaces only when the sequence is enumerated.
		var requirers = this.GetAllFormMasterData().Cast<IAssetBundleRequirer>();

		var personality = this.Context.PetPersonalities.Get(this.PetPersonalityId);
		// A missing personality only logs a warning, and the result then covers the form data
		// alone.
		if (personality == null) {
			Debug.LogWarning("Personality data not found.");
		} else {
			requirers = requirers.Concat(new PetPersonality [] { personality });
		}

		return LSAssetBundleUtility.GetAllRequirements(requirers);
	}
	#endregion

    #region Implementation of IHasContext<out IStreetContext>

    /// <summary>
    /// Not a mapped column, so it is not persisted and is left out of Equals, GetHashCode and
    /// ToString. It must be set before any lookup property is used.
    /// </summary>
    public TallaZa.Data.StreetContext Context { get; set; }

    #endregion

    #region Implementation of IIdAssignableEntity

    public virtual int Id
    {
        // Throws InvalidOperationException before a key is assigned; check IdAssigned first when
        // that is possible.
        get { if (!_id.HasValue) throw new System.InvalidOperationException("Id not yet assigned."); return _id.Value; }
        // Unlike the other setters, this one raises no PropertyChanged event.
        set { _id = value; }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    #endregion

	/// <summary>
    /// Gets or sets Name. 
    /// </summary>
    public string Name
    {
        get { return _name; }
		set
        {
            // String == compares contents, so assigning an equal string raises no event, and null
            // replacing null is no change either.
            if (value != _name)
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }

	/// <summary>
    /// Gets or sets ExperienceValue1. 
    /// </summary>
    public int ExperienceValue1
    {
        get { return _experienceValue1; }
		set
        {
            // Every setter below follows this pattern: store and notify only on a real change,
            // passing the property name as a literal that must match the property.
            if (value != _experienceValue1)
            {
                _experienceValue1 = value;
                OnPropertyChanged("ExperienceValue1");
            }
        }
    }

	/// <summary>
    /// Gets or sets ExperienceValue2. 
    /// </summary>
    public int ExperienceValue2
    {
        get { return _experienceValue2; }
		set
        {
            if (value != _experienceValue2)
            {
                _experienceValue2 = value;
                OnPropertyChanged("ExperienceValue2");
            }
        }
    }

	/// <summary>
    /// Gets or sets ExperienceValue3. 
    /// </summary>
    public int ExperienceValue3
    {
        get { return _experienceValue3; }
		set
        {
            if (value != _experienceValue3)
            {
                _experienceValue3 = value;
                OnPropertyChanged("ExperienceValue3");
            }
        }
    }

	/// <summary>
    /// Gets or sets ExperienceValue4. 
    /// </summary>
    public int ExperienceValue4
    {
        get { return _experienceValue4; }
		set
        {
            if (value != _experienceValue4)
            {
                _experienceValue4 = value;
                OnPropertyChanged("ExperienceValue4");
            }
        }
    }

	/// <summary>
    /// Gets or sets ParameterLevel1. 
    /// </summary>
    public int ParameterLevel1
    {
        get { return _parameterLevel1; }
		set
        {
            if (value != _parameterLevel1)
            {
                _parameterLevel1 = value;
                OnPropertyChanged("ParameterLevel1");
            }
        }
    }

	/// <summary>
    /// Gets or sets ParameterLevel2. 
    /// </summary>
    public int ParameterLevel2
    {
        get { return _parameterLevel2; }
		set
        {
            if (value != _parameterLevel2)
            {
                _parameterLevel2 = value;
                OnPropertyChanged("ParameterLevel2");
            }
        }
    }

	/// <summary>
    /// Gets or sets ParameterLevel3. 
    /// </summary>
    public int ParameterLevel3
    {
        get { return _parameterLevel3; }
		set
        {
            if (value != _parameterLevel3)
            {
                _parameterLevel3 = value;
                OnPropertyChanged("ParameterLevel3");
            }
        }
    }

	/// <summary>
    /// Gets or sets ParameterLevel4. 
    /// </summary>
    public int ParameterLevel4
    {
        get { return _parameterLevel4; }
		set
        {
            if (value != _parameterLevel4)
            {
                _parameterLevel4 = value;
                OnPropertyChanged("ParameterLevel4");
            }
        }
    }

	/// <summary>
    /// Gets or sets PetEventId. 
    /// </summary>
    public int? PetEventId
    {
        get { return _petEventId; }
		set
        {
            // Lifted != on nullable ints treats null and a value as different, so clearing the id
            // raises the event.
            if (value != _petEventId)
            {
                _petEventId = value;
                OnPropertyChanged("PetEventId");
            }
        }
    }

	/// <summary>
    /// Gets or sets EggId. 
    /// </summary>
    public int? EggId
    {
        get { return _eggId; }
		set
        {
            if (value != _eggId)
            {
                _eggId = value;
                OnPropertyChanged("EggId");
            }
        }
    }

	/// <summary>
    /// Gets or sets LarvaId. 
    /// </summary>
    public int? LarvaId
    {
        get { return _larvaId; }
		set
        {
            if (value != _larvaId)
            {
                _larvaId = value;
                OnPropertyChanged("LarvaId");
            }
        }
    }

	/// <summary>
    /// Gets or sets PetId. 
    /// </summary>
    public int? PetId
    {
        get { return _petId; }
		set
        {
            if (value != _petId)
            {
                _petId = value;
                OnPropertyChanged("PetId");
            }
        }
    }

	/// <summary>
    /// Gets or sets LastRiseActionDatetime. 
    /// </summary>
    public DateTime? LastRiseActionDatetime
    {
        get { return _lastRiseActionDatetime; }
		set
        {
            if (value != _lastRiseActionDatetime)
            {
                _lastRiseActionDatetime = value;
                OnPropertyChanged("LastRiseActionDatetime");
            }
        }
    }

	/// <summary>
    /// Gets or sets Status. 
    /// </summary>
    public pet_status Status
    {
        get { return _status; }
		set
        {
            if (value != _status)
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
    }

	/// <summary>
    /// Gets or sets Created. 
    /// </summary>
    public DateTime? Created
    {
        get { return _created; }
		set
        {
            if (value != _created)
            {
                _created = value;
                OnPropertyChanged("Created");
            }
        }
    }

	/// <summary>
    /// Gets or sets Modified. 
    /// </summary>
    public DateTime? Modified
    {
        get { return _modified; }
		set
        {
            if (value != _modified)
            {
                _modified = value;
                OnPropertyChanged("Modified");
            }
        }
    }

	/// <summary>
    /// Gets or sets PetPersonalityId. 
    /// </summary>
    public int PetPersonalityId
    {
        get { return _petPersonalityId; }
		set
        {
            if (value != _petPersonalityId)
            {
                _petPersonalityId = value;
                OnPropertyChanged("PetPersonalityId");
            }
        }
    }

    protected void OnPropertyChanged(string propName)
    {
        // Raising is skipped when no handler is subscribed.
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (System.Object.ReferenceEquals(this, obj)) return true;
        // Requires the exact runtime type, so an instance of a subclass never equals a PlayerPet,
        // even with identical fields.
        if (obj.GetType() != typeof(PlayerPet)) return false;

        var _other = (PlayerPet)obj;
        // Compares all nineteen stored fields, including the key and both timestamps, so two rows
        // with the same data but different ids or Modified values are unequal.
        return
				(_id == _other._id) &&
				(_name == _other._name) &&
				(_experienceValue1 == _other._experienceValue1) &&
				(_experienceValue2 == _other._experienceValue2) &&
				(_experienceValue3 == _other._experienceValue3) &&
				(_experienceValue4 == _other._experienceValue4) &&
				(_parameterLevel1 == _other._parameterLevel1) &&
				(_parameterLevel2 == _other._parameterLevel2) &&
				(_parameterLevel3 == _other._parameterLevel3) &&
				(_parameterLevel4 == _other._parameterLevel4) &&
				(_petEventId == _other._petEventId) &&
				(_eggId == _other._eggId) &&
				(_larvaId == _other._larvaId) &&
				(_petId == _other._petId) &&
				(_lastRiseActionDatetime == _other._lastRiseActionDatetime) &&
				(_status == _other._status) &&
				(_created == _other._created) &&
				(_modified == _other._modified) &&
				(_petPersonalityId == _other._petPersonalityId);
    }

    public override int GetHashCode()
    {
        // XORs the hash of each field that Equals compares, with a null name contributing 0, so
        // equal objects hash alike. Because the fields are mutable, the hash changes whenever a
        // property is set.
        return
				_id.GetHashCode() ^
				(object.ReferenceEquals(_name, null) ? 0 : _name.GetHashCode()) ^
				_experienceValue1.GetHashCode() ^
				_experienceValue2.GetHashCode() ^
				_experienceValue3.GetHashCode() ^
				_experienceValue4.GetHashCode() ^
				_parameterLevel1.GetHashCode() ^
				_parameterLevel2.GetHashCode() ^
				_parameterLevel3.GetHashCode() ^
				_parameterLevel4.GetHashCode() ^
				_petEventId.GetHashCode() ^
				_eggId.GetHashCode() ^
				_larvaId.GetHashCode() ^
				_petId.GetHashCode() ^
				_lastRiseActionDatetime.GetHashCode() ^
				_status.GetHashCode() ^
				_created.GetHashCode() ^
				_modified.GetHashCode() ^
				_petPersonalityId.GetHashCode();
    }

    public override string ToString()
    {
        // Prints the raw field values; a null nullable field prints as empty text.
        return string.Format("[PlayerPet:  _id={0}, _name={1}, _experienceValue1={2}, _experienceValue2={3}, _experienceValue3={4}, _experienceValue4={5}, _parameterLevel1={6}, _parameterLevel2={7}, _parameterLevel3={8}, _parameterLevel4={9}, _petEventId={10}, _eggId={11}, _larvaId={12}, _petId={13}, _lastRiseActionDatetime={14}, _status={15}, _created={16}, _modified={17}, _petPersonalityId={18}]", _id, _name, _experienceValue1, _experienceValue2, _experienceValue3, _experienceValue4, _parameterLevel1, _parameterLevel2, _parameterLevel3, _parameterLevel4, _petEventId, _eggId, _larvaId, _petId, _lastRiseActionDatetime, _status, _created, _modified, _petPersonalityId);
    }

	#region MappedFieldAccessorProvider
	
	/// <summary>
	/// Resolves a mapped field name to delegates that read or write the protected field directly,
	/// bypassing the property setters, so values loaded this way raise no PropertyChanged.
	/// </summary>
	class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		#region Implementation of IMappedFieldAccessorProvider
		
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			// Matches on the field name, not the column name, so a renamed field needs its case
			// updated here and in GetSetFunc.
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return obj => ((PlayerPet)obj)._id;
			case "_name":
				return obj => ((PlayerPet)obj)._name;
			case "_experienceValue1":
				return obj => ((PlayerPet)obj)._experienceValue1;
			case "_experienceValue2":
				return obj => ((PlayerPet)obj)._experienceValue2;
			case "_experienceValue3":
				return obj => ((PlayerPet)obj)._experienceValue3;
			case "_experienceValue4":
				return obj => ((PlayerPet)obj)._experienceValue4;
			case "_parameterLevel1":
				return obj => ((PlayerPet)obj)._parameterLevel1;
			case "_parameterLevel2":
				return obj => ((PlayerPet)obj)._parameterLevel2;
			case "_parameterLevel3":
				return obj => ((PlayerPet)obj)._parameterLevel3;
			case "_parameterLevel4":
				return obj => ((PlayerPet)obj)._parameterLevel4;
			case "_petEventId":
				return obj => ((PlayerPet)obj)._petEventId;
			case "_eggId":
				return obj => ((PlayerPet)obj)._eggId;
			case "_larvaId":
				return obj => ((PlayerPet)obj)._larvaId;
			case "_petId":
				return obj => ((PlayerPet)obj)._petId;
			case "_lastRiseActionDatetime":
				return obj => ((PlayerPet)obj)._lastRiseActionDatetime;
			case "_status":
				return obj => ((PlayerPet)obj)._status;
			case "_created":
				return obj => ((PlayerPet)obj)._created;
			case "_modified":
				return obj => ((PlayerPet)obj)._modified;
			case "_petPersonalityId":
				return obj => ((PlayerPet)obj)._petPersonalityId;
			}

			// Any name without a case is rejected, so a new [Column] field needs a case here.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// A non-nullable unboxing cast: a null value for the key throws here instead of
				// leaving Id unassigned.
				return (obj, val) => ((PlayerPet)obj)._id = (int)val;
			case "_name":
				return (obj, val) => ((PlayerPet)obj)._name = (string)val;
			case "_experienceValue1":
				return (obj, val) => ((PlayerPet)obj)._experienceValue1 = (int)val;
			case "_experienceValue2":
				return (obj, val) => ((PlayerPet)obj)._experienceValue2 = (int)val;
			case "_experienceValue3":
				return (obj, val) => ((PlayerPet)obj)._experienceValue3 = (int)val;
			case "_experienceValue4":
				return (obj, val) => ((PlayerPet)obj)._experienceValue4 = (int)val;
			case "_parameterLevel1":
				return (obj, val) => ((PlayerPet)obj)._parameterLevel1 = (int)val;
			case "_parameterLevel2":
				return (obj, val) => ((PlayerPet)obj)._parameterLevel2 = (int)val;
			case "_parameterLevel3":
				return (obj, val) => ((PlayerPet)obj)._parameterLevel3 = (int)val;
			case "_parameterLevel4":
				return (obj, val) => ((PlayerPet)obj)._parameterLevel4 = (int)val;
			case "_petEventId":
				// Nullable casts accept null, which leaves the field without a value.
				return (obj, val) => ((PlayerPet)obj)._petEventId = (int?)val;
			case "_eggId":
				return (obj, val) => ((PlayerPet)obj)._eggId = (int?)val;
			case "_larvaId":
				return (obj, val) => ((PlayerPet)obj)._larvaId = (int?)val;
			case "_petId":
				return (obj, val) => ((PlayerPet)obj)._petId = (int?)val;
			case "_lastRiseActionDatetime":
				return (obj, val) => ((PlayerPet)obj)._lastRiseActionDatetime = (DateTime?)val;
			case "_status":
				// Expects the status as a boxed int and converts it to pet_status. Any integer is
				// accepted, and one with no listed status makes CurrentForm and IsOnPlayerStreet
				// throw later.
				return (obj, val) => ((PlayerPet)obj)._status = (pet_status)(int)val;
			case "_created":
				return (obj, val) => ((PlayerPet)obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((PlayerPet)obj)._modified = (DateTime?)val;
			case "_petPersonalityId":
				return (obj, val) => ((PlayerPet)obj)._petPersonalityId = (int)val;
			}

			// Same rule as GetGetFunc: names without a case throw NotSupportedException.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		#endregion
	}

	#endregion
}
