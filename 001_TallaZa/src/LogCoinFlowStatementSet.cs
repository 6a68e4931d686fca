/*
 * Records the current player's coin flow as running statements: LogAddedCoin and LogRemovedCoin
 * send their amounts to one active statement, taken from a cache, else from the first active row
 * already in the set, else from a new zeroed row. It also listens for player-data saves. When a
 * save starts it queues every row that is no longer active, and once the save has finished it
 * removes those rows and empties the queue. A lookup on LoggingDate serves direct queries.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class LogCoinFlowStatementSet : ChangeableEntitySetBase<GameContext, LogCoinFlowStatement>, ISavePlayerDataToServerEventListener
{
    private IEntityLookup<string, LogCoinFlowStatement> lookupByLoggingDate;

    /// <summary>
    /// Cached target for coin amounts; rechecked on each use, so a statement that has stopped being
    /// active is replaced rather than written to.
    /// </summary>
    private LogCoinFlowStatement _activeEntry;
    /// <summary>
    /// Rows queued when a save starts; they remain in the set until the saved callback removes
    /// them.
    /// </summary>
    private List<LogCoinFlowStatement> deleteLogList = new List<LogCoinFlowStatement>();

    public LogCoinFlowStatementSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
        Initialize();
    }

    public LogCoinFlowStatementSet(
        GameContext context,
        IEnumerable<LogCoinFlowStatement> entities)
        : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public LogCoinFlowStatementSet(GameContext context)
        : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    void ISavePlayerDataToServerEventListener.OnPlayerDataSavingToServer (SavePlayerDataAPI api)
    {
        // Snapshot taken as the save begins; a row that becomes inactive later waits for the next
        // save.
        foreach (var log in Entities)
        {
            if (!log.IsActive ())
            {
                deleteLogList.Add(log);
            }
        }
    }
    void ISavePlayerDataToServerEventListener.OnPlayerDataSavedToServer (SavePlayerDataAPI api)
    {
        foreach (var log in deleteLogList)
        {
            RemoveInternal (log);
        }
        // Cleared after removal, so the next save starts with an empty queue.
        deleteLogList.Clear();
    }

    void Initialize_Generated()
    {
        lookupByLoggingDate = MakeLookup("LoggingDate", x => x.LoggingDate);
    }
    
    public LogCoinFlowStatement FindByLoggingDate(string key)
    {
            return lookupByLoggingDate[key].FirstOrDefault();
    }
    
    public EntityLookupResult<LogCoinFlowStatement> FindAllByLoggingDate(string key)
    {
        return lookupByLoggingDate[key];
    }

    /// <summary>
    /// Runs in each constructor after the lookup is built; gives every row that is still active the
    /// device type the code now runs on.
    /// </summary>
    private void Initialize()
    {
        foreach (var item in this.Entities)
        {
            if (item.IsActive())
            {
                item.DeviceType = APIUtil.GetDeviceType();
            }
        }
    }
    
    /// <summary>
    /// Example: LogAddedCoin(30, 5) adds 30 free and 5 paid coins to the active statement, after
    /// creating a zeroed one if no active statement exists.
    /// </summary>
    public void LogAddedCoin(int freeAmount, int paidAmount)
    {
        var entry = GetActiveEntry();
        entry.AddFreeCoin(freeAmount);
        entry.AddPaidCoin(paidAmount);
    }
    
    public void LogRemovedCoin(int freeAmount, int paidAmount)
    {
        var entry = GetActiveEntry();
        entry.UseFreeCoin(freeAmount);
        entry.UsePaidCoin(paidAmount);
    }
    
    LogCoinFlowStatement GetActiveEntry()
    {
        // Scans the set only when the cache is empty or stale, and creates a row only when that
        // scan finds no active one.
        if (_activeEntry == null || !_activeEntry.IsActive())
        {
            _activeEntry = GetNowCreatingLog();
            if (_activeEntry == null)
            {
                _activeEntry = AddStatement(0,0,0,0);
            }
        }
        
        return _activeEntry;
    }
    
    private LogCoinFlowStatement AddStatement(int number_of_consumption_free_coin,int number_of_consumption_paid_coin,int number_of_issuance_free_coin,int number_of_issuance_paid_coin)
    {
        var entry = new LogCoinFlowStatement();

        // The id comes from the base set's GetNextId, the time from LSDateTime.JapanNow, and the
        // player id from the static LSGameManager.GameContext rather than the set's own context.
        entry.Id = GetNextId();
        entry.LoggedTime = LSDateTime.JapanNow;
        entry.NumberOfConsumptionFreeCoin = number_of_consumption_free_coin;
        entry.NumberOfConsumptionPaidCoin = number_of_consumption_paid_coin;
        entry.NumberOfIssuanceFreeCoin = number_of_issuance_free_coin;
        entry.NumberOfIssuancePaidCoin = number_of_issuance_paid_coin;
        entry.PlayerId = LSGameManager.GameContext.Player.Id;
        entry.DeviceType = APIUtil.GetDeviceType();

        AddInternal(entry);

        return entry;
    }
    
    private LogCoinFlowStatement GetNowCreatingLog()
    {
        // Returns the first active row in enumeration order; any further active rows are not used.
        foreach( var item in this.Entities )
        {
            if( item.IsActive() )
            {
                return item;
            }
        }
        
        return null;
    }
}
