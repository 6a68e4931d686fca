/*
 * Logs coin charges and spending as history records, each with one detail row, and purges records
 * once they have been sent to the server. A request code groups records into save batches. It
 * starts at the highest stored code, rises by one when a server save begins, and records below it
 * are deleted when that save finishes. Removing a history also asks Context.PlayerCoinHistoryData
 * to drop its detail rows.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerCoinHistorySet
        : ChangeableEntitySetBase<StreetContext, PlayerCoinHistory>
        , ISavePlayerDataToServerEventListener
{
    /// <summary>
    /// This code is stamped on new records. Records stored before a save began keep the lower code
    /// and become eligible for deletion once that save completes.
    /// </summary>
    private int activeHistoryRequestCode;

    public PlayerCoinHistorySet(StreetContext context, SQLiteConnection dbConnection)
            : base(context, dbConnection)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerCoinHistorySet(StreetContext context, IEnumerable<PlayerCoinHistory> entities)
            : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerCoinHistorySet(StreetContext context)
            : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    void ISavePlayerDataToServerEventListener.OnPlayerDataSavingToServer(SavePlayerDataAPI api)
    {
        activeHistoryRequestCode++;
    }

    void ISavePlayerDataToServerEventListener.OnPlayerDataSavedToServer(SavePlayerDataAPI api)
    {
        DeleteInactiveHistories();
    }

    private void Initialize_Generated()
    {
    }

    private void Initialize()
    {
        // An empty set starts at 1. Otherwise the code resumes at the highest stored code, so
        // existing records stay until the next save cycle.
        activeHistoryRequestCode = (this.Any()) ? this.Max(x => x.RequestCode) : 1;
    }

    public void LogAddedCoin(int freeAmount, int paidAmount, string tag)
    {
        RecordHistory(tag, "charge", freeAmount, paidAmount, 0, 0);
    }

    public void LogRemovedCoin(int freeAmount, int paidAmount, string tag)
    {
        RecordHistory(tag, "use", 0, 0, freeAmount, paidAmount);
    }

    private void RecordHistory(string tag, string command
            , int freeCharge, int paidCharge, int freeUse, int paidUse)
    {
        var history = CreateHistory(activeHistoryRequestCode, tag, command);
        // CreateHistory attaches exactly one data row, so First() is that new row.
        var data = history.Data.First();
        data.FreeCharge += freeCharge;
        data.PaidCharge += paidCharge;
        data.FreeUse += freeUse;
        data.PaidUse += paidUse;
        data.LoggingDatetime = LSDateTime.JapanNow;
    }

    private PlayerCoinHistory CreateHistory(int requestCode, string tag, string command)
    {
        var id = GetNextId();
        var history = new PlayerCoinHistory {
			Id = id
			, Tag = tag
			, RequestCode = requestCode
		};
        AddInternal(history);

		var data = new PlayerCoinHistoryData {
			PlayerCoinHistoryId = id
			, Code = "coin"
			, Command = command
			, FreeCharge = 0
			, PaidCharge = 0
			, FreeUse = 0
			, PaidUse = 0
		};
	
		
        history.AddData(data);
        return history;
    }

    private void DeleteInactiveHistories() {
        foreach (PlayerCoinHistory history in this.ToArray()) {
            // Records created during the save carry the incremented code and survive, and only
            // older batches are removed.
            if (history.RequestCode >= activeHistoryRequestCode) continue;
            RemoveInternal(history);
            Context.PlayerCoinHistoryData.OnHistoryRemoved(history);
        }
    }
}
