/*
 * Maps one row of the harapeko_series table: a time window, an exchange reward item, an appearance
 * chance, an optional required mission and a language mask. Related Item, Mission and HarapekoData
 * entries come from Context on every read, so Context must be set and, for Harapekos, the id
 * assigned. DrawHarapekoLot first rolls the series' appearance chance, then picks one HarapekoData
 * by its AppearanceWeight. The nested accessor provider lets the mapper move raw column values,
 * such as the integer chance and the long mask, in and out of the protected fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using HarapekoSeriesEntitySet = TallaZa.Data.EntitySet<TallaZa.Data.GameContext, HarapekoSeries>;

[Table("harapeko_series", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class HarapekoSeries : IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	[PrimaryKey, Column("id")]
	protected int? _id;
	[Column("start_datetime")]
	protected DateTime _startDatetime;
	[Column("end_datetime")]
	protected DateTime _endDatetime;
	[Column("exchange_reward_item_id")]
	protected int _exchangeRewardItemId;
	[Column("appearance_probability")]
	protected int _appearanceProbability;
	[Column("required_mission_id")]
	protected int? _requiredMissionId;
	[Column("language_mask")]
	protected long _languageMask;

	public HarapekoSeries() {
	}

	// Referenced entities
	public Item ExchangeRewardItem {
		get {
			return Context.Items.Get(this.ExchangeRewardItemId);
		}
		set {
			// Unlike GachaTicket.Item, null is rejected here, since the reward column has no empty
			// value.
			if (value == null) throw new ArgumentNullException( "value" );
			this.ExchangeRewardItemId = value.Id;
		}
	}

	[global::TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	public float AppearanceProbability
	{
		get {
			// The column holds hundredths: a stored 25 reads as 0.25f.
			return _appearanceProbability / 100.0f;
		}
		set {
			// The cast truncates toward zero, so setting 0.257f stores 25 and reads back as 0.25f.
			_appearanceProbability = (int)(value * 100.0f);
		}
	}

	public bool WithinValidPeriod
	{
		get {
			// Both ends are inclusive, and the stored times are compared with LSDateTime.LocalNow.
			DateTime now = LSDateTime.LocalNow;
			return this.StartDatetime <= now && now <= this.EndDatetime;
		}
	}

	public IEnumerable<HarapekoData> Harapekos
	{
		get {
			// Runs a new query on each access and throws if Id is not yet assigned.
			return Context.HarapekoData.FindAllByHarapekoSeriesId( this.Id );
		}
	}

	public bool HasRequiredMission {
		get {
			return this.RequiredMissionId.HasValue;
		}
	}

	public Mission RequiredMission {
		get {
			// Gives null when no mission is required, so check HasRequiredMission or test for
			// null.
			return this.RequiredMissionId.HasValue
				? Context.Missions.Get( this.RequiredMissionId.Value )
				: null;
		}
	}
	
    [global::TallaZa.CodeGenerator.ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask
    {
        get
        {
            // Builds a new mask wrapper on every read; the setter keeps only its BitMask.
            return new LSLanguageMask(this._languageMask);
        }
        set
        {
            this._languageMask = value.BitMask;
        }
    }

	public HarapekoData DrawHarapekoLot()
	{
		// UnityEngine.Random.value lies in 0 to 1, so a stored 100 (1.0f) always goes on to the
		// pick and a stored 25 does so on about a quarter of calls.
		if (UnityEngine.Random.value <= this.AppearanceProbability) {
			// Choice
			Dictionary<HarapekoData,float> options = this.Harapekos.ToDictionary( harapeko => harapeko, harapeko => harapeko.AppearanceWeight, new EntityIdEqualityComparer<HarapekoData>() );
			return SE9Utility.PickRandomWithWeight(options);
		}

		// Null means the chance roll failed and nothing was drawn this call.
		return null;
	}

	// Context information and housekeeping
	public GameContext Context {get; set;}

	public virtual int Id {
		get {
			if( !_id.HasValue ){
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned { get { return _id.HasValue; } }

	// Persistent fields
	public DateTime StartDatetime {
		get {
			return _startDatetime;
		}
		set {
			_startDatetime = value;
		}
	}

	public DateTime EndDatetime {
		get {
			return _endDatetime;
		}
		set {
			_endDatetime = value;
		}
	}

	public int ExchangeRewardItemId {
		get {
			return _exchangeRewardItemId;
		}
		set {
			_exchangeRewardItemId = value;
		}
	}

	public int? RequiredMissionId {
		get {
			return _requiredMissionId;
		}
		set {
			_requiredMissionId = value;
		}
	}

	// Object, protocols
	public override bool Equals (object obj) {
		if(obj == null) return false;
		if(object.ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(HarapekoSeries)) return false;

		HarapekoSeries other = (HarapekoSeries)obj;

		// Raw stored values are compared, so the chance is matched as integer hundredths and the
		// mask as its long bits.
		return (
			_id == other._id &&
			_startDatetime == other._startDatetime &&
			_endDatetime == other._endDatetime &&
			_exchangeRewardItemId == other._exchangeRewardItemId &&
			_appearanceProbability == other._appearanceProbability &&
			_requiredMissionId == other._requiredMissionId &&
			_languageMask == other._languageMask &&
			true );
	}
		
	public override int GetHashCode () {
		return (
			_id.GetHashCode() ^
			_startDatetime.GetHashCode() ^
			_endDatetime.GetHashCode() ^
			_exchangeRewardItemId.GetHashCode() ^
			_appearanceProbability.GetHashCode() ^
			_requiredMissionId.GetHashCode() ^
			_languageMask.GetHashCode() ^
			0 );
	}

	public override string ToString() {
		return string.Format( 
  			"[HarapekoSeries:  _id={0}, _startDatetime={1}, _endDatetime={2}, _exchangeRewardItemId={3}, _appearanceProbability={4}, _requiredMissionId={5}, _languageMask={6}]", 
			_id, _startDatetime, _endDatetime, _exchangeRewardItemId, _appearanceProbability, _requiredMissionId, _languageMask);
	}

	// Field accessor provider
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return obj => ((HarapekoSeries)obj)._id;
			case "_startDatetime": return obj => ((HarapekoSeries)obj)._startDatetime;
			case "_endDatetime": return obj => ((HarapekoSeries)obj)._endDatetime;
			case "_exchangeRewardItemId": return obj => ((HarapekoSeries)obj)._exchangeRewardItemId;
			case "_appearanceProbability": return obj => ((HarapekoSeries)obj)._appearanceProbability;
			case "_requiredMissionId": return obj => ((HarapekoSeries)obj)._requiredMissionId;
			case "_languageMask": return obj => ((HarapekoSeries)obj)._languageMask;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj, val) => ((HarapekoSeries)obj)._id = (int?)val;
			case "_startDatetime": return (obj, val) => ((HarapekoSeries)obj)._startDatetime = (DateTime)val;
			case "_endDatetime": return (obj, val) => ((HarapekoSeries)obj)._endDatetime = (DateTime)val;
			case "_exchangeRewardItemId": return (obj, val) => ((HarapekoSeries)obj)._exchangeRewardItemId = (int)val;
			// The mapper writes raw hundredths here, bypassing the float conversion in
			// AppearanceProbability.
			case "_appearanceProbability": return (obj, val) => ((HarapekoSeries)obj)._appearanceProbability = (int)val;
			case "_requiredMissionId": return (obj, val) => ((HarapekoSeries)obj)._requiredMissionId = (int?)val;
			case "_languageMask": return (obj, val) => ((HarapekoSeries)obj)._languageMask = (long)val;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
