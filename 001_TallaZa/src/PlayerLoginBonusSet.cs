/*
 * Tracks the player's row for each login bonus and decides, from the active series and the clock,
 * whether one can be flagged for the current bonus day. Each constructor builds the LoginBonusId
 * lookup and then removes rows whose bonus no longer resolves. MakeEntryLoginBonus takes the
 * player's latest non-Unreceivable row in the active series and stops if that row was logged in
 * since the current day border. Otherwise it gets or creates the row for the next bonus and calls
 * MakeEntry on it. The query methods reuse the same border test.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Debug = UnityEngine.Debug;

public class PlayerLoginBonusSet:ChangeableEntitySetBase<StreetContext,PlayerLoginBonus>{
    IEntityLookup<int,PlayerLoginBonus> lookupByLoginBonusId;
    public PlayerLoginBonusSet(StreetContext context,SQLiteConnection dbConnection)  : base(context,dbConnection) {
        Initialize_Generated();
        Initialize();
    }

    public PlayerLoginBonusSet(StreetContext context,IEnumerable<PlayerLoginBonus> entities) : base(context,entities) {
        Initialize_Generated();
        Initialize();
    }

    public PlayerLoginBonusSet(StreetContext context) : base(context) {
        Initialize_Generated();
        Initialize();
    }


    void Initialize_Generated() {
        lookupByLoginBonusId = this.MakeLookup<int>("LoginBonusId",x => x.LoginBonusId);
    }

    public PlayerLoginBonus FindByLoginBonusId(int key) {
        return lookupByLoginBonusId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerLoginBonus> FindAllByLoginBonusId(int key) {
        return lookupByLoginBonusId[key];
    }

    void Initialize() {
        CleanUp();
    }

    public PlayerLoginBonus Get(LoginBonusSeries series,int day,bool createIfNone = true) {
        var bonus = series.GetBonusOfDay(day);
        if(bonus == null) {
            return null;
        }

        return Get(bonus,createIfNone);
    }

    /// <summary>
    /// Returns the existing row for the bonus. If there is none, it returns null when createIfNone
    /// is false; otherwise it adds a new row stamped with the local time and returns that.
    /// </summary>
    public PlayerLoginBonus Get(LoginBonus bonus,bool createIfNone = true) {
        var bonusLoader = FindByLoginBonusId(bonus.Id);
        if(bonusLoader == null) {
            if(createIfNone) {
                bonusLoader = new PlayerLoginBonus { LoginBonus = bonus,Created = LSDateTime.LocalNow };
                AddInternal(bonusLoader);
            }
        }
        return bonusLoader;
    }

    public IEnumerable<PlayerLoginBonus> GetReceivableBonuses() {
        return this.Where(x => x.Status == player_login_bonuses_status.WaitingToReceive);
    }

    public LoginBonusSeries GetActiveSeries() {
        return Context.LoginBonusSeries.GetActiveSeries();
    }

    public bool CanReceiveLoginBonus() {
        var activeSeries = Context.LoginBonusSeries.GetActiveSeries();
        if (activeSeries == null) {
            return false;
        }

        if (!activeSeries.IsStreetMeetingEntryRequriements(Context)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gives the start of the current bonus day. That is the active series' border time today, or
    /// yesterday if now is still before it. Example: with a 05:00 border, 03:00 on the 10th gives
    /// the 9th at 05:00, and 10:00 gives the 10th at 05:00. Reads BorderTime from GetActiveSeries
    /// without a null check.
    /// </summary>
    public DateTime GetBorderDateTime() {
        var activeSeries = Context.LoginBonusSeries.GetActiveSeries();
        var borderTime = activeSeries.BorderTime;
        var now = LSDateTime.LocalNow;
        var today = now.Date;
        DateTime borderDateTime;
        if (now.TimeOfDay < borderTime) {
            borderDateTime = today.AddDays(-1).Add(borderTime);
        } else {
            borderDateTime = today.Add(borderTime);
        }
        return borderDateTime;
    }

    public bool IsReceivedLoginBonus() {
        var activeSeries = Context.LoginBonusSeries.GetActiveSeries();
        var latestReceivedBonus = this.GetLastReceivedOrReceivablePlayerBonusOfSeries(activeSeries);

        if (latestReceivedBonus != null) {
            var loggedInDatetime = latestReceivedBonus.LoggedInDatetime;
            var borderTime = activeSeries.BorderTime;
            var now = LSDateTime.LocalNow;
            var today = now.Date;
            DateTime borderDateTime;
            if (now.TimeOfDay < borderTime) {
                borderDateTime = today.AddDays(-1).Add(borderTime);
            } else {
                borderDateTime = today.Add(borderTime);
            }

            // Counts as received only if the latest row was logged in at or after the border and
            // its status is Received. A row still WaitingToReceive returns false.
            if ((loggedInDatetime >= borderDateTime) &&
                (latestReceivedBonus.Status == player_login_bonuses_status.Received)) {
                // すでにログインボーナスを受け取っている
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the next day's series. It asks whether that series would have a bonus to give: the
    /// one after the player's latest row in it, or its first bonus when the player has no row
    /// there.
    /// </summary>
    public bool CanReceiveNextLoginBonus() {
        var nextSeries = Context.LoginBonusSeries.GetNextDaySeries();
        if (nextSeries == null) {
            return false;
        }

        if (!nextSeries.IsStreetMeetingEntryRequriements(Context)) {
            return false;
        }

        var seriesLatestReceived = this.GetLastReceivedOrReceivablePlayerBonusOfSeries(nextSeries);
        var nextSeriesBonus = seriesLatestReceived != null ? seriesLatestReceived.GetNextBonus() : nextSeries.GetFirstBonus();

        if (nextSeriesBonus != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns without change when there is no active series, the street fails the entry
    /// requirements, a row was already logged in since today's border, or no next bonus exists.
    /// </summary>
    public void MakeEntryLoginBonus() {
        var activeSeries = Context.LoginBonusSeries.GetActiveSeries();
        if (activeSeries == null) {
            Debug.Log("there are no active login series.");
            return;
        }

        if (!activeSeries.IsStreetMeetingEntryRequriements(Context)) {
            Debug.Log("the street doesn't meet login-bonus entry requriements.");
            return;
        }

        var seriesLatestReceived = this.GetLastReceivedOrReceivablePlayerBonusOfSeries(activeSeries);

        // アクティブなシリーズの最後に受け取ったボーナスが今日受けたものであることを確認
        if (seriesLatestReceived != null) {
            var loggedInDatetime = seriesLatestReceived.LoggedInDatetime;
            var borderTime = activeSeries.BorderTime;
            var now = LSDateTime.LocalNow;
            var today = now.Date;
            DateTime borderDateTime;
            if (now.TimeOfDay < borderTime) {
                borderDateTime = today.AddDays(-1).Add(borderTime);
            } else {
                borderDateTime = today.Add(borderTime);
            }

            // A row logged in since this border means today's entry is already made. A second call
            // on the same bonus day therefore does nothing.
            if (loggedInDatetime >= borderDateTime) {
                return;
            }
        }

        //　アクティブなシリーズで受けられるボーナスを取得する
        var nextSeriesBonus = seriesLatestReceived != null ? seriesLatestReceived.GetNextBonus() : activeSeries.GetFirstBonus();

        if (nextSeriesBonus == null) {
            return;
        }

        Debug.Log("Mark as waiting for receiving login bonus.");
        //　フラグを立てる
        var nextBonus = Get(nextSeriesBonus);
        // MakeEntry runs only on a row that is still Unreceivable. Any other status is logged as a
        // warning and left as it is.
        if (nextBonus.Status != player_login_bonuses_status.Unreceivable) {
            Debug.LogWarning("invalid state?");
            return;
        }
        nextBonus.MakeEntry();
    }

    /// <summary>
    /// Get is called with creation enabled, so every bonus in the series that has no row gets one
    /// added before its status is checked.
    /// </summary>
    public bool HasAnyUnreceivableBonusOfSeries(LoginBonusSeries series) {
        var bonuses = series.Bonuses;
        return bonuses.Select(x => Get(x)).Any(x => x == null || x.Status == player_login_bonuses_status.Unreceivable);
    }

    /// <summary>
    /// Among the player's rows in this series that are not Unreceivable, returns the one with the
    /// highest Day, or null if there are none. Rows that were never flagged do not count as
    /// progress.
    /// </summary>
    PlayerLoginBonus GetLastReceivedOrReceivablePlayerBonusOfSeries(LoginBonusSeries series) {
        var playerBonusSeries = this.Where(x => x.LoginBonusSeries == series && x.Status != player_login_bonuses_status.Unreceivable);

        // シリーズで遷移した日が最後に受けとった日
        if (!playerBonusSeries.Any()) {
            return null;
        }

        return playerBonusSeries.MaxBy(x => x.Day);
    }

    private void CleanUp() {
        // Loops over a snapshot array because RemoveInternal changes the set while it is being
        // walked.
        foreach (var row in this.ToArray()) {
            if (row.LoginBonus == null) {
                // シリーズテーブに存在しないボーナスのターンテーブルは削除
                RemoveInternal(row);
            }
        }
    }
}
