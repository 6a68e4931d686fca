/*
 * Indexes takarakuji prizes by event id and resolves a ticket to its prize. The prizes of the
 * ticket's event are checked in Rank order, and the first one the ticket wins is returned. If the
 * ticket wins none, the event's LosingPrize is returned instead.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

public class TakarakujiPrizeSet : DbEntitySet<GameContext, TakarakujiPrize>
{
	private IEntityLookup<int, TakarakujiPrize> lookupByTakarakujiEventId;

	public TakarakujiPrizeSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public TakarakujiPrizeSet(GameContext context, IEnumerable<TakarakujiPrize> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public TakarakujiPrizeSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on TakarakujiEventId and built in every constructor; Get and GetPrizeFor rely on
		// it.
		lookupByTakarakujiEventId = MakeLookup("TakarakujiEventId", x => x.TakarakujiEventId);
	}

	public TakarakujiPrize FindByTakarakujiEventId(int key)
	{
		return lookupByTakarakujiEventId[key].FirstOrDefault();
	}

	public EntityLookupResult<TakarakujiPrize> FindAllByTakarakujiEventId(int key)
	{
		return lookupByTakarakujiEventId[key];
	}

    public EntityLookupResult<TakarakujiPrize> Get(TakarakujiEvent @event)
    {
        // A null event throws here instead of failing on @event.Id.
        if (@event == null) throw new ArgumentNullException("event");
        return FindAllByTakarakujiEventId(@event.Id);
    }

    public TakarakujiPrize GetPrizeFor(PlayerTakarakujiTicket ticket)
    {
        // The won flag is thrown away; callers that need it use the overload with the out
        // parameter.
        bool won;
        return GetPrizeFor(ticket, out won);
    }

    public TakarakujiPrize GetPrizeFor(PlayerTakarakujiTicket ticket, out bool won)
    {
        // The ticket's number must be generated before it can be checked, otherwise this throws.
        if (!ticket.IsNumberGenerated) throw new InvalidOperationException("Must be generate number before getting prize.");

        var @event = ticket.TakarakujiEvent;
        var prizes = Get(@event);

        // Sorted by Rank ascending, so the lowest Rank value wins when several prizes match. If
        // ranks 1 and 3 both match, rank 1 is returned.
        var prize = prizes.OrderBy(x => x.Rank)
                          .FirstOrDefault(x => x.CheckWinningWith(ticket));
        if (prize != null) {
            won = true;
            return prize;
        }

        // No prize matched, so won is false and the event's LosingPrize is returned.
        won = false;
        return @event.LosingPrize;
    }
}
