/*
 * Holds land expansion rows and finds the one that applies to a scene and a land size.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 拡張土地テーブルの集合
/// </summary>
public class ExpandLandSet : DbEntitySet<GameContext, ExpandLand>
{
	public ExpandLandSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ExpandLandSet(GameContext context, IEnumerable<ExpandLand> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public ExpandLandSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region 検索メソッド

	public ExpandLand GetRequiredItems(scenes_id sceneId, int landSize)
	{
		// Scans linearly and returns the first row whose SceneId and LandSize both match. If
		// several match, only the first is seen. With no match the result is null, so callers must
		// handle a missing row.
		foreach (var e in this) {
			if (e.SceneId == sceneId && e.LandSize == landSize) {
				return e;
			}
		}

		return null;
	}
	#endregion

	private void Initialize_Generated()
	{
	}
}
