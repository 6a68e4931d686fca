/*
 * Holds one row of the invite_success_reward table: an invite type, a member number string, a
 * heart count, campaign number, coin and item values, and two nullable timestamps. Each column
 * lives in a protected field that the mapping layer reads and writes through the nested accessor
 * provider, so loading a row sets fields directly and raises no PropertyChanged. The public
 * setters raise PropertyChanged only when the new value differs from the stored one. Id stays null
 * until assigned, equality and hashing cover every mapped field, and RemoveThis needs Context set
 * first.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;

/// <summary>
/// MappedFieldAccessorProviderType names the nested provider at the end of this class as the source
/// of per-field getter and setter delegates.
/// </summary>
[Table("invite_success_reward", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(InviteSuccessReward.MappedFieldAccessorProvider))]
public class InviteSuccessReward : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<GameContext>  {
	#region Fields/Properties
	[Column("id"), TallaZa.Data.SQLite.PrimaryKey]
	protected int? _id;

	/// <summary>
	/// Reading Id before assignment throws InvalidOperationException, so callers that may see a new
	/// entity should test IdAssigned first. Unlike the other properties, its setter raises no
	/// PropertyChanged.
	/// </summary>
	public virtual int Id { 
		get {
			if (_id == null) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return (int)_id;
		}
		set {
			_id = value;
		}
	}
	public bool IdAssigned {
		get {
			return _id != null;
		}
	}
	[Column("invite_type")]
	protected int _inviteType;

	public int InviteType { 
		get {
			return _inviteType;
		}
		set {
			// Setting the same value again is a no-op and fires no event.
			if (value != _inviteType) {
				_inviteType = value;
				OnPropertyChanged("InviteType");
			}
		}
	}
	[Column("hsp_member_no")]
	protected string _hspMemberNo;

	public string HspMemberNo { 
		get {
			return _hspMemberNo;
		}
		set {
			// String inequality here compares contents, so assigning an equal but separate string
			// fires no event, while changing between null and a value does.
			if (value != _hspMemberNo) {
				_hspMemberNo = value;
				OnPropertyChanged("HspMemberNo");
			}
		}
	}
	[Column("heart_of_invited")]
	protected int _heartOfInvited;

	public int HeartOfInvited { 
		get {
			return _heartOfInvited;
		}
		set {
			if (value != _heartOfInvited) {
				_heartOfInvited = value;
				OnPropertyChanged("HeartOfInvited");
			}
		}
	}
	[Column("campaign_number_of_campaign")]
	protected int _campaignNumberOfCampaign;

	public int CampaignNumberOfCampaign { 
		get {
			return _campaignNumberOfCampaign;
		}
		set {
			if (value != _campaignNumberOfCampaign) {
				_campaignNumberOfCampaign = value;
				OnPropertyChanged("CampaignNumberOfCampaign");
			}
		}
	}
	[Column("campaign_coin")]
	protected int _campaignCoin;

	public int CampaignCoin { 
		get {
			return _campaignCoin;
		}
		set {
			if (value != _campaignCoin) {
				_campaignCoin = value;
				OnPropertyChanged("CampaignCoin");
			}
		}
	}
	[Column("campaign_item_id")]
	protected int _campaignItemId;

	public int CampaignItemId { 
		get {
			return _campaignItemId;
		}
		set {
			if (value != _campaignItemId) {
				_campaignItemId = value;
				OnPropertyChanged("CampaignItemId");
			}
		}
	}
	[Column("modified")]
	protected DateTime? _modified;

	public DateTime? Modified { 
		get {
			return _modified;
		}
		set {
			// Nullable comparison treats two nulls as equal, so clearing an already null Modified
			// fires nothing.
			if (value != _modified) {
				_modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}
	[Column("created")]
	protected DateTime? _created;

	public DateTime? Created { 
		get {
			return _created;
		}
		set {
			if (value != _created) {
				_created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	#endregion Fields/Properties

	#region Event

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// With no subscribers this does nothing.
	/// </summary>
	protected void OnPropertyChanged(string propName) {
		if (PropertyChanged != null) {
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	/// <summary>
	/// Context must be set before calling, or the member access throws NullReferenceException.
	/// </summary>
	public void RemoveThis() {
		Context.InviteSuccessRewards.Remove(this);		
	}

	#endregion Event

	#region Context

	public GameContext Context {
		get;
		set;
	}

	#endregion Context

	#region HashCode and Equals

	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		if (ReferenceEquals(this, obj)) {
			return true;
		}
		// An exact type match is required, so an instance of a subclass never equals an
		// InviteSuccessReward even with identical fields.
		if (obj.GetType() != typeof(InviteSuccessReward)) {
			return false;
		}

		InviteSuccessReward toCompare = (InviteSuccessReward) obj;
		// Two entities that both have null ids and the same data compare equal.
		return	_id == toCompare._id &&  
				_inviteType == toCompare._inviteType &&
				_hspMemberNo == toCompare._hspMemberNo &&
				_heartOfInvited == toCompare._heartOfInvited &&
				_campaignNumberOfCampaign == toCompare._campaignNumberOfCampaign &&
				_campaignCoin == toCompare._campaignCoin &&
				_campaignItemId == toCompare._campaignItemId &&
				_modified == toCompare._modified &&
				_created == toCompare._created;
	}

	public override int GetHashCode() {
		// Fields are combined by XOR, and Nullable GetHashCode gives 0 for null. Equal values
		// cancel out: with CampaignCoin 5 and CampaignItemId 5 those two terms contribute 0
		// together.
		return 	_id.GetHashCode() ^
				_inviteType.GetHashCode() ^
				(object.ReferenceEquals(_hspMemberNo, null) ? 0 : _hspMemberNo.GetHashCode()) ^
				_heartOfInvited.GetHashCode() ^
				_campaignNumberOfCampaign.GetHashCode() ^
				_campaignCoin.GetHashCode() ^
				_campaignItemId.GetHashCode() ^
				_modified.GetHashCode() ^
				_created.GetHashCode();
	}

	public override string ToString() {
		// A null _id or timestamp prints as an empty slot.
		return string.Format(@"[InviteSuccessReward:  _id={0}, _inviteType={1}, _hspMemberNo={2}, _heartOfInvited={3}, _campaignNumberOfCampaign={4}, _campaignCoin={5}, _campaignItemId={6}, _modified={7}, _created={8}]", _id, _inviteType, _hspMemberNo, _heartOfInvited, _campaignNumberOfCampaign, _campaignCoin, _campaignItemId, _modified, _created);
	}
	#endregion HashCode and Equals

	#region Reflector
	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {
		/// <summary>
		/// Returns a delegate that reads the named field as a boxed object; any name outside the
		/// nine mapped fields throws NotSupportedException.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				case "_id": return (obj) => ((InviteSuccessReward)obj)._id;
				case "_inviteType": return (obj) => ((InviteSuccessReward)obj)._inviteType;
				case "_hspMemberNo": return (obj) => ((InviteSuccessReward)obj)._hspMemberNo;
				case "_heartOfInvited": return (obj) => ((InviteSuccessReward)obj)._heartOfInvited;
				case "_campaignNumberOfCampaign": return (obj) => ((InviteSuccessReward)obj)._campaignNumberOfCampaign;
				case "_campaignCoin": return (obj) => ((InviteSuccessReward)obj)._campaignCoin;
				case "_campaignItemId": return (obj) => ((InviteSuccessReward)obj)._campaignItemId;
				case "_modified": return (obj) => ((InviteSuccessReward)obj)._modified;
				case "_created": return (obj) => ((InviteSuccessReward)obj)._created;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		/// <summary>
		/// The returned setters write fields directly, bypassing change notification, and unbox
		/// with exact casts, so an int field needs a boxed int: a boxed long would throw
		/// InvalidCastException.
		/// </summary>
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
				case "_id": return (obj, val) => ((InviteSuccessReward)obj)._id = (int)val;
				case "_inviteType": return (obj, val) => ((InviteSuccessReward)obj)._inviteType = (int)val;
				case "_hspMemberNo": return (obj, val) => ((InviteSuccessReward)obj)._hspMemberNo = (string)val;
				case "_heartOfInvited": return (obj, val) => ((InviteSuccessReward)obj)._heartOfInvited = (int)val;
				case "_campaignNumberOfCampaign": return (obj, val) => ((InviteSuccessReward)obj)._campaignNumberOfCampaign = (int)val;
				case "_campaignCoin": return (obj, val) => ((InviteSuccessReward)obj)._campaignCoin = (int)val;
				case "_campaignItemId": return (obj, val) => ((InviteSuccessReward)obj)._campaignItemId = (int)val;
				case "_modified": return (obj, val) => ((InviteSuccessReward)obj)._modified = (DateTime?)val;
				case "_created": return (obj, val) => ((InviteSuccessReward)obj)._created = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
    #endregion Reflector
}
