/*
 * Indexes body rows by their body class. The lookup is built once during construction, and the two
 * Find methods read from it.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BodySet : DbEntitySet<GameContext, Body>
{
	private IEntityLookup<int, Body> lookupByBodyClass;

	public BodySet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BodySet(GameContext context, IEnumerable<Body> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BodySet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		// The key is the bodies_body_class enum cast to int. Both Find methods apply the same
		// cast, so they hit the keys stored here.
		lookupByBodyClass = this.MakeLookup<int>("BodyClass", x => (int)x.BodyClass, null);
	}

	public Body FindByBodyClass(bodies_body_class key)
	{
		return lookupByBodyClass[(int)key].FirstOrDefault();
	}

	/// <summary>
	/// Returns every body of that class, while FindByBodyClass keeps only the first entry of this
	/// same result.
	/// </summary>
	public EntityLookupResult<Body> FindAllByBodyClass(bodies_body_class key)
	{
		return lookupByBodyClass[(int)key];
	}
}
