/*
 * Decides which notices the current player should see and in what order. GetSortedToShow copies
 * the loaded notices, drops any that ShouldShow rejects, sorts the rest with SortNotice and may
 * cap how many remain. ShouldShow checks the device, the language, a show window, the player's
 * next show time and each linked requirement. SortNotice reads per-player scores from the street
 * context's player notices.
 */
using System;
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class NoticeSet : DbEntitySet<GameContext, Notice> {
    private List<Notice> sortedActiveNoticeList;
    
    private int showIndex;
    
    #region Initialize
    
    public NoticeSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public NoticeSet(GameContext context, IEnumerable<Notice> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public NoticeSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
    
    /// <summary>
    /// ソートされたお知らせの一覧を返す。次回のお知らせ表示時刻や端末の制限(端末固有お知らせなど)を無視してソートしたい場合はignoreNextShownDateTimeをtrueに設定する
    /// </summary>
    public List<Notice> GetSortedToShow(bool ignoreDisplayLimitSettings, bool ignoreNextShownDateTime)
    {
        // 表示OKなものだけ取得
        var sorted = new List<Notice>(Entities);
        // Filtering works on a copy, so the set's own Entities list keeps every notice.
        sorted.RemoveAll(x => !ShouldShow(x, ignoreNextShownDateTime));

        // ソートして返す。表示上限数が設定されていれば、超えないように削除する。
        sorted.Sort(SortNotice);
        // The list is already sorted here, so the cap only cuts the lowest-ranked notices; 7
        // survivors with a limit of 5 become RemoveRange(5, 2), keeping the first five.
        if (!ignoreDisplayLimitSettings) {
            int displayLimit = Context.BalanceSettings.DisplayNoticeCount;
            if (sorted.Count > displayLimit) {
                sorted.RemoveRange(displayLimit, sorted.Count - displayLimit);
            }
        }
        return sorted;
    }

    /// <summary>
    /// お知らせ表示順sortNo
    /// </summary>
    private int SortNotice(Notice a, Notice b)
    {
        int ret, cmp;

        var sortNoticeList = Context.Street.PlayerNotices;
        // Falls back to Create when the player has no record for a notice, so both sides have a
        // SortScore to compare.
        PlayerNotice noticA = sortNoticeList.Get(a) ?? sortNoticeList.Create(a);
        PlayerNotice noticB = sortNoticeList.Get(b) ?? sortNoticeList.Create(b);

        // 初回表示フラグ
        cmp = a.ForceFirstView ? (b.ForceFirstView ? 0 : -1) : (b.ForceFirstView ? 1 : 0);
        if (cmp != 0)
        {
            return cmp;
        }

        // 表示優先フラグ
        if (!a.ForceFirstView)
        {
            ret = noticA.SortScore - noticB.SortScore;
            if (ret != 0)
            {
                return ret;
            }
        }

        // 表示順 + id 小さいほうが先に表示
        ret = a.SortNo - b.SortNo;
        if (ret != 0)
        {
            return ret;
        }
        // Notices with equal SortNo are ordered by ascending Id.
        return a.Id - b.Id;
    }

    /// <summary>
    /// 現在のプレイヤーに対して表示すべきお知らせか。
    /// </summary>
    /// <param name="ignoreNextShowDatetime">次回表示時刻が現在の日時以降になっている場合も表示OKとみなすか</param>
    public bool ShouldShow(Notice targetItem, bool ignoreNextShowDatetime)
    {
        // 端末設定
        if (!targetItem.IsEnabledWithCurrentDevice) {
            return false;
        }

        // 言語
        var player = LSGameManager.GameContext.Player;
        if (!targetItem.IsActiveWithLanguage(player.Language)) {
            return false;
        }

        PlayerNoticeSet playerNoticeSet = Context.Street.PlayerNotices;

        // 日付
        PlayerNotice notic = playerNoticeSet.Get(targetItem);

        DateTime dateTimeNow = LSDateTime.LocalNow;
        
        // The window includes its start and excludes its end, using local time; a notice with no
        // start or no end is never shown.
        if (targetItem.ShowStartDatetime != null &&
            targetItem.ShowStartDatetime <= dateTimeNow &&
            targetItem.ShowEndDatetime != null &&
            dateTimeNow < (DateTime)targetItem.ShowEndDatetime) 
        {
            // A player record whose next show time is at or after the current Japan time hides the
            // notice unless the caller asks to ignore it. With no record there is no such limit.
            if (!ignoreNextShowDatetime && notic != null && notic.NextShowDatetime >= LSDateTime.JapanNow) {
                return false;
            }
        }
        else
        {
            return false;
        }

        // 条件
        foreach (var item in Context.NoticeRequires.FindAllByNoticeId(targetItem.Id)) {
            if (!item.IsNoticeRequires()) {
                return false;
            }
        }

        // 全ての条件に合致している。
        return true;
    }
}
