/*
 * Tracks the player's part in each Takarakuji event, indexed by event id. Get can create the
 * per-event record on demand, and DoneWinningCheck reports whether an event's winning check has
 * run. GetUnreceivedPrizeMessages turns tickets whose numbers are drawn but whose prizes are not
 * yet exchanged into message containers, limited to events active for the player's language.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerTakarakujiEventSet : ChangeableEntitySetBase<StreetContext, PlayerTakarakujiEvent>
{
	private IEntityLookup<int, PlayerTakarakujiEvent> lookupByTakarakujiEventId;

	#region Mandatory
	public PlayerTakarakujiEventSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); }
	public PlayerTakarakujiEventSet(StreetContext context, IEnumerable<PlayerTakarakujiEvent> entities) : base(context, entities) { Initialize_Generated(); }
	public PlayerTakarakujiEventSet(StreetContext context) : base(context) { Initialize_Generated(); }
	private void Initialize_Generated()
	{
		lookupByTakarakujiEventId = MakeLookup<int>("TakarakujiEventId", x => x.TakarakujiEventId);
	}
	#endregion

	public PlayerTakarakujiEvent FindByTakarakujiEventId(int key) { return lookupByTakarakujiEventId[key].FirstOrDefault(); }
	public EntityLookupResult<PlayerTakarakujiEvent> FindAllByTakarakujiEventId(int key) { return lookupByTakarakujiEventId[key]; }

	public PlayerTakarakujiEvent Get(TakarakujiEvent @event, bool createIfNotExists = false)
	{
		// A null event throws here, while DoneWinningCheck treats null as false.
		if (@event == null) { throw new ArgumentNullException("event"); }

		var playerEvent = FindByTakarakujiEventId(@event.Id);
		if (createIfNotExists && playerEvent == null)
		{
			playerEvent = new PlayerTakarakujiEvent(@event);
			AddInternal(playerEvent);
		}
		return playerEvent;
	}

	public bool DoneWinningCheck(TakarakujiEvent @event)
	{
		return (@event != null) && DoneWinningCheck(@event.Id);
	}
	public bool DoneWinningCheck(int eventId)
	{
		var entity = FindByTakarakujiEventId(eventId);
		// Also false when the player has no record for the event.
		return entity != null && entity.DoneWinningCheck;
	}

	/// <summary> 未受取の抽選結果メッセージ内容 </summary>
	public IEnumerable<TakarakujiPrizeMessageContainer> GetUnreceivedPrizeMessages()
	{
		var results = new List<TakarakujiPrizeMessageContainer>();
		
		var lang = this.Context.Player.Language;
		var activePlayerTakarakujiEvents = this.Entities.Where(x => x.IsActiveWithLanguage(lang) && x.DoneWinningCheck);
		foreach (var playerEvent in activePlayerTakarakujiEvents)
		{
			var numbersGeneratedTickets = playerEvent.Tickets.Where(x => (x.IsPrizeExchanged == false) && (x.IsNumberGenerated))
				.ToList();
			// Splits tickets by IsWon. A lookup yields an empty sequence for a missing key, so an
			// event with no losing or no winning tickets needs no special case.
			var wonTokens = numbersGeneratedTickets.ToLookup(x => x.IsWon);
			
			//外れ符
			var losingTakarakujiPrize = playerEvent.TakarakujiEvent.LosingPrize;
			var losingTickets = wonTokens[false];
			// All losing tickets share one container with the event's losing prize. For example, 3
			// losing and 2 winning tickets give 1 + 2 = 3 containers.
			if ((losingTakarakujiPrize != null) && (losingTickets.Any()))
			{
				results.Add(new TakarakujiPrizeMessageContainer(losingTickets
						, losingTakarakujiPrize));
			}

			//当選符
			var wonTickets = wonTokens[true];
			foreach (var wonTicket in wonTickets)
			{
				results.Add(new TakarakujiPrizeMessageContainer(wonTicket, wonTicket.GetPrize()));
			}
		}
		return results;
	}
	public void Debug_Reset(TakarakujiEvent @event)
	{
		// ToList gathers the matches before removal, so the entity list is not changed while it is
		// being enumerated.
		RemoveInternal(this.Entities.Where(x => x.TakarakujiEventId == @event.Id)
						.ToList());
	}
}
