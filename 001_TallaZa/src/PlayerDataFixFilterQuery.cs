/*
 * Holds one stored SQL condition that belongs to a player data fix, and reports whether running
 * that condition returns any row.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using UnityEngine;

public class PlayerDataFixFilterQuery : IEntity, IHasContext<GameContext>
{
    public GameContext Context { get; set; }

    [Column("id")]
    public int Id { get; set; }

    [Column("player_data_fix_id")]
    public int PlayerDataFixId { get; set; }

    [Column("query")]
    public string Query { get; set; }

    public bool IsConditionSatisfied(SQLiteConnection dbConnection)
    {
        try
        {
            IEnumerable<Dictionary<string, object>> rows = dbConnection.DeferredQueryToDictionary(Query, new object[0]);
            // Any() stops reading the deferred result after its first row; a failing query is
            // logged with its SQL and rethrown unchanged.
            return rows.Any();
        }
        catch
        {
            Debug.LogError("exception thrown while checking condition: " + Query);
            throw;
        }
    }
}
