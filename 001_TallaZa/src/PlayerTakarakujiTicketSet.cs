/*
 * Keeps the player's Takarakuji tickets, indexed by event id, and turns Takarakuji ticket items
 * held in the player's inventory into ticket entities. Once every entity set has loaded, it
 * converts any held ticket items, and it converts again whenever the quantity of a ticket item
 * changes. Buying goes through CanPurchase, which checks the per-event limit, the sale period and
 * coin. Purchase then takes the coin, creates purchased tickets, logs each one and records the
 * activity. ReceivePrizes grants the reward of each winning, not yet exchanged ticket and marks it
 * exchanged so it is granted once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;


public class PlayerTakarakujiTicketSet : ChangeableEntitySetBase<StreetContext, PlayerTakarakujiTicket>
{
	/// <summary>
	/// One event holds many tickets, so each key maps to a group of tickets rather than a single
	/// one.
	/// </summary>
	[Generated]
	private IEntityLookup<int, PlayerTakarakujiTicket> lookupByTakarakujiEventId;
	
	
	[Generated]
	public PlayerTakarakujiTicketSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		// The lookup is built before Initialize hooks the load event, and every constructor keeps
		// this order.
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public PlayerTakarakujiTicketSet(StreetContext context, IEnumerable<PlayerTakarakujiTicket> entities) : base(context, entities)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	public PlayerTakarakujiTicketSet(StreetContext context) : base(context)
	{
		this.Initialize_Generated();
		
		this.Initialize();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		this.lookupByTakarakujiEventId = this.MakeLookup<int>("TakarakujiEventId", x => x.TakarakujiEventId, null);

	}

	[Generated]
	public PlayerTakarakujiTicket FindByTakarakujiEventId(int key)
	{
		// Returns the first ticket of the event, or null when the event has none.
		return this.lookupByTakarakujiEventId[key].FirstOrDefault();
	}
	
	[Generated]
	public EntityLookupResult<PlayerTakarakujiTicket> FindAllByTakarakujiEventId(int key)
	{
		return this.lookupByTakarakujiEventId[key];
	}
	
	
	private void Initialize()
	{
		// Conversion waits until every entity set has loaded, because it reads PlayerItems,
		// TakarakujiEvents, PlayerTakarakujiEvents and Player from the context.
		Context.AllEntitySetLoaded += _ =>
		{
			this.ConvertTicketItemToEntity();
			
			var playerItems = Context.PlayerItems;
			// The ticket item ids are captured once, at load, so an event added later does not
			// trigger reconversion.
			var ticketItemIds = new HashSet<int>(Context.TakarakujiEvents.Select(x => x.TicketItemId));
			
			// If ZeroItem raises this event again during conversion, the rerun finds a zero
			// quantity for that item and skips the event.
			playerItems.OnItemChanged += (itemId, _2) =>
			{
				if (ticketItemIds.Contains(itemId))
				{
					this.ConvertTicketItemToEntity();
				}
			};
		};
	}
	
	private void ConvertTicketItemToEntity()
	{
		var playerItems = Context.PlayerItems;
		
		var lang = Context.Player.Language;
		
		// Active events come first and then the higher ids, which sets the order in which
		// converted tickets are added.
		foreach (var @event in Context.TakarakujiEvents
			.OrderByDescending(x => x.IsActive(lang))
			.ThenByDescending(x => x.Id)
		) {
			var ticketItemCount = playerItems.GetQuantityOfPlayerItems(@event.TicketItemId);
			// Events whose ticket item the player doesn't hold are skipped, so they create no
			// tickets.
			if (ticketItemCount == 0) continue;
			
			var playerTakarakujiEvent = Context.PlayerTakarakujiEvents.Get(@event, createIfNotExists: false);
			// A converted ticket gets a number at once only if the player already has an entry for
			// the event. Otherwise it is created without one.
			var shouldGenerateNumber = playerTakarakujiEvent.HasEntry;
			for (var i = 0; i < ticketItemCount; ++ i) {
				// Converted tickets are not purchased, so they don't use up MaxPurchasableCount in
				// CountRemainingPurchasable.
				var ticket = Create(@event, isPurchased: false);
				if (shouldGenerateNumber) ticket.GenerateNumber();
			}
			
			// The item quantity is zeroed so the same items are not converted twice. For example,
			// 3 held items become 3 tickets and the item quantity drops to 0.
			playerItems.ZeroItem(@event.TicketItemId);
		}
	}
	
	
	// MARK: - query
	
	
	public enum CauseCantPurchase
	{
		/// <summary>
		/// None is the cause reported when every check passes.
		/// </summary>
		None = 0,
		OutOfPurchsablePeriod = 1,
		ShortOfCoin = 2,
		PurchasableLimit = 3,
	}
	
	
	public EntityLookupResult<PlayerTakarakujiTicket> Get(TakarakujiEvent @event)
	{
		if (@event == null) throw new ArgumentNullException("event");
		
		return this.FindAllByTakarakujiEventId(@event.Id);
	}
	
	/// <summary>
	/// Looks up the tickets by the player event's own Id, used as the TakarakujiEventId key.
	/// </summary>
	public EntityLookupResult<PlayerTakarakujiTicket> Get(PlayerTakarakujiEvent @event)
	{
		if (@event == null) throw new ArgumentNullException("event");
		
		return this.FindAllByTakarakujiEventId(@event.Id);
	}
	
	
	/// <summary>
	/// Only purchased tickets count against the limit. With MaxPurchasableCount 10 and 4 purchased
	/// tickets, the result is 6. If the purchased count exceeds the limit, the result is clamped to
	/// 0.
	/// </summary>
	public int CountRemainingPurchasable(TakarakujiEvent @event)
	{
		if (@event == null) throw new ArgumentNullException("event");
		
		var limit = @event.MaxPurchasableCount;
		var numOfPurchased = this.Get(@event).CountWhere(x => x.IsPurchased);
		return Math.Max(0, limit - numOfPurchased);
	}
	
	/// <summary>
	/// Counts every ticket of the event, whether purchased or converted from items.
	/// </summary>
	public int Count(TakarakujiEvent @event)
	{
		return this.Get(@event).Count;
	}
	
	public int CountOfEvent(int eventId)
	{
		return this.FindAllByTakarakujiEventId(eventId).Count;
	}
	
	/// <summary>
	/// Counts purchased tickets across all events.
	/// </summary>
	public int CountPurchased()
	{
		var count = 0;
		for (var i = 0; i < this.Entities.Count; ++ i) {
			var x = this.Entities[i];
			if (x.IsPurchased) ++ count;
		}
		return count;
	}
	
	public int CountPurchasedOfEvent(int eventId)
	{
		var count = 0;
		var entities = this.FindAllByTakarakujiEventId(eventId);
		for (var i = 0; i < entities.Count; ++ i) {
			var x = entities[i];
			if (x.IsPurchased) ++ count;
		}
		return count;
	}
	
	
	public bool CanPurchase(TakarakujiEvent @event, int purchaseCount)
	{
		CauseCantPurchase cause; // 値の受け取りは不要だが、null値で代用できない
		return this.CanPurchase(@event, purchaseCount, out cause);
	}
	
	/// <summary>
	/// The checks run in this order: remaining limit, sale period, coin. The cause names the first
	/// check that fails. For example, with TicketPrice 100, buying 3 tickets needs at least 300
	/// coin. A purchaseCount of 0 passes every check.
	/// </summary>
	public bool CanPurchase(TakarakujiEvent @event, int purchaseCount, out CauseCantPurchase cause)
	{
		var numOfRemaining = this.CountRemainingPurchasable(@event);
		if (numOfRemaining < purchaseCount) {
			cause = CauseCantPurchase.PurchasableLimit;
			return false;
		}
		if (!@event.InPurchasablePeriod) {
			cause = CauseCantPurchase.OutOfPurchsablePeriod;
			return false;
		}

		var totalCoin = @event.TicketPrice * purchaseCount;
		var player = Context.Player;
		if (player.Coin < totalCoin) {
			cause = CauseCantPurchase.ShortOfCoin;
			return false;
		}

		cause = CauseCantPurchase.None;
		return true;
	}
	
	public bool Purchase(TakarakujiEvent @event, int purchaseCount, out PlayerTakarakujiTicket[] tickets, out CauseCantPurchase cause)
	{
		// The same checks as CanPurchase run here, so a caller can't skip them. On failure,
		// tickets is null.
		if (!this.CanPurchase(@event, purchaseCount, out cause)) {
			tickets = null;
			return false;
		}
		
		cause = CauseCantPurchase.None;
		
		var player = Context.Player;
		var totalCoin = @event.TicketPrice * purchaseCount;
		// The whole price is taken at once, before any ticket exists.
		player.RemoveCoin(totalCoin, "TAKARAKUJI");

		var api = APISingletonModel<LogActionAPI>.Instance;
		tickets = new PlayerTakarakujiTicket[purchaseCount];
		for (var i = 0; i < purchaseCount; ++ i) {
			tickets[i] = this.Create(@event, isPurchased: true);
			// Each log entry carries the event's running ticket total, converted tickets included.
			// With 2 tickets already held, buying 3 logs 3, 4 and 5.
			api.LogPurchaseTakarakujiTicket(@event, this.Count(@event));
		}
		
		var playerActivities = Context.PlayerActivities;
		// The activity is recorded once, with the whole count, after every ticket is created.
		playerActivities.PurchaseTakarakujiTicket(purchaseCount);
		
		return true;
	}

	/// <summary>
	/// Creates and registers a single ticket. No number is generated here.
	/// </summary>
	public PlayerTakarakujiTicket Create(TakarakujiEvent @event, bool isPurchased)
	{
		var entity = new PlayerTakarakujiTicket(@event, isPurchased);
		this.AddInternal(entity);
		return entity;
	}
	
	public PlayerTakarakujiTicket CreateDebugTicket(TakarakujiEvent @event, bool isPurchased, string setNumber, int number)
	{
		var entity = PlayerTakarakujiTicket.CreateDebugTicket(@event, isPurchased, setNumber, number);
		this.AddInternal(entity);
		return entity;
	}
	
	public void ReceivePrizes(PlayerTakarakujiTicket[] tickets)
	{
		var api = APISingletonModel<LogActionAPI>.Instance;
		
		foreach (var ticket in tickets) {
			// Skipping exchanged tickets lets this run again over the same array without granting
			// any reward twice.
			if (ticket.IsPrizeExchanged) continue;
			
			var prize = ticket.GetPrize();
			if (prize == null) continue;
			
			var reward = prize.PrizeReward;
			reward.Receive(this.Context);
			// The ticket is marked only after its reward is received.
			ticket.IsPrizeExchanged = true;
			
			api.LogGetTakarakujiPrize(prize);
		}
	}
	
	public void Debug_Reset(TakarakujiEvent @event)
	{
		// Removes every ticket of the event, purchased or converted. ToList takes a copy first, so
		// Entities is not changed while it is being enumerated.
		this.RemoveInternal(this.Entities.Where(x => x.TakarakujiEventId == @event.Id).ToList());
	}
}
