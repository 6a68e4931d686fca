/*
 * Maps one row of player_pet_brought_statuses, linking a player's pet diary entry to an item the
 * pet brought and a status for it. Setters raise PropertyChanged only when the value differs. The
 * nested provider supplies get and set delegates by field name and converts the status between the
 * enum and an int on the way in.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// ペットの日記に付いてきたおみやげ（pet_brought_items）と、それを受け取ったかどうか。
/// </summary>
[Table("player_pet_brought_statuses", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerPetBroughtStatus.MappedFieldAccessorProvider))]
public class PlayerPetBroughtStatus : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>
	/// Null until an id is assigned; Id throws InvalidOperationException if it is read before then,
	/// and IdAssigned tells the two states apart.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("player_pet_diary_id")]
	protected int _playerPetDiaryId;
	[Column("pet_brought_item_id")]
	protected int _petBroughtItemId;
	/// <summary>
	/// Holds the enum's zero value until it is set or loaded.
	/// </summary>
	[Column("status")]
	protected BroghtStatusType _status;

	public event PropertyChangedEventHandler PropertyChanged;

	public StreetContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			if (_id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id != null; } }

	public int PlayerPetDiaryId
	{
		get { return _playerPetDiaryId; }
		set
		{
			if (value != _playerPetDiaryId) {
				_playerPetDiaryId = value;
				OnPropertyChanged("PlayerPetDiaryId");
			}
		}
	}

	public int PetBroughtItemId
	{
		get { return _petBroughtItemId; }
		set
		{
			if (value != _petBroughtItemId) {
				_petBroughtItemId = value;
				OnPropertyChanged("PetBroughtItemId");
			}
		}
	}

	/// <summary>got: 持ってきた（未受け取り）、receive: 受け取った</summary>
	public BroghtStatusType Status
	{
		get { return _status; }
		set
		{
			// Enums compare by their underlying value, so setting the current status again raises
			// nothing.
			if (value != _status) {
				_status = value;
				OnPropertyChanged("Status");
			}
		}
	}

	protected void OnPropertyChanged(string propName)
	{
		var handler = PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propName));
	}

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((PlayerPetBroughtStatus)obj)._id;
			case "_playerPetDiaryId": return obj => ((PlayerPetBroughtStatus)obj)._playerPetDiaryId;
			case "_petBroughtItemId": return obj => ((PlayerPetBroughtStatus)obj)._petBroughtItemId;
			// The getter hands back the status boxed as BroghtStatusType, not as an int.
			case "_status": return obj => ((PlayerPetBroughtStatus)obj)._status;
			}
			// Field names that are not listed throw NotSupportedException.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return (obj, val) => ((PlayerPetBroughtStatus)obj)._id = (int)val;
			case "_playerPetDiaryId": return (obj, val) => ((PlayerPetBroughtStatus)obj)._playerPetDiaryId = (int)val;
			case "_petBroughtItemId": return (obj, val) => ((PlayerPetBroughtStatus)obj)._petBroughtItemId = (int)val;
			// The setter expects val to hold the status as an int and casts it to
			// BroghtStatusType. C# enum casts don't check the value, so a number with no name in
			// the enum is stored as it is.
			case "_status": return (obj, val) => ((PlayerPetBroughtStatus)obj)._status = (BroghtStatusType)(int)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
