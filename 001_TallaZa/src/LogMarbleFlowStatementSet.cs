/*
 * Tracks marble gains and spends for the current player in one running statement. AddMarble and
 * UseMarble reach that statement through NowLog, which reuses a cached active row, else the first
 * active row in the set, else a new row added with zero counts. Like the coin log, it queues rows
 * that are no longer active when a player-data save starts and removes them once the save has
 * finished.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class LogMarbleFlowStatementSet : ChangeableEntitySetBase<GameContext, LogMarbleFlowStatement>, ISavePlayerDataToServerEventListener
{
    /// <summary>
    /// Backing field for NowLog; it is only trusted while its row is still active.
    /// </summary>
    private LogMarbleFlowStatement nowLog;
    /// <summary>
    /// Filled by the saving callback and emptied by the saved callback, so queued rows remain in
    /// the set for the whole save.
    /// </summary>
    private List<LogMarbleFlowStatement> deleteLogList = new List<LogMarbleFlowStatement>();

    public LogMarbleFlowStatementSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
        Initialize();
    }

    public LogMarbleFlowStatementSet(
        GameContext context, 
        IEnumerable<LogMarbleFlowStatement> entities)
        : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public LogMarbleFlowStatementSet(GameContext context)
        : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    void ISavePlayerDataToServerEventListener.OnPlayerDataSavingToServer (SavePlayerDataAPI api)
    {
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
        deleteLogList.Clear();
    }

    void Initialize_Generated()
    {
    }

    /// <summary>
    /// Example: when the cached row has gone inactive and no other row is active, AddItem(0, 0)
    /// creates a fresh statement, which then receives the amount.
    /// </summary>
    private LogMarbleFlowStatement NowLog
    {
        get
        {
            if (nowLog == null || !nowLog.IsActive())
            {
                nowLog = GetNowCreatingLog();
                if (nowLog == null)
                {
                    nowLog = AddItem(0, 0);
                }
            }
            
            return nowLog;
        }
    }

    /// <summary>
    /// Runs in each constructor; active rows loaded into the set take the current device type.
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
    /// Public, so callers can also add a statement with starting counts directly; it gets the next
    /// id, the LSDateTime.JapanNow time and the player id from LSGameManager.GameContext.
    /// </summary>
    public LogMarbleFlowStatement AddItem(int number_of_consumption_marble, int number_of_issuance_marble)
    {
        var entry = new LogMarbleFlowStatement();

        entry.Id = GetNextId();
        entry.LoggedTime = LSDateTime.JapanNow;
        entry.NumberOfConsumptionMarble = number_of_consumption_marble;
        entry.NumberOfIssuanceMarble = number_of_issuance_marble;
        entry.PlayerId = LSGameManager.GameContext.Player.Id;
        entry.DeviceType = APIUtil.GetDeviceType();
        
        AddInternal(entry);
        
        return entry;
    }

    private LogMarbleFlowStatement GetNowCreatingLog()
    {
        foreach (var item in this.Entities)
        {
            if (item.IsActive())
            {
                return item;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// AddMarble(50) passes 50 to the active statement's own AddMarble, creating that statement
    /// first if needed.
    /// </summary>
    public void AddMarble(int amount)
    {
        NowLog.AddMarble(amount);
    }
    
    public void UseMarble(int amount)
    {
        NowLog.UseMarble(amount);
    }
}
