/*
 * Holds ResourceProduct entities for GameContext, loaded from a database connection or a given
 * sequence, or created empty. Each constructor runs a generated initializer that does nothing.
 */
using System.Collections.Generic;


using TallaZa.Data;
using TallaZa.Data.SQLite;


public class ResourceProductSet : DbEntitySet<GameContext, ResourceProduct>
{	
	
	[Generated]
	public ResourceProductSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public ResourceProductSet(GameContext context, IEnumerable<ResourceProduct> entities) : base(context, entities)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public ResourceProductSet(GameContext context) : base(context)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		

	}
}
