/*
 * Fetches every friend profile from HSPLine in pages of 200 and joins the pages into one list. It
 * follows the offset recursively until the reported total is reached or a page comes back empty.
 * It rejects before any query unless LSHSPManager reports an explicit login, and it resolves to an
 * empty sequence for guests.
 */
using System.Collections.Generic;

public class LSFriendProfileLoader
{
    private const int FRIENDS_PER_REQUEST = 200;

    public EVVEVEX.Promise.IPromise<IEnumerable<HSPLine.HSPLineProfile>> Load()
    {
        return this.Load(0);
    }

    public EVVEVEX.Promise.IPromise<IEnumerable<HSPLine.HSPLineProfile>> Load(int offset)
    {
        LSHSPManager instance = SE9Singleton<LSHSPManager>.Instance;
        if (!instance.OnceLoggedInExplicitly)
        {
            return EVVEVEX.Promise.Promise<IEnumerable<HSPLine.HSPLineProfile>>.Reject("Not yet logged in to HSP.");
        }
        if (instance.LoggedInAsGuest)
        {
            return EVVEVEX.Promise.Promise<IEnumerable<HSPLine.HSPLineProfile>>.Resolve(System.Linq.Enumerable.Empty<HSPLine.HSPLineProfile>());
        }
        return LSHSPUtil.EnsureLoggedInToHSP(true).Then(delegate (EVVEVEX.Promise.IDeferred<IEnumerable<HSPLine.HSPLineProfile>> callback)
        {
            HSPLine.QueryLineFriends(offset, FRIENDS_PER_REQUEST, new HSPQueryLineFriendsCallback(delegate (List<HSPLine.HSPLineProfile> friends, int totalLineFriendCount, HSPResult result)
            {
                if (!result.IsSuccess())
                {
                    callback.OnFailure(result);
                }
                else if (offset + friends.Count >= totalLineFriendCount || friends.Count == 0)
                {
                    callback.OnSuccess(friends);
                }
                else
                {
                    // The next page starts at offset + 200, not offset + friends.Count. A failure
                    // in any later page rejects the whole load, and the pages already fetched are
                    // dropped.
                    this.Load(offset + FRIENDS_PER_REQUEST).Then(delegate (IEnumerable<HSPLine.HSPLineProfile> tailFriends)
                    {
                        friends.AddRange(tailFriends);
                        callback.OnSuccess(friends);
                    }).Catch(delegate (object x)
                    {
                        callback.OnFailure(x);
                    });
                }
            }));
        });
    }
}
