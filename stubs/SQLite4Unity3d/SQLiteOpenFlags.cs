// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): the open flags, with sqlite3_open_v2's values.
using System;

namespace SQLite4Unity3d
{
	[Flags]
	public enum SQLiteOpenFlags
	{
		ReadWrite = 2,
		Create = 4
	}
}
