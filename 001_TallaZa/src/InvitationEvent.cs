/*
 * Holds one row of the invitation_events table and, through GetRequiredAssetBundles, turns its two
 * sprite ids into the asset bundle data those sprites carry. The data layer reads and writes the
 * protected fields through the nested accessor provider that the Table attribute names. That
 * provider maps each field name to a delegate that casts the object and touches the field
 * directly. The language mask is stored as a long and is only wrapped in LSLanguageMask at the
 * property. Equals, GetHashCode and ToString cover all eleven mapped fields and leave out Context.
 */
using System;
using System.Collections.Generic;

using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("invitation_events", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class InvitationEvent : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	// データクラスのフィールドは基本的に protected で、外から呼ぶ時はプロパティを使う
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	[Column("invitation_event_series_id")]
	protected int _invitationEventSeriesId;
	[Column("is_valid")]
	protected bool _isValid;
	[Column("target_number_of_invited")]
	protected int _targetNumberOfInvited;
	[Column("item_id")]
	protected int? _itemId;
	[Column("scroll_sprite_id")]
	protected int _scrollSpriteId;
	[Column("popup_sprite_id")]
	protected int _popupSpriteId;
	[Column("created")]
	protected DateTime? _created;
	[Column("modified")]
	protected DateTime? _modified;
	[Column("language_mask")]
	protected long _languageMask;
	[Column("used_in_combo")]
	protected bool _usedInCombo;

	// デフォルトコンストラクタ
	public InvitationEvent() {}

	#region プロパティ
	/**
	 * 対応言語.
	 * 長整数で保持しているデータをLSLanguageMaskくくっただけのプロパティです
	 */
	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask {
		// Each read builds a new LSLanguageMask from the stored long. Changing the returned
		// wrapper never alters _languageMask, so to store a new mask, assign the property.
		get { return new LSLanguageMask(_languageMask); }
		// Only value.BitMask is kept, so a later read gives back a mask built from that long
		// alone.
		set { _languageMask = value.BitMask; }
	}
	
	// 必要なアセットバンドルを返す
	public IEnumerable<AssetBundleData> GetRequiredAssetBundles() {

		// スクロールスプライトとポップアップスプライトを返す
		SpriteSet spriteManager = LSGameManager.GameContext.Sprites;
		// Being an iterator, this body runs only when the caller enumerates it. It takes the
		// sprite set from LSGameManager.GameContext, not from the Context property, so the lookups
		// see whatever that set holds at enumeration time.
		Sprite scrollSprite = spriteManager.Get(this.ScrollSpriteId);
		// A sprite whose lookup gives null is skipped, so the result has zero to two items, scroll
		// before popup. If both sprites carry the same bundle data, that data is yielded twice.
		if (null != scrollSprite) { yield return scrollSprite.AssetBundlesDataItem; }
		Sprite popupSprite = spriteManager.Get(this.PopupSpriteId);
		if (null != popupSprite) { yield return popupSprite.AssetBundlesDataItem; }
	}
	
	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	public int InvitationEventSeriesId {
		get { return _invitationEventSeriesId; }
		set { _invitationEventSeriesId = value; }
	}

	public bool IsValid {
		get { return _isValid; }
		set { _isValid = value; }
	}

	public int TargetNumberOfInvited {
		get { return _targetNumberOfInvited; }
		set { _targetNumberOfInvited = value; }
	}

	/// <summary>
	/// Unlike the other ids, the item id may be null, and its accessor setter casts to int? so a
	/// null value can be stored.
	/// </summary>
	public int? ItemId {
		get { return _itemId; }
		set { _itemId = value; }
	}

	public int ScrollSpriteId {
		get { return _scrollSpriteId; }
		set { _scrollSpriteId = value; }
	}

	public int PopupSpriteId {
		get { return _popupSpriteId; }
		set { _popupSpriteId = value; }
	}

	/// <summary>
	/// Both timestamps are nullable here, and their accessor setters cast to DateTime?, so a null
	/// column value can be stored.
	/// </summary>
	public DateTime? Created {
		get { return _created; }
		set { _created = value; }
	}

	public DateTime? Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	public bool UsedInCombo {
		get { return _usedInCombo; }
		set { _usedInCombo = value; }
	}
	#endregion プロパティ

	#region EqualsとHashCode

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// This exact type test means a subclass instance is never equal to an InvitationEvent.
		if (obj.GetType() != typeof(InvitationEvent))
			return false;
		InvitationEvent other = (InvitationEvent) obj;
		// The nullable fields compare with lifted ==, so two nulls are equal and a null never
		// equals a value. DateTime comparison looks at ticks only and ignores Kind.
		return _id == other._id && _invitationEventSeriesId == other._invitationEventSeriesId && _isValid == other._isValid && _targetNumberOfInvited == other._targetNumberOfInvited && _itemId == other._itemId && _scrollSpriteId == other._scrollSpriteId && _popupSpriteId == other._popupSpriteId && _created == other._created && _modified == other._modified && _languageMask == other._languageMask && _usedInCombo == other._usedInCombo;
	}

	public override int GetHashCode()
	{
		// The hash XORs all eleven fields, and a nullable field holding null contributes 0.
		// Mutating any field while the object is a hash key loses it.
		return
			_id.GetHashCode() ^ _invitationEventSeriesId.GetHashCode() ^ _isValid.GetHashCode() ^ _targetNumberOfInvited.GetHashCode() ^ _itemId.GetHashCode() ^ _scrollSpriteId.GetHashCode() ^ _popupSpriteId.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode() ^ _languageMask.GetHashCode() ^ _usedInCombo.GetHashCode();
	}
	#endregion EqualsとHashCode

	public override string ToString ()
	{
		return string.Format ("[InvitationEvent:  _id={0}, _invitationEventSeriesId={1}, _isValid={2}, _targetNumberOfInvited={3}, _itemId={4}, _scrollSpriteId={5}, _popupSpriteId={6}, _created={7}, _modified={8}, _languageMask={9}, _usedInCombo={10}]",_id,_invitationEventSeriesId,_isValid,_targetNumberOfInvited,_itemId,_scrollSpriteId,_popupSpriteId,_created,_modified,_languageMask,_usedInCombo);
	}

	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {

		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((InvitationEvent)obj)._id;
			case "_invitationEventSeriesId":
				return obj => ((InvitationEvent)obj)._invitationEventSeriesId;
			case "_isValid":
				return obj => ((InvitationEvent)obj)._isValid;
			case "_targetNumberOfInvited":
				return obj => ((InvitationEvent)obj)._targetNumberOfInvited;
			case "_itemId":
				return obj => ((InvitationEvent)obj)._itemId;
			case "_scrollSpriteId":
				return obj => ((InvitationEvent)obj)._scrollSpriteId;
			case "_popupSpriteId":
				return obj => ((InvitationEvent)obj)._popupSpriteId;
			case "_created":
				return obj => ((InvitationEvent)obj)._created;
			case "_modified":
				return obj => ((InvitationEvent)obj)._modified;
			case "_languageMask":
				return obj => ((InvitationEvent)obj)._languageMask;
			case "_usedInCombo":
				return obj => ((InvitationEvent)obj)._usedInCombo;

			}
			// Any name outside the eleven mapped fields throws here, and the setter switch below
			// does the same.
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				// _id unboxes to int, so a null value throws and the key cannot be cleared this
				// way. The _itemId case below unboxes to int? and does accept null.
				return (obj, val) => ((InvitationEvent)obj)._id = (int)val;
			case "_invitationEventSeriesId":
				return (obj, val) => ((InvitationEvent)obj)._invitationEventSeriesId = (int)val;
			case "_isValid":
				return (obj, val) => ((InvitationEvent)obj)._isValid = (bool)val;
			case "_targetNumberOfInvited":
				return (obj, val) => ((InvitationEvent)obj)._targetNumberOfInvited = (int)val;
			case "_itemId":
				return (obj, val) => ((InvitationEvent)obj)._itemId = (int?)val;
			case "_scrollSpriteId":
				return (obj, val) => ((InvitationEvent)obj)._scrollSpriteId = (int)val;
			case "_popupSpriteId":
				return (obj, val) => ((InvitationEvent)obj)._popupSpriteId = (int)val;
			case "_created":
				return (obj, val) => ((InvitationEvent)obj)._created = (DateTime?)val;
			case "_modified":
				return (obj, val) => ((InvitationEvent)obj)._modified = (DateTime?)val;
			case "_languageMask":
				// The value must be a boxed long, since unboxing needs the exact type and a boxed
				// int would throw here.
				return (obj, val) => ((InvitationEvent)obj)._languageMask = (long)val;
			case "_usedInCombo":
				return (obj, val) => ((InvitationEvent)obj)._usedInCombo = (bool)val;

			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	} //MappedFieldAccessorProvider
}
