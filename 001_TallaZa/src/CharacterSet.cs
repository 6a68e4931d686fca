/*
 * Holds character rows and adds a Get overload that takes the characters_id enum.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// キャラクターの集合
/// </summary>
public class CharacterSet : DbEntitySet<GameContext, Character>
{
	public CharacterSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public CharacterSet(GameContext context, IEnumerable<Character> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public CharacterSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region 検索メソッド

	/// <summary>
	/// Relies on each characters_id value being the int primary key of its character row.
	/// </summary>
	public Character Get(characters_id characterId)
	{
		return this.Get((int)characterId);
	}
	#endregion

	private void Initialize_Generated()
	{
	}
}
