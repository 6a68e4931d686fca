/*
 * Keeps one in-memory list of friends on this singleton and serves filtered views of it. It loads
 * the list from the server when the list is absent or a refresh is requested. A load first gets
 * profiles from LSFriendProfileManager, collects their hashed ids, and asks FriendsAPI for the
 * matching friend records. The requesting flag and a coroutine that polls it each frame queue
 * overlapping loads, so a later caller waits and then reads the stored result instead of starting
 * a second request. The lookup methods read only the cache and throw until a load has succeeded.
 */
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LSFriendManager : SE9Singleton<LSFriendManager>
{
    /// <summary>
    /// Null until the first successful server load, and replaced as a whole on each reload.
    /// </summary>
    private List<LSFriend> cache;

    /// <summary>
    /// True while a server load started by LoadAllFromCacheOrServer is pending;
    /// WaitForAnotherRequestFinished waits on it.
    /// </summary>
    private bool requesting;

    public bool Cached
    {
        get
        {
            return this.cache != null;
        }
    }

    /// <summary>
    /// Builds a new LSFriend on every read, and the lookup methods test for its id string and
    /// player id 2.
    /// </summary>
    public LSFriend Nonpu
    {
        get
        {
            return new LSFriend("2000000000000000", 2);
        }
    }

    public List<LSFriend> NonpuList
    {
        get
        {
            List<LSFriend> list = new List<LSFriend>();
            list.Add(this.Nonpu);
            return list;
        }
    }

    public IPromise<IEnumerable<LSFriend>> LoadAllFromCacheOrServer(bool containsNonpu, LSFriendManager.CacheRefreshOptions cacheRefreshOptions = LSFriendManager.CacheRefreshOptions.None)
    {
        return this.LoadAllFromCacheOrServer(containsNonpu, LSFriendManager.FriendFilterType.All, cacheRefreshOptions);
    }

    public IPromise<IEnumerable<LSFriend>> LoadAllFromCacheOrServer(bool containsNonpu, LSFriendManager.FriendFilterType type, LSFriendManager.CacheRefreshOptions cacheRefreshOptions = LSFriendManager.CacheRefreshOptions.None)
    {
        // Either refresh flag forces a server round trip, but only RefreshFriendLineProfile also
        // makes the profile manager skip its own cache. With options = 1, the server is called and
        // cached profiles are reused. With options = 2 or 3, both values here are true.
        bool refreshFriendGameData = (cacheRefreshOptions & LSFriendManager.CacheRefreshOptions.RefreshFriendGameData) == LSFriendManager.CacheRefreshOptions.RefreshFriendGameData || (cacheRefreshOptions & LSFriendManager.CacheRefreshOptions.RefreshFriendLineProfile) == LSFriendManager.CacheRefreshOptions.RefreshFriendLineProfile;
        bool refreshLineProfileCache = (cacheRefreshOptions & LSFriendManager.CacheRefreshOptions.RefreshFriendLineProfile) == LSFriendManager.CacheRefreshOptions.RefreshFriendLineProfile;
        IDeferred<IEnumerable<LSFriend>> d = Promise.Defer<IEnumerable<LSFriend>>();
        // The cache check runs only after any earlier load has finished, so a caller queued behind
        // a load gets what that load stored.
        base.StartCoroutine(this.WaitForAnotherRequestFinished(delegate
        {
            if (this.cache != null && !refreshFriendGameData)
            {
                d.Resolve(this.FilterFriends(this.cache, containsNonpu, type));
                return;
            }
            this.requesting = true;
            this.LoadAllFromServer(refreshLineProfileCache).Callback(delegate (bool resolved, IEnumerable<LSFriend> friends, object error)
            {
                // Cleared on both outcomes, and a failed load leaves the previous cache in place.
                this.requesting = false;
                if (resolved)
                {
                    // The unfiltered list is what gets cached, so the filter and the Nonpu entry
                    // are applied per call and never stored.
                    this.cache = friends.ToList<LSFriend>();
                    d.Resolve(this.FilterFriends(friends, containsNonpu, type));
                    return;
                }
                d.Reject(error);
            });
        }));
        return d.Promise;
    }

    /// <summary>
    /// Leaves this manager's cache and requesting flag alone. A rejection carries either the
    /// profile manager's error or the failed LSAPIResponse.
    /// </summary>
    public IPromise<IEnumerable<LSFriend>> LoadAllFromServer(bool refreshLineProfileCache)
    {
        IDeferred<IEnumerable<LSFriend>> d = Promise.Defer<IEnumerable<LSFriend>>();
        SE9Singleton<LSFriendProfileManager>.Instance.LoadFromCacheOrFromHSP(refreshLineProfileCache).Callback(delegate (bool resolved, IEnumerable<LSFriendProfile> profiles, object error)
        {
            if (!resolved)
            {
                d.Reject(error);
                return;
            }
            List<string> encryptedMids = (from x in profiles
                                        select x.EncryptedMid).ToList<string>();
            FriendsAPI.Instance.GetFriendList(encryptedMids, delegate (LSAPIResponse resp, List<LSFriend> friends)
            {
                if (resp.IsSucceeded)
                {
                    d.Resolve(friends);
                    return;
                }
                d.Reject(resp);
            });
        });
        return d.Promise;
    }

    public IEnumerable<LSFriend> GetAllFromCache(bool containNonpu, LSFriendManager.FriendFilterType filterType)
    {
        if (this.cache == null)
        {
            throw new InvalidOperationException("Friend cache not yet loaded.");
        }
        return this.FilterFriends(this.cache, containNonpu, filterType);
    }

    public LSFriend GetFromCache(string hashedMid, bool allowNonpu)
    {
        if (this.cache == null)
        {
            throw new InvalidOperationException("Friend cache not yet loaded.");
        }
        if (allowNonpu && hashedMid == "2000000000000000")
        {
            return this.Nonpu;
        }
        // Returns null when no cached friend matches. The Nonpu id is recognised only when
        // allowNonpu is set, and it is checked before the cache is searched.
        return this.cache.Find((LSFriend x) => x.HashedMid == hashedMid);
    }

    public LSFriend FindByPlayerIdFromCache(int playerId, bool allowNonpu = false)
    {
        if (this.cache == null)
        {
            throw new InvalidOperationException("Friend cache not yet loaded.");
        }
        if (allowNonpu && playerId == 2)
        {
            return this.Nonpu;
        }
        return this.cache.Find((LSFriend x) => x.playerId == playerId);
    }

    public LSFriend FindByHspMemberNoFromCache(string hspMemberNo, bool allowNonpu)
    {
        if (this.cache == null)
        {
            throw new InvalidOperationException("Friend cache not yet loaded.");
        }
        if (allowNonpu && hspMemberNo == "2000000000000000")
        {
            return this.Nonpu;
        }
        return this.cache.Find((LSFriend x) => x.hspMemberNo == hspMemberNo);
    }

    /// <summary>
    /// Always allows the Nonpu match. If the cache is not loaded, it returns fallbackName, unless
    /// exceptionUnlessCached is set, in which case the InvalidOperationException is rethrown. It
    /// also returns fallbackName when no friend matches or the friend has no profile.
    /// </summary>
    public string GetFriendNameFromCacheByPlayerId(int playerId, string fallbackName = null, bool exceptionUnlessCached = false)
    {
        LSFriendManager instance = SE9Singleton<LSFriendManager>.Instance;
        LSFriendProfile lsfriendProfile = null;
        try
        {
            LSFriend lsfriend = instance.FindByPlayerIdFromCache(playerId, true);
            if (lsfriend != null)
            {
                lsfriendProfile = lsfriend.LineProfile;
            }
        }
        catch (InvalidOperationException)
        {
            if (exceptionUnlessCached)
            {
                throw;
            }
        }
        return (lsfriendProfile == null) ? fallbackName : lsfriendProfile.GetDisplayName(16);
    }

    public string GetFriendNameFromCacheByHspMemberNo(string hspMemberNo, string fallbackName = null, bool exceptionUnlessCached = false)
    {
        LSFriendManager instance = SE9Singleton<LSFriendManager>.Instance;
        LSFriendProfile lsfriendProfile = null;
        try
        {
            LSFriend lsfriend = instance.FindByHspMemberNoFromCache(hspMemberNo, true);
            if (lsfriend != null)
            {
                lsfriendProfile = lsfriend.LineProfile;
            }
        }
        catch (InvalidOperationException)
        {
            if (exceptionUnlessCached)
            {
                throw;
            }
        }
        return (lsfriendProfile == null) ? fallbackName : lsfriendProfile.GetDisplayName(16);
    }

    /// <summary>
    /// Checks the flag before the first yield, so with no load pending the action runs during the
    /// StartCoroutine call itself. Otherwise it runs on the first frame the flag is false.
    /// </summary>
    private IEnumerator WaitForAnotherRequestFinished(Action action)
    {
        while (this.requesting)
        {
            yield return null;
        }
        action();
        yield break;
    }

    /// <summary>
    /// Returns a lazy query over the given sequence, not a copy, with the Nonpu entry appended last
    /// when requested. An unknown enum value throws at call time.
    /// </summary>
    private IEnumerable<LSFriend> FilterFriends(IEnumerable<LSFriend> friends, bool containNonpu, LSFriendManager.FriendFilterType type)
    {
        IEnumerable<LSFriend> enumerable;
        switch (type)
        {
            case LSFriendManager.FriendFilterType.All:
                enumerable = friends;
                break;
            case LSFriendManager.FriendFilterType.OnlyGamePlayers:
                enumerable = friends.Where((LSFriend x) => x.IsRegistered);
                break;
            case LSFriendManager.FriendFilterType.WithoutGamePlayers:
                enumerable = friends.Where((LSFriend x) => !x.IsRegistered);
                break;
            default:
                throw new NotSupportedException("Unknown filter type: " + type);
        }
        if (containNonpu)
        {
            enumerable = enumerable.Concat(this.NonpuList);
        }
        return enumerable;
    }

    /// <summary>
    /// Flag values combine bitwise, for example 1 | 2 = 3 for both refreshes. Normal and
    /// ForceRefresh are aliases of None and RefreshFriendGameData.
    /// </summary>
    [Flags]
    public enum CacheRefreshOptions
    {
        None = 0,
        RefreshFriendGameData = 1,
        RefreshFriendLineProfile = 2,

        Normal = None,
        ForceRefresh = RefreshFriendGameData,
    }

    public enum FriendFilterType
    {
        All,
        OnlyGamePlayers,
        WithoutGamePlayers
    }
}
