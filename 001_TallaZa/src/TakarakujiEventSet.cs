/*
 * Picks takarakuji events by the player's current language, which is read from the context on
 * every call. One method returns the first active event and the other tests whether an item is the
 * ticket of an active event.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class TakarakujiEventSet : DbEntitySet<GameContext, TakarakujiEvent>
{

	public TakarakujiEventSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public TakarakujiEventSet(GameContext context, IEnumerable<TakarakujiEvent> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public TakarakujiEventSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

	public TakarakujiEvent GetActiveEvent()
    {
		var lang = Context.Player.Language;
        // Returns null when no event is active for the language.
        return Entities.FirstOrDefault(x => x.IsActive(lang));
    }

    public bool IsTakarakujiTicket(Item item)
	{
		var lang = Context.Player.Language;
        // Uses IsActiveWithLanguage, not the IsActive that GetActiveEvent uses, and compares
        // TicketItemId with the item's Id.
        return Entities.Any(x => x.IsActiveWithLanguage(lang) && x.TicketItemId == item.Id);
	}

}
