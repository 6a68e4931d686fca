/*
 * Tracks one player's participation in a takarakuji event as a row of player_takarakuji_events,
 * linked to the event only by TakarakujiEventId and mapped through the nested accessor provider.
 * The event and its tickets are resolved through the attached Context. Context must therefore be
 * set before TakarakujiEvent, Tickets, DownloadPrizeResources or IsActiveWithLanguage are used.
 * MakeEntry registers an entry with the server and stores the returned id, which HasEntry then
 * reports. DownloadPrizeResources gathers the asset bundles of the prizes won on this event's
 * tickets and passes them to a single downloader.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TallaZa.Data;
using EVVEVEX.Promise;

[Table("player_takarakuji_events", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerTakarakujiEvent.MappedFieldAccessorProvider))]
public class PlayerTakarakujiEvent : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{
	#region ColumnFields

	[Column("id"), TallaZa.Data.SQLite.PrimaryKey]
	protected int? _id = null;

	[Column("takarakuji_event_id")]
	protected int _takarakujiEventId = default(int);

	[Column("done_winning_check")]
	protected bool _doneWinningCheck = default(bool);

	/// <summary>
	/// Null until MakeEntry succeeds or a stored value is loaded; HasEntry is just a test of this
	/// field.
	/// </summary>
	[Column("entry_id")]
	protected int? _entryId;

	#endregion


	public StreetContext Context { get; set; }

	/// <summary>
	/// Leaves every field at its default; code outside the class must use the constructor that
	/// takes an event.
	/// </summary>
	private PlayerTakarakujiEvent() { }

	public PlayerTakarakujiEvent(TakarakujiEvent @event)
	{
		// Only the event's Id is kept; the event object itself is looked up again through Context
		// each time it is needed.
		TakarakujiEventId = @event.Id;
	}

	#region Properties

	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned
	{
		get { return _id.HasValue; }
	}

	public int TakarakujiEventId
	{
		get { return _takarakujiEventId; }
		set
		{
			if (value != _takarakujiEventId)
			{
				_takarakujiEventId = value;
				OnPropertyChanged("TakarakujiEventId");
			}
		}
	} // TakarakujiEventId

	public bool DoneWinningCheck
	{
		get { return _doneWinningCheck; }
		set
		{
			if (value != _doneWinningCheck)
			{
				_doneWinningCheck = value;
				OnPropertyChanged("DoneWinningCheck");
			}
		}
	} // DoneWinningCheck

	public int? EntryId
	{
		get { return _entryId; }
		set
		{
			if (value != _entryId)
			{
				_entryId = value;
				OnPropertyChanged("EntryId");
			}
		}
	} // EntryId

	public TakarakujiEvent TakarakujiEvent
	{
		get
		{
			// Performs a fresh lookup on each read; the setter needs no Context because it only
			// copies the Id.
			if (Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			return Context.TakarakujiEvents.Get(TakarakujiEventId);
		}
		set
		{
			if (value == null)
				throw new ArgumentNullException("value");
			TakarakujiEventId = value.Id;
		}
	}
	#endregion


	#region INotifyPropertyChanged Members

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		if (this.PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
	}
	#endregion


	#region Equals, GetHashCode, ToString

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		if (obj.GetType() != typeof(PlayerTakarakujiEvent))
			return false;
		var other = (PlayerTakarakujiEvent)obj;
		return _id == other._id
			&& _takarakujiEventId == other._takarakujiEventId
			&& _doneWinningCheck == other._doneWinningCheck
			&& _entryId == other._entryId;
	}

	public override int GetHashCode()
	{
		return _id.GetHashCode() ^
			_takarakujiEventId.GetHashCode() ^
			_doneWinningCheck.GetHashCode() ^
			_entryId.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[PlayerTakarakujiEvent:  _id={0}, _takarakujiEventId={1}, _doneWinningCheck={2}, _entryId={3}]", _id, _takarakujiEventId, _doneWinningCheck, _entryId);
	}
	#endregion


	/// <summary>
	/// エントリーしているかどうか
	/// </summary>
	/// <value><c>true</c> if has entry; otherwise, <c>false</c>.</value>
	public bool HasEntry
	{
		get { return EntryId.HasValue; }
	}

	public EntityLookupResult<PlayerTakarakujiTicket> Tickets
	{
		// Filters tickets by the event id, not by this row's own Id, and fails if Context is
		// unset.
		get { return Context.PlayerTakarakujiTickets.FindAllByTakarakujiEventId(TakarakujiEventId); }
	}

	/// <summary>
	/// エントリーする
	/// </summary>
	public IPromise MakeEntry()
	{
		// The TakarakujiEvent argument is resolved through Context before the API call starts.
		return APISingletonModel<MakeTakarakujiEventEntryAPI>.Instance
			.Call(TakarakujiEvent)
			.Then(resp =>
			{
				int entryId;
				// The id is read from the nested path make_takarakuji_event_entry, data,
				// takarakuji_event_entry_id.
				if (resp.TryGetValue(out entryId, "make_takarakuji_event_entry", "data", "takarakuji_event_entry_id"))
				{
					return entryId;
				}
				else
				{
					// Throwing here skips the next step, so EntryId stays unchanged when the id is
					// missing.
					throw new InvalidOperationException("The response has no entry id.");
				}
			})
			.Then(entryId => 
			{
				// HasEntry turns true only at this point, after the server has returned an id.
				EntryId = entryId;
			});
	}

	/// <summary>
	/// 景品リソースを落とします。
	/// </summary>
	public IPromise DownloadPrizeResources()
	{
		// NOTE: 当選していない場合は除外
		var takarakujiPrizes = Tickets.Select(x => x.GetPrize()).Where(x => x != null);

		// takarakujiPrizes is lazy and is enumerated twice, once for badges and once for
		// backgrounds. With three tickets, two of them winning and each having both sprites, the
		// list holds four bundles. Duplicates are not removed.
		var assetBundles = takarakujiPrizes.Select(x => x.BadgeSprite).Concat(takarakujiPrizes.Select(x => x.BackgroundSprite)).Where(x => x != null).Select(x => x.AssetBundleData).Where(x => x != null).ToList();

		LSAssetBundleDownloader downloader = new LSAssetBundleDownloader();
		// Returns the downloader's promise, so callers learn about completion or failure from it.
		return downloader.Download (assetBundles);
	}

	/// <summary>
	/// 指定した言語で見ることが出來るかどうか
	/// </summary>
	public bool IsActiveWithLanguage(LSUserLanguage lang)
	{
		// Guards against the lookup returning null; a missing Context still throws from the
		// TakarakujiEvent getter.
		if (this.TakarakujiEvent == null) return false;
		return this.TakarakujiEvent.IsActiveWithLanguage(lang);
	}

	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return obj => ((PlayerTakarakujiEvent)obj)._id;
				case "_takarakujiEventId":
					return obj => ((PlayerTakarakujiEvent)obj)._takarakujiEventId;
				case "_doneWinningCheck":
					return obj => ((PlayerTakarakujiEvent)obj)._doneWinningCheck;
				case "_entryId":
					return obj => ((PlayerTakarakujiEvent)obj)._entryId;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					// Writes go straight to the fields, so loading a row raises no PropertyChanged
					// events.
					return (obj, val) => ((PlayerTakarakujiEvent)obj)._id = (int)val;
				case "_takarakujiEventId":
					return (obj, val) => ((PlayerTakarakujiEvent)obj)._takarakujiEventId = (int)val;
				case "_doneWinningCheck":
					return (obj, val) => ((PlayerTakarakujiEvent)obj)._doneWinningCheck = (bool)val;
				case "_entryId":
					return (obj, val) => ((PlayerTakarakujiEvent)obj)._entryId = (int?)val;
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
