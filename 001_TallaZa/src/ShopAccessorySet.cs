/*
 * Entity set for ShopAccessory rows with no lookups or extra queries. Each of the three
 * constructors forwards to the base and then runs an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class ShopAccessorySet : DbEntitySet<GameContext, ShopAccessory>
{

	public ShopAccessorySet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ShopAccessorySet(GameContext context, IEnumerable<ShopAccessory> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public ShopAccessorySet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
