/*
 * Holds TakarakujiWinningNumber entities indexed by TakarakujiPrizeId. Callers can get the first
 * or all winning numbers of a prize; every constructor builds the index.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using System.Collections.Generic;

public class TakarakujiWinningNumberSet : DbEntitySet<GameContext, TakarakujiWinningNumber>
{
	private IEntityLookup<int, TakarakujiWinningNumber> lookupByTakarakujiPrizeId;

	public TakarakujiWinningNumberSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public TakarakujiWinningNumberSet(GameContext context, IEnumerable<TakarakujiWinningNumber> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public TakarakujiWinningNumberSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on TakarakujiPrizeId; each constructor calls this, so the Find methods can rely on
		// it.
		lookupByTakarakujiPrizeId = MakeLookup("TakarakujiPrizeId", x => x.TakarakujiPrizeId);
	}

	public TakarakujiWinningNumber FindByTakarakujiPrizeId(int key)
	{
		// Returns only the first winning number for the prize, or null when the prize has none.
		return lookupByTakarakujiPrizeId[key].FirstOrDefault();
	}

	public EntityLookupResult<TakarakujiWinningNumber> FindAllByTakarakujiPrizeId(int key)
	{
		// Returns every winning number stored for the prize, which suits prizes with several
		// numbers.
		return lookupByTakarakujiPrizeId[key];
	}

}
