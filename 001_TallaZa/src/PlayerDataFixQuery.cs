/*
 * Holds one stored SQL statement that belongs to a player data fix, and runs it against a given
 * connection.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;

public class PlayerDataFixQuery : IEntity, IHasContext<GameContext>
{
    public GameContext Context { get; set; }

    [Column("id")]
    public int Id { get; set; }

    [Column("player_data_fix_id")]
    public int PlayerDataFixId { get; set; }

    [Column("query")]
    public string Query { get; set; }

    public void Execute(SQLiteConnection dbConnection)
    {
        // The connection is cast to the SQLite4Unity3d type, so any other implementation fails
        // inside the try, where the SQL is logged and the exception rethrown.
        try
        {
            Debug.Log("fix by: " + Query);
            ((SQLite4Unity3d.SQLiteConnection)dbConnection).Execute(Query, new object[0]);
        }
        catch
        {
            Debug.LogError("exception thrown while executing: " + Query);
            throw;
        }
    }
}
