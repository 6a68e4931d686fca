/*
 * Holds character colour rows and adds a Get overload that takes the CharacterColorType enum.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// キャラカラーテーブルの集合
/// </summary>
public class CharacterColorSet : DbEntitySet<GameContext, CharacterColor>
{
	public CharacterColorSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public CharacterColorSet(GameContext context, IEnumerable<CharacterColor> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public CharacterColorSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	/// <summary>
	/// The enum value is cast straight to the int id, so each CharacterColorType value must equal
	/// the id of its row.
	/// </summary>
	public CharacterColor Get(CharacterColorType colorType)
	{
		return this.Get((int)colorType);
	}

	private void Initialize_Generated()
	{
	}
}
