/*
 * Wraps a native ranking object that the plugin identifies by an integer number, and forwards
 * every query to HSPUnityPluginController. Instance getters read values live from the native side.
 * The static and instance query methods all follow one pattern: take a fresh handler number, store
 * the callback under it in sHandlerMap if one is given, then pass that number to the native call.
 * The finalizer hands the ranking number to the controller's release list rather than freeing it
 * here. HSPRankingKey bundles a factor and a period, and QueryScores flattens a list of these keys
 * into parallel arrays.
 */
using System;
using System.Collections.Generic;

public class HSPRanking {

    // HSPRankingPeriod
    public enum HSPRankingPeriod
    {
        /// <summary>
        /// These numbers matter beyond C#: callers cast periods to int before passing them to the
        /// plugin, and GetPeriods casts plugin ints back. Renumbering a member would change which
        /// period the native side sees.
        /// </summary>
        HSP_RANKINGPERIOD_DAILY = 0,
        HSP_RANKINGPERIOD_WEEKLY = 1,
        HSP_RANKINGPERIOD_MONTHLY = 2,
        HSP_RANKINGPERIOD_TOTAL = 3,
    };

    // HSPRankingScope
    public enum HSPRankingScope
    {
        /// <summary>
        /// Scope is sent to the plugin as its int value through QueryScoresByScope and
        /// QueryPreviousScoresByScope, so these numbers must stay as they are.
        /// </summary>
        HSP_RANKINGSCOPE_ALL = 0,
        HSP_RANKINGSCOPE_FRIEND = 1,
    };

	/*-----------------------------------------------------------
	 内部クラス
	------------------------------------------------------------*/
	// ランキングキー情報管理
	public class HSPRankingKey
    {
        /// <summary>
        /// The fields are set only through getRankingKey. A key made with the bare constructor
        /// holds factor 0 and period 0, which is HSP_RANKINGPERIOD_DAILY.
        /// </summary>
        private int mFactor;
        private HSPRankingPeriod mPeriod;

        public HSPRankingKey()
        {
        }

        public int getFactor()
        {
            return mFactor;
        }

        public HSPRankingPeriod getPeriod()
        {
            return mPeriod;
        }

        /// <summary>
        /// Factory that fills both private fields. For example, getRankingKey(7,
        /// HSP_RANKINGPERIOD_TOTAL) yields a key whose getPeriod() cast to int is 3.
        /// </summary>
        public static HSPRankingKey getRankingKey(int factor, HSPRankingPeriod period)
        {
            HSPRankingKey r = new HSPRankingKey();
            r.mFactor = factor;
            r.mPeriod = period;
            return r;
        }
    }

	/*-----------------------------------------------------------
	 コールバック用 Interface群
	------------------------------------------------------------*/
	// ランキング一括取得 コールバック
	public interface HSPLoadRankingsCB
    {
        void OnRankingsLoad(List<HSPRanking> rankings, int repFactor, HSPRankingPeriod repPeriod, HSPResult result);
    }

	// ランキング取得 コールバック
	public interface HSPLoadRankingCB
    {
        void OnRankingLoad(HSPRanking ranking, HSPResult result);
    }

	// スコア取得 コールバック
	public interface HSPQueryScoresCB
    {
        void OnScoresReceive(List<HSPScore> scores, HSPResult result);
    }

	// スコア登録 コールバック
	public interface HSPReportRankingCB
    {
        void OnRankingReport(HSPResult result);
    }

	// スコア群取得 コールバック
	public interface HSPQueryScoresByScopeCB
    {
        void OnScoresReceive(HSPScore myScore, List<HSPScore> scores, HSPResult result);
    }

	// スコア群取得&memberNo周辺取得 コールバック
	public interface HSPQueryScoresAroundMemberNoCB
    {
        void OnScoresReceive(List<HSPScore> scores, HSPResult result);
    }

	/*-----------------------------------------------------------
	 メンバ変数
	------------------------------------------------------------*/
	// ランキング管理の内部番号
	private int mRankingNum;

	/*-----------------------------------------------------------
	 コンストラクタ
	------------------------------------------------------------*/
	public HSPRanking( int rankingNum )
    {
        HSPUnityPlugin.Log("[HSPRanking] HSPRanking : " + rankingNum);
        mRankingNum = rankingNum;
    }
	/// <summary>
	/// Runs when the garbage collector finalizes this object. It adds the ranking number to the
	/// controller's release list and makes no native release call itself.
	/// </summary>
	~HSPRanking()
	{
		HSPUnityPlugin.Log("[HSPRanking] ~HSPRanking : " + mRankingNum);
		HSPUnityPluginController.sReleaseObjectList.Add(mRankingNum);
    }

