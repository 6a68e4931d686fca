/*
 * Singleton cache of all friend profiles, loaded once through LSFriendProfileLoader and reused
 * until a forced refresh. Like LSFriendManager, it guards loads with a requesting flag polled by a
 * coroutine, so overlapping callers queue and then read the stored list. When the application
 * pauses, each cached profile writes its held images to disk.
 */
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSFriendProfileManager : SE9Singleton<LSFriendProfileManager>
{
    private List<LSFriendProfile> cache;
    private bool requesting;

    public bool Cached
    {
        get
        {
            return this.cache != null;
        }
    }

    public IPromise<IEnumerable<LSFriendProfile>> LoadFromCacheOrFromHSP(bool forceRefreshCache = false)
    {
        IDeferred<IEnumerable<LSFriendProfile>> d = Promise.Defer<IEnumerable<LSFriendProfile>>();
        base.StartCoroutine(this.WaitForAnotherRequestFinished(delegate
        {
            if (this.cache != null && !forceRefreshCache)
            {
                // Resolves with the cached list itself, so every caller shares one list.
                d.Resolve(this.cache);
            }
            else
            {
                this.requesting = true;
                LSFriendProfileLoader lsfriendProfileLoader = new LSFriendProfileLoader();
                lsfriendProfileLoader.Load().Then(delegate (IEnumerable<HSPLine.HSPLineProfile> friends) 
                {
                    // A refresh builds new wrappers, so textures and version memos held by the
                    // previous LSFriendProfile objects are not carried over.
                    List<LSFriendProfile> list = (from x in friends
                                                  select new LSFriendProfile(x)).ToList<LSFriendProfile>();
                    return list;
                }).Callback(delegate (bool succeeded, List<LSFriendProfile> friends, object error)
                {
                    // Cleared on both outcomes, and a failure keeps the previous cache.
                    this.requesting = false;
                    if (succeeded)
                    {
                        Debug.Log(friends.Count + " friends loaded.");
                        this.cache = friends;
                        d.Resolve(friends);
                    }
                    else
                    {
                        d.Reject(error);
                    }
                });
            }
        }));
        return d.Promise;
    }

    /// <summary>
    /// Returns null when no cached profile has this hashed id, and throws until the first load
    /// succeeds.
    /// </summary>
    public LSFriendProfile GetFromCache(string hashedMid)
    {
        if (this.cache == null)
        {
            throw new InvalidOperationException("Friend Profile cache not yet loaded.");
        }
        return this.cache.Find((LSFriendProfile x) => x.EncryptedMid == hashedMid);
    }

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
    /// Unity calls this on pause and on resume, but only a pause with a loaded cache triggers the
    /// saves.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused && this.Cached)
        {
            foreach (LSFriendProfile i in this.cache)
            {
                i.SaveProfileImage();
            }
        }
    }
}
