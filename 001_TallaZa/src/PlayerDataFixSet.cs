/*
 * Runs every player-data fix held in this set against the save-data SQLite connection and keeps
 * one status row per fix. A fix marked FixOnlyOnce is skipped once its status says it has
 * executed. The return value says whether any fix rewrote data.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class PlayerDataFixSet : EntitySet<GameContext, PlayerDataFix>
{
    public PlayerDataFixSet(GameContext context)
        : base(context)
    {
    }

    public PlayerDataFixSet(GameContext context, IEnumerable<PlayerDataFix> entities)
        : base(context, entities)
    {
    }

    public bool ExecuteFixes()
    {
        // Accumulated across the loop; once any fix returns true it stays true.
        bool rewritten = false;
        var dbConnection = SaveDataConnectionProvider.Get();
        // Statuses are read once before the loop. A fix with no stored row gets a fresh status
        // built from the fix.
        var statuses = dbConnection.Table<PlayerDataFixStatus>().ToArray();
        foreach (var fix in this) {
            var status = statuses.FirstOrDefault(x => x.PlayerDataFixId == fix.Id) ?? new PlayerDataFixStatus(fix);
            if (fix.FixOnlyOnce && status.Executed) continue;
            dbConnection.RunInTransaction(() => {
				// The fix call sits on the left of the OR, so it runs even when rewritten is
				// already true.
				rewritten = fix.Execute(dbConnection, false) || rewritten;
                status.Executed = true;
                // A status with an Id was read from the table and is updated; a new one is
                // inserted.
                if (status.Id.HasValue)
                    dbConnection.Update(status);
                else
                    dbConnection.Insert(status);
            });
        }
        return rewritten;
    }
}
