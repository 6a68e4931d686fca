/*
 * Maps one row of the takarakuji_events table to an entity that holds sale and exchange windows,
 * ticket price and purchase limit, two page URLs, and ids of a losing prize and a ticket item.
 * Field values travel between the table and the object through the nested provider's delegates,
 * which read and write the protected column fields by field name. Properties that follow ids to
 * related objects need a GameContext to be set first, and the time checks compare the stored
 * datetimes with LSDateTime.LocalNow. Equals, GetHashCode, ToString and both provider switches
 * each list the same twelve fields, so adding a column means editing all five.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

using TallaZa;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

/// <summary>
/// The last argument points the mapping at the nested provider, so only fields marked with Column
/// are read and written through its delegates; of the Check flags, only the primary-key one is on.
/// </summary>
[Table( "takarakuji_events",
		OptIn 		= true,
		CheckCollationAttribute		= false,
		CheckPrimaryKeyAttribute	= true,
		CheckAutoIncrementAttribute	= false,
		CheckIndexedAttribute		= false,
		CheckNotNullAttribute		= false,
		CheckMaxStringLengthAttribute	= false,
		MappedFieldAccessorProviderType	= typeof(TakarakujiEvent.MappedFieldAccessorProvider))]
public class TakarakujiEvent : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	/// <summary>
	/// Nullable so a new, unsaved entity can be told apart from one whose id is 0.
	/// </summary>
	[ Column( "id" ), PrimaryKey]
	protected int?					_id;
	/// <summary>
	/// Raw bits behind LanguageMask; only this Int64 is stored.
	/// </summary>
	[ Column( "language_mask" ) ]
	protected Int64 				_languageMask;
	
	/// <summary>
	/// The four window bounds are compared inclusively at both ends by the period checks below.
	/// </summary>
	[ Column( "sale_start_datetime" ) ] protected DateTime 	_saleStartDatetime;
	[ Column( "sale_end_datetime" ) ] protected DateTime 	_saleEndDatetime;
	[ Column( "exchange_start_datetime" ) ] protected DateTime 	_exchangeStartDatetime;
	[ Column( "exchange_end_datetime" ) ] protected DateTime 	_exchangeEndDatetime;
	
	[ Column( "max_purchasable_count" ) ] 	protected int 		_maxPurchasableCount;
	[ Column( "ticket_price" ) ] 		protected int 		_ticketPrice;
	[ Column( "prize_list_page_url" ) ]  protected string    _prizeListPageUrl;
	[ Column( "winning_number_page_url" ) ]  protected string    _winningNumberPageUrl;

	/// <summary>
	/// Null means the event has no losing prize, and LosingPrize then returns null.
	/// </summary>
	[ Column( "losing_takarakuji_prize_id" ) ]
	protected int?					_losingTakarakujiPrizeId;
	/// <summary>
	/// Not nullable, unlike the losing prize id, so an event always holds some ticket item id.
	/// </summary>
	[ Column( "ticket_item_id" ) ]
	protected int					_ticketItemId;
	
	public TakarakujiEvent()
	{
	}
	
	/// <summary>
	/// Not mapped to a column and not part of equality; LosingPrize and TicketItem throw until it
	/// is set.
	/// </summary>
	public GameContext Context { get; set; }
	
	/// <summary>
	/// The getter throws while _id is null; check IdAssigned first to avoid the exception.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if( _id.HasValue == false )
				throw new System.InvalidOperationException( "Id not yet assigned." ); 

			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	
	public bool IdAssigned { get { return _id.HasValue; } }
	
	public DateTime SaleStartDatetime
	{
		get { return _saleStartDatetime; }
		set { _saleStartDatetime = value; }
	}
	
	public DateTime SaleEndDatetime
	{
		get { return _saleEndDatetime; }
		set { _saleEndDatetime = value; }
	}
	
	public DateTime ExchangeStartDatetime
	{
		get { return _exchangeStartDatetime; }
		set { _exchangeStartDatetime = value; }
	}
	
	public DateTime ExchangeEndDatetime
	{
		get { return _exchangeEndDatetime; }
		set { _exchangeEndDatetime = value; }
	}
	
	public int MaxPurchasableCount
	{
		get { return _maxPurchasableCount; }
		set { _maxPurchasableCount = value; }
	}
	
	public int TicketPrice
	{
		get { return _ticketPrice; }
		set { _ticketPrice = value; }
	}
    
	public string PrizeListPageUrl
	{
		get { return _prizeListPageUrl; }
		set { _prizeListPageUrl = value; }
	}
	
	public string WinningNumberPageUrl
	{
		get { return _winningNumberPageUrl; }
		set { _winningNumberPageUrl = value; }
	}

	public int? LosingTakarakujiPrizeId
	{ 
		get { return _losingTakarakujiPrizeId; }
		set { _losingTakarakujiPrizeId = value; }
	}

	public int TicketItemId
	{ 
		get { return _ticketItemId; }
		set { _ticketItemId = value; }
	}
	
	/// <summary>
	/// The Context check comes first, so this throws without a context even when the id is null.
	/// </summary>
	public TakarakujiPrize LosingPrize
	{
		get
		{
			if( this.Context == null )
				throw new System.InvalidOperationException( "Context not yet attached." ); 
			
			if( this.LosingTakarakujiPrizeId == null )
				return null;
			
			return this.Context.TakarakujiPrizes.Get( this.LosingTakarakujiPrizeId.Value );
		}
		set
		{
			// A null prize clears the id; otherwise only the prize's Id is kept, not the object.
			if( value == null )
				this.LosingTakarakujiPrizeId = null;
			else 
				this.LosingTakarakujiPrizeId = value.Id;
		}
	}
	
	/// <summary>
	/// Resolved through Context.Items on every read; nothing is cached here.
	/// </summary>
	public Item TicketItem
	{
		get
		{
			if( this.Context == null )
				throw new System.InvalidOperationException( "Context not yet attached." ); 

			return this.Context.Items.Get( this.TicketItemId );
		}
		set
		{
			// Null is rejected because TicketItemId cannot be null.
			if( value == null )
				throw new System.ArgumentNullException( "value" );
		
			this.TicketItemId = value.Id;
		}
	}
	
	/// <summary>
	/// Compares every mapped field but not Context, so two copies of the same row loaded into
	/// different contexts are equal.
	/// </summary>
	public override bool Equals( object obj )
	{
		if( obj == null ){
			return( false );
		}

		if( ReferenceEquals( this, obj ) ){ 
			return( true );
		}
		
		// An exact type match is required, so an instance of a subclass never equals a
		// TakarakujiEvent.
		if( obj.GetType() != typeof( TakarakujiEvent ) )
			return false;
		
		TakarakujiEvent another = (TakarakujiEvent)obj;
		
		// Nullable ids compare both value and HasValue; an unassigned id and id 0 both give 0 from
		// GetValueOrDefault, but HasValue differs, so the result is false.
		return( 	_id.GetValueOrDefault() == another._id.GetValueOrDefault() && _id.HasValue == another._id.HasValue
			&& 		_languageMask 			== another._languageMask
			&&		_saleStartDatetime			== another._saleStartDatetime
			&&		_saleEndDatetime			== another._saleEndDatetime
			&&		_exchangeStartDatetime		== another._exchangeStartDatetime
			&&		_exchangeEndDatetime		== another._exchangeEndDatetime
			&&		_maxPurchasableCount	== another._maxPurchasableCount
			&&		_ticketPrice	== another._ticketPrice
			&&		_prizeListPageUrl	== another._prizeListPageUrl
			&&		_winningNumberPageUrl	== another._winningNumberPageUrl
			&& 		_losingTakarakujiPrizeId.GetValueOrDefault() == another._losingTakarakujiPrizeId.GetValueOrDefault() && _losingTakarakujiPrizeId.HasValue == another._losingTakarakujiPrizeId.HasValue
			&&		_ticketItemId	== another._ticketItemId				
				);
	}
	
	/// <summary>
	/// XOR of the same fields Equals compares, which keeps equal objects on equal hashes; a null id
	/// or string hashes as 0, and the hash changes whenever any field setter runs.
	/// </summary>
	public override int GetHashCode()
	{
		return( 	_id.GetHashCode() 
			^	_languageMask.GetHashCode() 
			^	_saleStartDatetime.GetHashCode()
			^	_saleEndDatetime.GetHashCode()
			^	_exchangeStartDatetime.GetHashCode()
			^	_exchangeEndDatetime.GetHashCode()
			^	_maxPurchasableCount.GetHashCode()
			^   _ticketPrice.GetHashCode()
			^   (_prizeListPageUrl != null ? _prizeListPageUrl.GetHashCode() : 0)
			^   (_winningNumberPageUrl != null ? _winningNumberPageUrl.GetHashCode() : 0)
			^	_losingTakarakujiPrizeId.GetHashCode()
			^	_ticketItemId.GetHashCode()
			);
	}
	
	/// <summary>
	/// Prints the raw fields; String.Format renders a null id or URL as an empty string.
	/// </summary>
	public override string ToString()
	{
		return( String.Format( "[TakarakujiEvent:  _id={0}, _languageMask={1}, _saleStartDatetime={2}, _saleEndDatetime={3}, _exchangeStartDatetime={4}, _exchangeEndDatetime={5}, _maxPurchasableCount={6}, _ticketPrice={7}, _prizeListPageUrl={8}, _winningNumberPageUrl={9}, _losingTakarakujiPrizeId={10}, _ticketItemId={11}]"
			,_id, _languageMask, _saleStartDatetime, _saleEndDatetime, _exchangeStartDatetime, _exchangeEndDatetime, _maxPurchasableCount, _ticketPrice, _prizeListPageUrl, _winningNumberPageUrl, _losingTakarakujiPrizeId, _ticketItemId ) );
	}

	/// <summary>
	/// The getter builds a new LSLanguageMask from the stored bits on each read, and the setter
	/// stores only its BitMask.
	/// </summary>
	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask
	{
		get	{ return( new LSLanguageMask( _languageMask ) ); }
		set	{ _languageMask = value.BitMask; }
	}
	
	/// <summary>
	/// Returns null when TicketItem yields null, but still throws through TicketItem when no
	/// context is set.
	/// </summary>
	public global::Sprite TicketSprite
	{
		get
		{
			var item = this.TicketItem;
			if( item == null )
				return null;
			
			return item.Sprite;
		}
	}

	/// <summary>
	/// The whole event runs from the start of sale to the end of exchange, covering any gap between
	/// the two windows.
	/// </summary>
	public DateTime StartDatetime { get { return SaleStartDatetime; } }
	public DateTime EndDatetime { get { return ExchangeEndDatetime; } }

	/// <summary>
	/// Both ends are inclusive: with sale 10:00–12:00, a now of exactly 12:00 still counts as
	/// purchasable.
	/// </summary>
	public bool InPurchasablePeriod
	{
		get
		{
			DateTime now = LSDateTime.LocalNow;
			return SaleStartDatetime <= now && now <= SaleEndDatetime;
		}
	}

	public bool InExchangeablePeriod
	{
		get
		{
			DateTime now = LSDateTime.LocalNow;
			return ExchangeStartDatetime <= now && now <= ExchangeEndDatetime;
		}
	}
	
	/// <summary>
	/// A false language check returns before the clock is read.
	/// </summary>
	public bool IsActive( LSUserLanguage lang )
	{
		if( !this.IsActiveWithLanguage( lang ) )
			return false;

		DateTime now = LSDateTime.LocalNow;
		// Uses the full event span, so with sale ending 12:00 and exchange starting 14:00, the
		// event is still active at 13:00.
		return SaleStartDatetime <= now && now <= ExchangeEndDatetime;
	}
	
	/// <summary>
	/// Delegates are static, so they are built once per type and shared by all instances.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Reading a nullable field boxes to null when it has no value; value-type fields come back
		/// boxed.
		/// </summary>
		static Func<object,object> _s_getFunc0 = (obj)=>((TakarakujiEvent)obj)._id;
		static Func<object,object> _s_getFunc1 = (obj)=>((TakarakujiEvent)obj)._languageMask;
		static Func<object,object> _s_getFunc2 = (obj)=>((TakarakujiEvent)obj)._saleStartDatetime;
		static Func<object,object> _s_getFunc3 = (obj)=>((TakarakujiEvent)obj)._saleEndDatetime;
		static Func<object,object> _s_getFunc4 = (obj)=>((TakarakujiEvent)obj)._exchangeStartDatetime;
		static Func<object,object> _s_getFunc5 = (obj)=>((TakarakujiEvent)obj)._exchangeEndDatetime;
		static Func<object,object> _s_getFunc6 = (obj)=>((TakarakujiEvent)obj)._maxPurchasableCount;
		static Func<object,object> _s_getFunc7 = (obj)=>((TakarakujiEvent)obj)._ticketPrice;
		static Func<object,object> _s_getFunc8 = (obj)=>((TakarakujiEvent)obj)._prizeListPageUrl;
		static Func<object,object> _s_getFunc9 = (obj)=>((TakarakujiEvent)obj)._winningNumberPageUrl;
		static Func<object,object> _s_getFunc10 = (obj)=>((TakarakujiEvent)obj)._losingTakarakujiPrizeId;
		static Func<object,object> _s_getFunc11 = (obj)=>((TakarakujiEvent)obj)._ticketItemId;

		/// <summary>
		/// Matches C# field names, not column names, so renaming a field needs the case string
		/// renamed too.
		/// </summary>
		public Func<object,object> GetGetFunc( PropertyOrFieldInfo propOrFieldInfo )
		{
			switch( propOrFieldInfo.Name )
			 {
			case "_id":				return _s_getFunc0;
			case "_languageMask":	return _s_getFunc1;
			case "_saleStartDatetime":	return _s_getFunc2;
			case "_saleEndDatetime":	return _s_getFunc3;
			case "_exchangeStartDatetime":	return _s_getFunc4;
			case "_exchangeEndDatetime":	return _s_getFunc5;
			case "_maxPurchasableCount":	return _s_getFunc6;
			case "_ticketPrice":	return _s_getFunc7;
			case "_prizeListPageUrl":	return _s_getFunc8;
			case "_winningNumberPageUrl":	return _s_getFunc9;
			case "_losingTakarakujiPrizeId":	return _s_getFunc10;
			case "_ticketItemId":	return _s_getFunc11;
			}
			
			// Any field name not listed above ends here.
			throw new System.NotSupportedException( "not supported field: " + propOrFieldInfo.Name );
		}

		/// <summary>
		/// Each cast unboxes, so val must hold exactly the field's type; a boxed int passed for
		/// _languageMask, for example, throws InvalidCastException.
		/// </summary>
		static Action<object, object> _s_setFunc0 = (obj,val)=>((TakarakujiEvent)obj)._id = (int)(val);
		static Action<object, object> _s_setFunc1 = (obj,val)=>((TakarakujiEvent)obj)._languageMask = (Int64)(val);
		static Action<object, object> _s_setFunc2 = (obj,val)=>((TakarakujiEvent)obj)._saleStartDatetime = (DateTime)(val);
		static Action<object, object> _s_setFunc3 = (obj,val)=>((TakarakujiEvent)obj)._saleEndDatetime = (DateTime)(val);
		static Action<object, object> _s_setFunc4 = (obj,val)=>((TakarakujiEvent)obj)._exchangeStartDatetime = (DateTime)(val);
		static Action<object, object> _s_setFunc5 = (obj,val)=>((TakarakujiEvent)obj)._exchangeEndDatetime = (DateTime)(val);
		static Action<object, object> _s_setFunc6 = (obj,val)=>((TakarakujiEvent)obj)._maxPurchasableCount = (int)(val);
		static Action<object, object> _s_setFunc7 = (obj,val)=>((TakarakujiEvent)obj)._ticketPrice = (int)(val);
		static Action<object, object> _s_setFunc8 = (obj,val)=>((TakarakujiEvent)obj)._prizeListPageUrl = (string)(val);
		static Action<object, object> _s_setFunc9 = (obj,val)=>((TakarakujiEvent)obj)._winningNumberPageUrl = (string)(val);
		/// <summary>
		/// The int? cast accepts null, which is how a missing losing prize is restored.
		/// </summary>
		static Action<object, object> _s_setFunc10 = (obj,val)=>((TakarakujiEvent)obj)._losingTakarakujiPrizeId = (int?)(val);
		static Action<object, object> _s_setFunc11 = (obj,val)=>((TakarakujiEvent)obj)._ticketItemId = (int)(val);

		public Action<object, object> GetSetFunc( PropertyOrFieldInfo propOrFieldInfo )
		{
				switch( propOrFieldInfo.Name )
			 {
			case "_id":				return _s_setFunc0;
			case "_languageMask":	return _s_setFunc1;
			case "_saleStartDatetime":	return _s_setFunc2;
			case "_saleEndDatetime":	return _s_setFunc3;
			case "_exchangeStartDatetime":	return _s_setFunc4;
			case "_exchangeEndDatetime":	return _s_setFunc5;
			case "_maxPurchasableCount":	return _s_setFunc6;
			case "_ticketPrice":	return _s_setFunc7;
			case "_prizeListPageUrl":	return _s_setFunc8;
			case "_winningNumberPageUrl":	return _s_setFunc9;
			case "_losingTakarakujiPrizeId":	return _s_setFunc10;
			case "_ticketItemId":	return _s_setFunc11;
			}
			
			throw new System.NotSupportedException( "not supported field: " + propOrFieldInfo.Name );
		}
	}
}