	/*-----------------------------------------------------------
	 メンバメソッド
	------------------------------------------------------------*/
	// ランキング情報文字列化(開発者向け)
	public override string ToString()
    {
        HSPUnityPlugin.Log("[HSPRanking] ToString");
        // Nothing is cached. Each getter logs and then asks the plugin again for the value, using
        // mRankingNum.
        return HSPUnityPluginController.hsp_ranking_toString(mRankingNum);
    }

	// このランキングの factor 値を得る
	public int GetFactor()
    {
        HSPUnityPlugin.Log("[HSPRanking] GetFactor");
        return HSPUnityPluginController.hsp_ranking_getFactor(mRankingNum);
    }

	// このランキングの商品マスタで登録した名前
	public string GetName()
    {
        HSPUnityPlugin.Log("[HSPRanking] GetName");
        return HSPUnityPluginController.hsp_ranking_getName(mRankingNum);
    }

	// このランキングで利用できる期間の一覧
	// 現在はDAILY, WEEKLY, MONTHLY, TOTALの４種類
	// ユーザが任意に増やすことはできません
	public List<HSPRankingPeriod> GetPeriods()
    {
        HSPUnityPlugin.Log("[HSPRanking] GetPeriods");
        // The first integer read from the returned string is the count of periods, and each
        // following integer is one period value. If the reads yield 2, 0, 3, the result is [DAILY,
        // TOTAL].
        string handleString = HSPUnityPluginController.hsp_ranking_getPeriods(mRankingNum);
        List<HSPRankingPeriod> periods = new List<HSPRankingPeriod>();
        int size = 0;
        // GetIntValue takes the string by ref, and the loop reads successive values from that same
        // variable. A count of 0 leaves the list empty.
        HSPUnityPlugin.GetIntValue(ref handleString, ref size);
        for (int i = 0; i < size; i++)
        {
            int period = 0;
            HSPUnityPlugin.GetIntValue(ref handleString, ref period);
            periods.Add((HSPRankingPeriod)period);
        }
        return periods;
    }

	// このランキングの商品マスタで登録した単位
	public string GetUnit()
    {
        HSPUnityPlugin.Log("[HSPRanking] GetName");
        return HSPUnityPluginController.hsp_ranking_getUnit(mRankingNum);
    }

	// このランキングで指定した期間について、最後にランキングがリセットされた日時を取得します
	public DateTime GetResetDate(HSPRankingPeriod period)
    {
        HSPUnityPlugin.Log("[HSPRanking] GetResetDate");
        string resetDateStr = HSPUnityPluginController.hsp_ranking_getResetDate(mRankingNum, (int)period);
        DateTime resetDate = new DateTime();
        // A null string from the plugin returns default(DateTime), which is DateTime.MinValue, not
        // an exception.
        if (resetDateStr == null)
        {
            return resetDate;
        }
        // The string must be exactly 14 digits in year-month-day-hour-minute-second order.
        // Otherwise ParseExact throws a FormatException. InvariantCulture keeps parsing the same
        // whatever the device locale is.
        resetDate = DateTime.ParseExact(resetDateStr, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
        return resetDate;
    }

	// 一括取得
    // ランキング情報取得を行います
	public static void LoadRankings(int gameNo, HSPLoadRankingsCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] LoadRankings");
        // The handler number links the later native reply to this callback. With a null callback
        // the request is still sent, but no handler is stored under the key.
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // This method is static and uses only gameNo, so it needs no HSPRanking instance and can
        // supply instances to OnRankingsLoad.
        HSPUnityPluginController.hsp_ranking_loadRankings(gameNo, key);
    }

