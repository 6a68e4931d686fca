/*
 * Stores the detail rows of coin history records, indexed by the id of their parent history, so
 * that all rows of one history can be found or removed together.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerCoinHistoryDataSet
        : ChangeableEntitySetBase<StreetContext, PlayerCoinHistoryData>
{
    private IEntityLookup<int, PlayerCoinHistoryData> lookupByPlayerCoinHistoryId;

    public PlayerCoinHistoryDataSet(StreetContext context, SQLiteConnection dbConnection)
            : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public PlayerCoinHistoryDataSet(StreetContext context, IEnumerable<PlayerCoinHistoryData> entities)
            : base(context, entities)
    {
        Initialize_Generated();
    }

    public PlayerCoinHistoryDataSet(StreetContext context)
            : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        lookupByPlayerCoinHistoryId = this.MakeLookup<int>("PlayerCoinHistoryId", x => x.PlayerCoinHistoryId);
    }

    public PlayerCoinHistoryData FindByPlayerCoinHistoryId(int key)
    {
        return lookupByPlayerCoinHistoryId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerCoinHistoryData> FindAllByPlayerCoinHistoryId(int key)
    {
        return lookupByPlayerCoinHistoryId[key];
    }

    public void Add(PlayerCoinHistoryData data)
    {
        // There is no duplicate check, so each call adds a new row.
        AddInternal(data);
    }

    public void OnHistoryRemoved(PlayerCoinHistory history)
    {
        // ToArray copies the rows before removal, so RemoveInternal does not change the set while
        // it is being walked. A history with no rows removes nothing.
        foreach (PlayerCoinHistoryData data in FindAllByPlayerCoinHistoryId(history.Id).ToArray()) {
            RemoveInternal(data);        
        }
    }
}
