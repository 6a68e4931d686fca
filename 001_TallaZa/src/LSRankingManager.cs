/*
 * Provides the friends ranking and caches it in rankingList after the first successful load. The
 * callback form loads friends through LSFriendManager and then asks GetRankingAPI to rank them.
 * The promise form wraps it and answers guests with a single fixed Nonpu entry. LoadRankingScore
 * builds on the promise form to pair each given friend with its ranking entry.
 */
using System.Collections.Generic;
using TallaZa.Data;
using EVVEVEX.Promise;
using System.Linq;

public class LSRankingManager : SE9Singleton<LSRankingManager> {
    /// <summary>
    /// ランキング列
    /// </summary>
    public List<GetRankingContainer> rankingList = null;

    public LSRankingManager() {
    }

    public IPromise<IEnumerable<GetRankingContainer>> GetRanking(bool forceReloading) {
        LSHSPManager hsp = SE9Singleton<LSHSPManager>.Instance;
        // Guests get the fixed list without touching the cache or the server.
        if (hsp.LoggedInAsGuest) {
            UnityEngine.Debug.Log("Use ranking list containing only nonpu.");
            List<GetRankingContainer> nonPuRanking = new List<GetRankingContainer>();
            nonPuRanking.Add(new GetRankingContainer((int) GetRankingContainer.RankingType.Nonpu, "2000000000000000", 0));
            return Promise<IEnumerable<GetRankingContainer>>.Resolve(nonPuRanking);
        }

        var promise = Promise.Defer<IEnumerable<GetRankingContainer>>();
        GetRanking(forceReloading, (succeeded, ranking) => {
            if (succeeded) {
                promise.Resolve(ranking);
            } else {
                // Rejects with the localized common error text; the cause of the failure is not
                // passed on.
                promise.Reject(Localization.instance.Get("CommonErrorDialogMessage"));
            }
        });
        return promise.Promise;
    }
    
    public void GetRanking (bool forceReloading, System.Action<bool, List<GetRankingContainer>> callBack) {
        // A cached list is returned only when not forcing a reload; a null list, meaning nothing
        // has loaded yet, always goes to the server.
        if (!forceReloading && rankingList != null) {
            callBack (true, rankingList);
            return;
        }
        
        // 未取得 
        LSFriendManager.CacheRefreshOptions option = forceReloading ? LSFriendManager.CacheRefreshOptions.ForceRefresh : LSFriendManager.CacheRefreshOptions.Normal;
        
        SE9Singleton<LSFriendManager>.Instance.LoadAllFromCacheOrServer (true, option).Callback ((succeeded, allFriends, error) => {
            if (succeeded == false) {
                callBack(false, null);
                return;
            }
            APISingletonModel<GetRankingAPI>.Instance.GetRanking(new List<LSFriend>(allFriends), true, (apiResult, sortedRanking) => {
                if (!apiResult.IsSucceeded) {
                    callBack(false, null);
                    return;
                }
                
                // Only a successful API call replaces the cache, so a failed reload keeps the
                // previous list.
                rankingList = sortedRanking; 
                callBack(true, sortedRanking);
            });
        });
        return;
    }

    /// <summary>
    /// ランキング情報からフレンドごとのスコアを取得する。
    /// </summary>
    /// <param name="forceReloading"> trueの場合、キャッシュを使わず、再度ロードしなおす。</param>
    /// <param name="friends">Friends.</param>
    public IPromise<Dictionary<LSFriend,GetRankingContainer>> LoadRankingScore(bool forceReloading, IEnumerable<LSFriend> friends) {
        return GetRanking(forceReloading).Then((IEnumerable<GetRankingContainer> rankingList, IDeferred<Dictionary<LSFriend, GetRankingContainer>> callback) => {
            // Grouping before ToDictionary keeps the first entry per player id, so duplicate ids
            // do not throw.
            var friendIdsToScore = rankingList
                .GroupBy(x => x.player_id)
                .ToDictionary(x => x.Key, x => x.First());

            // Distinct prevents a duplicate-key exception; a friend with no ranking entry maps to
            // null because TryGetValue leaves the out value at its default.
            var friendsAndScores = friends.Distinct().ToDictionary(friend => friend, friend => {
                GetRankingContainer ranking;
                friendIdsToScore.TryGetValue(friend.playerId, out ranking);
                return ranking;
            });
            callback.OnSuccess(friendsAndScores);
        });
    }
}