	// ランキング情報取得を行います
	public static void LoadRanking(int gameNo, int factor, HSPLoadRankingCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] LoadRanking");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // This is the single-ranking form: factor picks which ranking of gameNo to load, and the
        // result arrives through OnRankingLoad.
        HSPUnityPluginController.hsp_ranking_loadRanking(gameNo, factor, key);
    }

	// ホスト機器にプレイヤーの最新スコアをサーバにより問い合わせて結果をプレイヤーデータに記録させる
	// これは毎時必要なわけではなく、leadboardを表示する直前くらいに呼びます
	public static void QueryScores(long memberNo, int gameNo, List<HSPRankingKey> rankingKeys, HSPQueryScoresCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryScores");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // rankingKeys must not be null. Its Count is read here, after the callback has already
        // been registered.
        int[] factors = new int[rankingKeys.Count];
        int[] periods = new int[rankingKeys.Count];
        int i = 0;
        // Builds parallel arrays, so factors[i] and periods[i] together describe the i-th key.
        // Keys (3, WEEKLY) and (5, TOTAL) become factors [3, 5] and periods [1, 3].
        foreach (HSPRankingKey rankingKey in rankingKeys)
        {
            factors[i] = rankingKey.getFactor();
            periods[i] = (int)rankingKey.getPeriod();
            i++;
        }
        HSPUnityPluginController.hsp_ranking_queryScores(memberNo, gameNo, factors, periods, key);
    }

	// ユーザが任意のランキングに参加していない場合に参加させます
	// 参加するランキングのfactorが必須です。extraDataは不要であればnullでもかまいません
	// スコアはサーバ側に保存されますが、プレイヤーデータには保存されません
	public static void ReportRankingScore(double score, int factor, String extraData, HSPReportRankingCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] ReportRankingScore");
        // A null extraData is replaced with an empty string, so the native call never receives
        // null for it.
        if (extraData == null)
        {
            extraData = String.Empty;
        }
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        HSPUnityPluginController.hsp_ranking_reportRankingScore(5337, (int)score, factor, extraData, key);
    }
	
	// 範囲取得
    // 現在のスコアを取得します
	public void QueryScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryScoresByScope");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // index and count are passed through unchanged; they are neither checked nor clamped here.
        // The previous-scores variant differs only in the native function it calls.
        HSPUnityPluginController.hsp_ranking_queryScoresByScope(mRankingNum, (int)scope, (int)period, index, count, key);
    }

	// 前回リセット時のスコアを取得します
	public void QueryPreviousScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryPreviousScoresByScope");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        HSPUnityPluginController.hsp_ranking_queryPreviousScoresByScope(mRankingNum, (int)scope, (int)period, index, count, key);
    }

	// 現在のスコアを取得します(idを指定)
	public void QueryScoresAroundMemberNo(long memberNo, HSPRankingPeriod period, int upCount, int downCount, HSPQueryScoresAroundMemberNoCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryScoresAroundMemberNo");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // upCount and downCount go to the plugin unchanged and are not checked here. The
        // previous-reset variant below uses the same arguments.
        HSPUnityPluginController.hsp_ranking_queryScoresAroundMemberNo(mRankingNum, memberNo, (int)period, upCount, downCount, key);
    }

	// 前回リセット時のスコアを取得します(id指定)
	public void QueryPreviousScoresAroundMemberNo(long memberNo, HSPRankingPeriod period, int upCount, int downCount, HSPQueryScoresAroundMemberNoCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryPreviousScoresAroundMemberNo");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        HSPUnityPluginController.hsp_ranking_queryPreviousScoresAroundMemberNo(mRankingNum, memberNo, (int)period, upCount, downCount, key);
    }

	// 現在のスコアを取得します(memberNoリストを指定)
	public void QueryScoresByScopeInMembers(List<long> memberNos, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryScoresByScopeInMembers");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        // Copies the member numbers into an array in list order. memberNos must be non-null, and
        // an empty list sends a zero-length array.
        long[] ids = new long[memberNos.Count];
        int i = 0;
        foreach (long id in memberNos)
        {
            ids[i] = id;
            i++;
        }
        HSPUnityPluginController.hsp_ranking_queryScoresByScopeInMembers(mRankingNum, ids, (int)period, index, count, key);
    }

	// 前回リセット時のスコアを取得します(memberNoリストを指定)
	public void QueryPreviousScoresByScopeInMembers(List<long> memberNos, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB callback)
    {
        HSPUnityPlugin.Log("[HSPRanking] QueryPreviousScoresByScopeInMembers");
        int key = HSPUnityPluginController.getHandlerNum();
        if (callback != null)
        {
            HSPUnityPluginController.sHandlerMap.Add(key, callback);
        }
        long[] ids = new long[memberNos.Count];
        int i = 0;
        foreach (long id in memberNos)
        {
            ids[i] = id;
            i++;
        }
        // This has the same argument handling as QueryScoresByScopeInMembers; only the native
        // entry point differs, selecting scores from the previous reset.
        HSPUnityPluginController.hsp_ranking_queryPreviousScoresByScopeInMembers(mRankingNum, ids, (int)period, index, count, key);
    }
}
