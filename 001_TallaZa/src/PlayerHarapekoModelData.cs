/*
 * Holds the client-side state of one player's harapeko, which is a creature that wants listed feed
 * items before a deadline and then grants rewards. The state can be built from an API response
 * dictionary, and `Replace` copies it field by field onto a live instance. Feeding, exchange
 * feeding, asking friends for help, receiving rewards, creating on the server and refreshing all
 * go through API calls or retriable actions. Each of those merges the returned server state into
 * this object with `Replace`, then reports through a callback and the `OnUpdated` or
 * `OnRewardsReceived` events. Reward status is read from the street's local harapeko record first
 * and from server reward receivers second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TallaZa.Data;


public class PlayerHarapekoModelData : IAssetBundleRequirer
{
    /// <summary>
    /// Marks an instance with no server id yet; the refresh request sends a null id instead of this
    /// value.
    /// </summary>
    const int UNKNOWN_ID = -1;

    /// <summary>
    /// Backing set for the friends already asked for help; it is never replaced, only cleared and
    /// refilled, so readers of the getter always see the live set.
    /// </summary>
    HashSet<int> askedFriendIdsForHelp;

    /// <summary>
    /// `alreadyCreatedOnServer` defaults to true, so only callers that pass false can later use
    /// `CreateOnServer` or the create branch of `UpdateFromServer`.
    /// </summary>
    public PlayerHarapekoModelData(GameContext context, int playerId,
        HarapekoData masterData = null,
        bool alreadyCreatedOnServer = true)
    {
        // Collections start empty rather than null, so LINQ reads such as `GetEatenItemsCount` and
        // `HasReceivedRewards` work before any server data arrives.
        this.Id = UNKNOWN_ID;
        this.Context = context;
        this.PlayerId = playerId;
        this.MasterData = masterData;
        this.AlreadyCreatedOnServer = alreadyCreatedOnServer;
        this.FeedHistories = new PlayerHarapekoFeedHistory[0];
        this.Rewards = new HarapekoRewardBase[0];
        this.askedFriendIdsForHelp = new HashSet<int>();
        this.rewardReceivers = new PlayerHarapekoRewardReceiver[0];
    }

    /// <summary>
    /// Raised after a feed, an exchange feed, a create or a refresh has merged server state into
    /// this object, always after the caller's callback has run.
    /// </summary>
    public event Action<PlayerHarapekoModelData>
        OnUpdated;
    /// <summary>
    /// Raised only after a successful `ReceiveRewards`, after its callback has run.
    /// </summary>
    public event Action<PlayerHarapekoModelData>
        OnRewardsReceived;

    public int Id
    { get; set; }

    public GameContext Context
    {
        get; set;
    }

    public string Name
    {
        get
        {
            return (MasterData != null) ? MasterData.Name : string.Empty;
        }
    }

    public int PlayerId
    {
        get;
        set;
    }

    public HarapekoData MasterData
    {
        get;
        set;
    }

    public DateTime LimitDateTime
    { get; set; }

    public PlayerHarapekoStatus Status
    {
        get;
        set;
    }

    public string Message
    {
        get
        {
            return (MasterData != null) ? MasterData.WordsStart : string.Empty;
        }
    }

    public IEnumerable<HarapekoData.FeedItem> WantItems
    {
        get
        {
            return (MasterData != null) ? MasterData.FeedItems :
                Enumerable.Empty<HarapekoData.FeedItem>();
        }
    }

    public HarapekoAssetDescription AssetDescription {
        get
        {
            if (MasterData == null)
            {
                return null;
            }

            return MasterData.AssetDescription;
        }
    }

    /// <summary>
    /// Each history lists items and counts fed in one event; `GetEatenItemsCount` sums across all
    /// of them.
    /// </summary>
    public IEnumerable<PlayerHarapekoFeedHistory> FeedHistories
    {
        get;
        set;
    }

    public int FriendHelpRemainCount
    { get; set; }

    public float PositionX
    { get; set; }

    /// <summary>
    /// The local record wins when its status is Received, RequestedButNotConnected or
    /// RequestedAndRefused; any other status, or no local record, falls through to the server-side
    /// receiver entry for the current player.
    /// </summary>
    public bool HasReceivedRewards
    {
        get
        {
            if (LocalData != null)
            {
                switch (LocalData.RewardsStatus)
                {
                case player_local_harapekos_rewards_status.Received:
                    return true;
                case player_local_harapekos_rewards_status.RequestedButNotConnected:
                    return false;
                case player_local_harapekos_rewards_status.RequestedAndRefused:
                    return false;
                }
            }

            // Without an entry marked `IsMe`, the rewards count as not received.
            var rewardReceiver = rewardReceivers.FirstOrDefault(x => x.IsMe);
            if (rewardReceiver == null)
            {
                return false;
            }

            return rewardReceiver.HasAlreadyReceived;
        }
    }

    public IEnumerable<HarapekoRewardBase> Rewards
    {
        get; set;
    }

    public Item ExchangeItem
    {
        get
        {
            if (MasterData == null)
            {
                return null;
            }
            return MasterData.ExchangeItem;
        }
    }

    /// <summary>
    /// The getter exposes the live set; the setter copies the values in, so the caller's sequence
    /// is enumerated once and not kept.
    /// </summary>
    public IEnumerable<int> AskedFriendIdsForHelp
    {
        get
        {
            return askedFriendIdsForHelp;
        }
        set
        {
            // Assigning null leaves the set empty, which is how a response without the
            // ask-for-help node is applied.
            askedFriendIdsForHelp.Clear();
            if (value != null)
            {
                askedFriendIdsForHelp.UnionWith(value);
            }
        }
    }

    /// <summary>
    /// Compares against the globally logged-in player from `LSGameManager`, not against `Context`,
    /// so any harapeko whose owner id differs counts as a friend's.
    /// </summary>
    public bool IsFriendHarapeko
    {
        get
        {
            int myPlayerId = LSGameManager.GameContext.Player.Id;
            return (PlayerId != myPlayerId);
        }
    }

    /// <summary>
    /// True only when there is at least one reward and the receipt checks in `HasReceivedRewards`
    /// report not yet received.
    /// </summary>
    public bool CanReceivRewards
    {
        get
        {
            return
                Rewards != null &&
                Rewards.Any() &&
                !HasReceivedRewards;
        }
    }

    /// <summary>
    /// Friend and own harapekos finish under different rules, as traced below.
    /// </summary>
    public bool IsAlreadyFinished
    {
        get
        {
            // For a friend's harapeko: finished when fully fed with nothing left to claim, or when
            // its time is up, whatever the local record says.
            if (IsFriendHarapeko)
            {
                if (Status == PlayerHarapekoStatus.FullyFed && !CanReceivRewards)
                {
                    return true;
                }

                if (Status == PlayerHarapekoStatus.TimeUp)
                {
                    return true;
                }
            }
            else
            {
                // For the player's own harapeko: finished when fully fed and rewards received, or
                // when the local record was marked `TimeUpAndGone` by `MarkAsTimedUpAndGone`; a
                // plain TimeUp status alone does not finish it.
                if (Status == PlayerHarapekoStatus.FullyFed && HasReceivedRewards)
                {
                    return true;
                }

                // A null local record skips this check, so an own harapeko with no local record
                // finishes only through the fully-fed path.
                if (LocalData != null &&
                    LocalData.LocalStatus == player_local_harapekos_local_status.TimeUpAndGone)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Set true by the constructor argument, by `CreateFromAPIResponse`, after a successful create,
    /// or when the create error reports the harapeko already exists.
    /// </summary>
    public bool AlreadyCreatedOnServer
    {
        get;
        private set;
    }
    /// <summary>
    /// Guards against overlapping create and refresh requests; both set it before the request and
    /// clear it in every completion branch.
    /// </summary>
    public bool NowUpdating
    {
        get;
        private set;
    }
    /// <summary>
    /// Holds the last error from a create or refresh, and is cleared to null on the next success.
    /// </summary>
    public object LastUpdateError
    {
        get;
        private set;
    }

    /// <summary>
    /// Looked up again on every access from the street's local harapeko collection, so it reflects
    /// that collection's current state and returns null while the collection is absent.
    /// </summary>
    public PlayerLocalHarapeko LocalData
    {
        get
        {
            var playerLocalHarapekos = LSGameManager.GameContext.Street.PlayerLocalHarapekos;
            if (playerLocalHarapekos == null)
            {
                return null;
            }
            return playerLocalHarapekos.Get(this, true);
        }
    }

    // ========================================================================
    //  Methods
    // ========================================================================

    public int GetEatenItemsCount(Item item)
    {
        if (item == null)
        {
            return 0;
        }

        // Sums the counts of matching entries across every history; for example, histories feeding
        // 2 and then 3 of the item give 5, and items that never match add 0.
        return
            FeedHistories
            .SelectMany(history =>
                        history.FeedItems
                        .Select(feedItem => (item.Equals(feedItem.Item) ?
                                             feedItem.Count : 0)))
                        .Sum();
    }

    /// <summary>
    /// Null input or a want entry without an item counts as nothing remaining.
    /// </summary>
    public int GetRemainingRequiredItemsQuantity(HarapekoData.FeedItem wantItem)
    {
        if (wantItem == null || wantItem.Item == null)
        {
            return 0;
        }

        int eatenItemsCount = GetEatenItemsCount(wantItem.Item);
        // Clamped at zero so overfeeding does not go negative; with Quantity 10 and 12 eaten the
        // result is 0 instead of -2.
        return Math.Max(0, wantItem.Quantity - eatenItemsCount);
    }

    //
    //  Want アイテム渡し
    //

    public void FeedItems(
        Dictionary<HarapekoData.FeedItem, int> fedWantItems,
        Action<LSFeedHarapekoAction.Result, PlayerHarapekoModelData, bool> callback)
    {
        // Rekeys the want-entry map by its Item using `EntityIdEqualityComparer`; two want entries
        // with equal items would make `ToDictionary` throw.
        var fedItems =
        fedWantItems.Keys.ToDictionary(wantItem => wantItem.Item,
                                       wantItem => fedWantItems[wantItem],
                                       new EntityIdEqualityComparer<Item>());
        FeedItems(fedItems, callback);
    }

    public void FeedItems(
        Dictionary<Item, int> fedItems,
        Action<LSFeedHarapekoAction.Result, PlayerHarapekoModelData, bool> callback)
    {
        FeedItems(fedItems, false, callback);
    }

    /// <summary>
    /// With `force` set, the quantity check is skipped and the request goes out whatever the player
    /// holds.
    /// </summary>
    public void FeedItems(
        Dictionary<Item, int> fedItems,
        bool force,
        Action<LSFeedHarapekoAction.Result, PlayerHarapekoModelData, bool> callback)
    {
        PlayerItemSet playerItems = LSGameManager.GameContext.Street.PlayerItems;

        // Every requested item must be covered by the player's stock; if any one falls short, the
        // callback gets a failed result with a null model and nothing is sent.
        if (!force &&
            !fedItems.All(fedItem => playerItems.GetQuantityOfPlayerItems(fedItem.Key) >= fedItem.Value))
        {
            Debug.LogWarning("current item quantity not enough.");
            callback(new LSFeedHarapekoAction.Result(false, null, null), null, false);
            return;
        }


        var action = new LSFeedHarapekoAction(this, fedItems);
        // The action is registered with the context's retriable request list before it runs.
        Context.RetriableRequestActions.Add(action);
        action.Execute()
            .Then(result =>
                {
                    // The third callback argument is true when the action resolved without an
                    // updated harapeko from the server, so local state was not merged.
                    bool sendingOnServerFailed = false;
                    if (result.UpdatedPlayerHarapeko != null)
                    {
                        // Copies the server's view onto this instance before the fully-fed check,
                        // so that check sees the new Status.
                        result.UpdatedPlayerHarapeko.Replace(this);
                    }
                    else
                    {
                        sendingOnServerFailed = true;
                    }

                    // Runs before the callback and event; it only sends when this is a friend's
                    // harapeko that is now fully fed.
                    SendLineMessageOnFullyFed();

                    callback(result, this, sendingOnServerFailed);

                    if (OnUpdated != null)
                    {
                        OnUpdated(this);
                    }
                })
            .Catch<LSFeedHarapekoAction.Result>(result =>
                {
                    // Retriable request errors are not reported as unexpected; every other
                    // exception is. The callback runs in both cases with `this` and false.
                    if (result.Exception != null && !(result.Exception is RetriableRequestError))
                    {
                        LSErrorReport.OnUnexpectedException(result.Exception, LSErrorReportType.UnexpectedException);
                    }
                    callback(result, this, false);
                });
    }

    //
    //  交換アイテム
    //

    public void FeedExchangeItems(HarapekoData.FeedItem targetFeedItem,
        Action<LSFeedHarapekoExchangeAction.Result, PlayerHarapekoModelData, bool> callback)
    {
        FeedExchangeItems(false, targetFeedItem, callback);
    }

    /// <summary>
    /// Pays with the master data's exchange item instead of the wanted item, covering whatever
    /// remains of `targetFeedItem`.
    /// </summary>
    public void FeedExchangeItems(bool force, HarapekoData.FeedItem targetFeedItem,
        Action<LSFeedHarapekoExchangeAction.Result, PlayerHarapekoModelData, bool> callback)
    {
        // A null callback becomes a no-op, so the early returns below can always invoke it.
        callback = callback ?? SE9UnityTools.Noop;

        // Reads `MasterData` directly, so it must be set before this is called.
        Item exchangeItem = MasterData.ExchangeItem;
        if (exchangeItem == null)
        {
            Debug.LogWarning("exchange item not specified.");
            callback(new LSFeedHarapekoExchangeAction.Result(false, null, null), null, false);
            return;
        }
        PlayerItemSet playerItems = LSGameManager.GameContext.Street.PlayerItems;

        // The exchange cost is scaled to what is still missing; see
        // `GetRemainingRequiredExchangeItemsQuantity`.
        int requiredQuantity = GetRemainingRequiredExchangeItemsQuantity(targetFeedItem.Item);

        if (!force &&
            playerItems.GetQuantityOfPlayerItems(exchangeItem) < requiredQuantity)
        {
            Debug.LogWarning("current item quantity not enough");
            callback(new LSFeedHarapekoExchangeAction.Result(false, null, null), null, false);
            return;
        }

        // Sends the computed quantity, so the server is asked for exactly the cost checked above.
        var action = new LSFeedHarapekoExchangeAction(
            this, exchangeItem, targetFeedItem.Item, requiredQuantity);
        Context.RetriableRequestActions.Add(action);
        action.Execute()
            .Then(result =>
                {
                    bool sendingOnServerFailed = false;
                    if (result.UpdatedPlayerHarapeko != null)
                    {
                        result.UpdatedPlayerHarapeko.Replace(this);
                    }
                    else
                    {
                        sendingOnServerFailed = true;
                    }

                    SendLineMessageOnFullyFed();

                    callback(result, this, sendingOnServerFailed);

                    if (OnUpdated != null)
                    {
                        OnUpdated(this);
                    }
                })
            .Catch<LSFeedHarapekoExchangeAction.Result>(result =>
                {
                    if (result.Exception != null && !(result.Exception is RetriableRequestError))
                    {
                        LSErrorReport.OnUnexpectedException(result.Exception, LSErrorReportType.UnexpectedException);
                    }
                    callback(result, this, false);
                });
    }

    // ========================================================================
    //  Helper Request
    // ========================================================================

    public void AskForHelp(LSFriend targetFriendData,
        Action<AskForHelpHarapekoAPI.Response> callback)
    {
        // On success, the server's remaining help count replaces the local one, and the friend's
        // id is added to the asked set so `HasAskedForHelp` reports it; a failed response changes
        // nothing.
        callback = callback ?? SE9UnityTools.Noop;

        APISingletonModel<AskForHelpHarapekoAPI>.Instance.Call(
            this, targetFriendData, resp =>
            {
                if (resp.Succeeded)
                {
                    FriendHelpRemainCount = resp.RemainingNumberOfHelpFriend;
                    askedFriendIdsForHelp.Add(targetFriendData.playerId);
                }

                callback(resp);
            });
    }

    public HarapekoData.FeedItem GetWantItem(Item item)
    {
        if (item == null)
        {
            return null;
        }

        // Returns the first want entry whose item equals the given one, or null when none matches.
        return WantItems.FirstOrDefault(wi => item.Equals(wi.Item));
    }

    /// <summary>
    /// Cost in exchange items is proportional to the missing share, rounded up. For example,
    /// ExchangeItemQuantity 5, Quantity 4 and 3 still missing give 5*3/4 = 3.75, which becomes 4;
    /// nothing missing costs 0.
    /// </summary>
    public int GetRemainingRequiredExchangeItemsQuantity(Item targetItem)
    {
        var wantItem = GetWantItem(targetItem);
        return Mathf.CeilToInt((float)wantItem.ExchangeItemQuantity * GetRemainingRequiredItemsQuantity(wantItem) / wantItem.Quantity);
    }

    // ========================================================================
    //  Rewards
    // ========================================================================

    public void ReceiveRewards(Action<bool> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        // Rewards are refused locally unless the harapeko is fully fed and its rewards are not yet
        // recorded as received.
        bool rejected = false;

        if (Status != PlayerHarapekoStatus.FullyFed)
        {
            Debug.LogWarning("harapeko not yet fully fed.");
            rejected = true;
        }
        else if (HasReceivedRewards)
        {
            Debug.LogWarning("rewards already received.");
            rejected = true;
        }

        if (rejected)
        {
            callback(false);
            return;
        }

        // The start of the receive is recorded and saved before the API call, so the attempt is
        // persisted even if no response arrives.
        LocalData.RecordAsReceivingActionStarted(this);
        LocalData.Context.GameContext.SaveChanges();
        APISingletonModel<ReceiveHarapekoRewardAPI>.Instance.Call(
            this, resp =>
            {
                // A logical refusal is recorded and saved, which makes `HasReceivedRewards` return
                // false through the RequestedAndRefused status.
                if (resp.RefusedByLogicalError)
                {
                    Debug.LogWarning("receive harapeko rewards refused by logical error");
                    LocalData.RecordAsRecivingActionRefused();
                    LocalData.Context.GameContext.SaveChanges();
                    callback(false);
                    return;
                }

                // Any other failure leaves the started record as it is and reports false.
                if (!resp.Succeeded)
                {
                    Debug.Log("receve harapeko rewards failed.");
                    callback(false);
                    return;
                }

                // Each reward applies its own receipt before the local record is marked completed
                // and player data is saved.
                foreach (var reward in Rewards)
                {
                    reward.GetReceived();
                }

                LocalData.RecordAsRecievingActionCompleted();
                LSGameManager.Instance.SavePlayerData();

                // Thank-you messages go to the other reward receivers only from the harapeko's
                // owner.
                if (PlayerId == LSGameManager.GameContext.Player.Id)
                {
                    SendLineMessagesToRewardsReceivers();
                }

                callback(true);

                if (OnRewardsReceived != null)
                {
                    OnRewardsReceived(this);
                }
            });
    }

    // ========================================================================
    //  Sending LINE Messages
    // ========================================================================

    string LINE_MESSAGE_REWARDS_MAIN = Localization.instance.Get("Line_ThanksMessage");
    /// <summary>
    /// These localized format strings are read from `Localization.instance` in field initializers,
    /// so it must be available whenever an instance is constructed.
    /// </summary>
    string LINE_MESSAGE_REWARDS_SUB = Localization.instance.Get("Line_ThanksSubMessage");
    string LINE_MESSAGE_FULLY_FED_MAIN = Localization.instance.Get("Line_FriendThanksMessage");
    string LINE_MESSAGE_FULLY_FED_SUB = Localization.instance.Get("Line_FriendThanksSubMessage");
    void SendLineMessageOnFullyFed()
    {
        // Only a friend's harapeko that is fully fed sends the owner a message; an owner with
        // player id 2 is skipped.
        if (!IsFriendHarapeko ||
            Status != PlayerHarapekoStatus.FullyFed ||
            PlayerId == 2)
        {
            return;
        }

        // In the editor the message is only logged.
        if (Application.isEditor)
        {
            Debug.Log("send line messages to harapeko owner on fully fed");
            return;
        }
        var friendManager = SE9Singleton<LSFriendManager>.Instance;

        // The owner is found only through the friend cache, so nothing is sent until that cache
        // has loaded.
        if (!friendManager.Cached)
        {
            Debug.LogWarning("Friend data not yet loaded.");
            return;
        }

        var targetFriend = friendManager.FindByPlayerIdFromCache(PlayerId, false);
        if (targetFriend == null)
        {
            Debug.LogWarning("Failed to get owner friend.");
            return;
        }

        // The main text takes the harapeko's name as its only format argument.
        string message = string.Format(LINE_MESSAGE_FULLY_FED_MAIN, Name);
        string subMessage = LINE_MESSAGE_FULLY_FED_SUB;

        LSHSPUtil.SendAppLinkLineMessage(targetFriend, message, subMessage);
    }

    void SendLineMessagesToRewardsReceivers()
    {
        if (Application.isEditor)
        {
            Debug.Log("send line messages to rewards receivers");
            return;
        }

        var myProfile = SE9Singleton<LSMyProfileController>.Instance.MyProfile;
        if (myProfile == null)
        {
            return;
        }

        var friendManager = SE9Singleton<LSFriendManager>.Instance;
        if (!friendManager.Cached)
        {
            Debug.LogWarning("Cannot send line message to harapeko rewards receiver.\n" +
                "Friend data not yet loaded");
            return;
        }

        // Targets only other receivers who have not yet received; the current player's own entry
        // is excluded.
        foreach (var rewardReceiver in rewardReceivers.Where(x => !x.IsMe && !x.HasAlreadyReceived))
        {
            int playerId = rewardReceiver.PlayerId;
            // As in the fully-fed message, player id 2 is skipped, as is any receiver not found in
            // the friend cache.
            if (playerId == 2)
            {
                continue;
            }

            var targetFriend = friendManager.FindByPlayerIdFromCache(playerId, false);
            if (targetFriend == null)
            {
                continue;
            }

            // The main text is formatted with the sender's nickname and the harapeko name, the sub
            // text with the name only.
            string message = string.Format(LINE_MESSAGE_REWARDS_MAIN,
                                           myProfile.GetNickname(), Name);
            string subMessage = string.Format(LINE_MESSAGE_REWARDS_SUB, Name);

            LSHSPUtil.SendAppLinkLineMessage(targetFriend, message, subMessage);
        }
    }

    /// <summary>
    /// Checks only Status; unlike `IsAlreadyFinished`, it ignores rewards and local data.
    /// </summary>
    public bool IsHarapekoComplete()
    {
        return Status == PlayerHarapekoStatus.FullyFed;
    }

    //
    //  Update
    //

    public void UpdateFromServer(bool createIfNeed, bool downloadAssetBundle, Action<bool> callback = null)
    {
        callback = callback ?? SE9UnityTools.Noop;

        // Creation is attempted only when asked for and not yet known to exist on the server.
        if (createIfNeed && !AlreadyCreatedOnServer)
        {
            CreateOnServer(downloadAssetBundle, creationSucceeded =>
                {
                    // When the create fails because the server already has the harapeko, its catch
                    // has set `AlreadyCreatedOnServer` and cleared `NowUpdating`, so a plain
                    // refresh can follow without hitting the busy guard.
                    if (!creationSucceeded && AlreadyCreatedOnServer)
                    {
                        Debug.Log("already created.");
                        UpdateFromServerWithoutCreation(downloadAssetBundle, callback);
                        return;
                    }

                    callback(creationSucceeded);
                });
        }
        else
        {
            UpdateFromServerWithoutCreation(downloadAssetBundle, callback);
        }
    }

    //
    //  Update Display Info
    //
    void UpdateFromServerWithoutCreation(bool downloadAssetBundle, Action<bool> callback)
    {
        callback = callback ?? SE9UnityTools.Noop;

        // A concurrent create or refresh makes this call fail immediately instead of queueing.
        if (NowUpdating)
        {
            Debug.LogWarning("now updating by other route.");
            callback(false);
            return;
        }

        NowUpdating = true;
        EVVEVEX.Promise.Promise.Create<GetHarapekoInfoAPI.Response>((resolve, reject) =>
        {
            // Sends the known id, or null while the id is still `UNKNOWN_ID`, so the server picks
            // the harapeko by player alone.
            APISingletonModel<GetHarapekoInfoAPI>.Instance.Call(
                PlayerId, (Id != UNKNOWN_ID) ? (int?)Id : null, resolve);
        })
        .ContinueIf(resp => resp.Succeeded && resp.PlayerHarapeko != null)
        .ThenPromiseVoid(resp =>
        {
            // The response's model is merged into this instance; the asset bundle download, if
            // requested, must finish before the success branch runs.
            resp.PlayerHarapeko.Replace(this);

            if (downloadAssetBundle)
            {
                return DownloadAssetBundle();
            }

            return null;
        })
        .Then(() =>
        {
            // Success clears the stored error and the busy flag before the callback, so the
            // callback may start another update.
            LastUpdateError = null;

            NowUpdating = false;
            callback(true);

            if (OnUpdated != null)
            {
                OnUpdated(this);
            }
        })
        .Catch(error =>
        {
            // Any failure, including an unsuccessful response or a missing model, stores the
            // error, clears the busy flag and reports false.
            Debug.LogWarning(error);
            LastUpdateError = error;
            NowUpdating = false;
            callback(false);
        });
    }

    EVVEVEX.Promise.IPromise DownloadAssetBundle()
    {
        var downloader = new LSAssetBundleDownloader();
        // Uses the master data's bundle data, so `MasterData` must be set when a download is
        // requested.
        return downloader.Download(0, MasterData.AssetBundleData);
    }



    public bool HasAskedForHelp(LSFriend targetFriend)
    {
        // Checks the set that `AskForHelp` and the server response fill.
        return askedFriendIdsForHelp.Contains(targetFriend.playerId);
    }

    public void MarkAsTimedUpAndGone()
    {
        if (LocalData != null)
        {
            // Without a local record, the call does nothing.
            LocalData.LocalStatus = player_local_harapekos_local_status.TimeUpAndGone;
        }
    }

    public void Replace(PlayerHarapekoModelData target, bool skipHistories = false)
    {
        if (target == null)
        {
            Debug.LogError("target is NULL");
            return;
        }
        
        // Copies server-derived fields onto `target`; `Context`, the events, `NowUpdating` and
        // `LastUpdateError` on the target are left untouched.
        target.Id = Id;
        target.PlayerId = PlayerId;
        target.AlreadyCreatedOnServer = AlreadyCreatedOnServer;
        target.MasterData = MasterData;
        target.LimitDateTime = LimitDateTime;
        target.Status = Status;
        target.PositionX = PositionX;
        // Rewards are copied into a new array, so later changes to this instance's sequence do not
        // reach the target.
        target.Rewards = Rewards.ToArray();
        target.FriendHelpRemainCount = FriendHelpRemainCount;
        // The receiver array itself is assigned, so both instances refer to the same array.
        target.rewardReceivers = rewardReceivers;
        // Goes through the setter, so the target keeps its own set and receives a copy of these
        // ids.
        target.AskedFriendIdsForHelp = askedFriendIdsForHelp;

        // With `skipHistories` set, the target keeps its current feed histories.
        if (!skipHistories)
        {
            target.FeedHistories = FeedHistories.ToArray();
        }
    }

    PlayerHarapekoRewardReceiver[] rewardReceivers;


    public static PlayerHarapekoModelData CreateFromAPIResponse(Dictionary<string, object> dic, int playerId)
    {
        // A response without the harapeko node yields null instead of a model.
        var harapekoDic = APIUtil.FindNode<Dictionary<string, object>>(dic, "player_harapekos");
        if (harapekoDic == null)
        {
            return null;
        }

        int harapekoId = APIUtil.FindNodeAndConvert<int>(
            harapekoDic, "harapeko_id");
        // The harapeko id must resolve to master data; otherwise a `HarapekoException` is thrown,
        // since the rewards below need that master data.
        var masterData = LSGameManager.GameContext.HarapekoData.Get(harapekoId);

        if (masterData == null)
        {
            // ここに落ちる場合はサーバとクライアントの不整合
            throw new HarapekoException("there are not master data with specified id: " + harapekoId);
        }

        // Built as already created on the server, with master data assigned from the resolved id
        // below.
        var playerHarapeko = new PlayerHarapekoModelData(
            LSGameManager.GameContext, playerId, null, true);
        playerHarapeko.AlreadyCreatedOnServer = true;

        if (harapekoDic != null)
        {
            playerHarapeko.Id = APIUtil.FindNodeAndConvert<int>(harapekoDic, "id");
            playerHarapeko.MasterData = masterData;
            // The server sends remaining seconds, which are turned into an absolute local deadline
            // from the current local time; for example, 3600 gives one hour from now.
            playerHarapeko.LimitDateTime = LSDateTime.LocalNow.AddSeconds(
                (double)APIUtil.FindNodeAndConvert<int>(harapekoDic, "remaining_seconds"));
            playerHarapeko.Status = (PlayerHarapekoStatus)APIUtil.FindNodeAndConvert<int>(harapekoDic, "status");
            playerHarapeko.PositionX = APIUtil.FindNodeAndConvert<float>(harapekoDic, "position_x");
            playerHarapeko.FriendHelpRemainCount = APIUtil.FindNodeAndConvert<int>(harapekoDic, "remaining_number_of_help_friend");
        }
        // A missing feeds node becomes an empty sequence, so the model always has histories to
        // enumerate.
        var feedsLists = (IEnumerable)APIUtil.FindNode<IList>(dic, "player_harapeko_feeds") ?? Enumerable.Empty<object>();
        // The histories are a deferred LINQ query over the response dictionaries, so they are
        // rebuilt on each enumeration until `Replace` copies them into an array. Feed times pass
        // through `LSDateTime.ConvertFromJapanToLocal`.
        playerHarapeko.FeedHistories = feedsLists.OfType<Dictionary<string, object>>().Select(feedHistoryDic =>
                new PlayerHarapekoFeedHistory()
                {
                    PlayerHarapeko = playerHarapeko,
                    FeederPlayerId = APIUtil.FindNodeAndConvert<int>(feedHistoryDic, "was_item_fed_player_id"),
                    Kind = (PlayerHarapekoFeedHistoryKind)APIUtil.FindNodeAndConvert<int>(feedHistoryDic, "kind"),
                    FedAt = LSDateTime.ConvertFromJapanToLocal(
                        APIUtil.FindNodeAndConvert<DateTime>(feedHistoryDic, "created")),
                    FeedItems = ((IEnumerable)APIUtil.FindNode<IList>(feedHistoryDic, "player_harapeko_feed_items") ?? Enumerable.Empty<object>())
                        .OfType<Dictionary<string, object>>()
                        .Select(feedItemDic =>
                            new PlayerHarapekoFeedHistoryItem(
                                APIUtil.FindNodeAndConvert<int>(feedItemDic, "item_id"),
                                APIUtil.FindNodeAndConvert<int>(feedItemDic, "quantity")))
                }
        );
        var rewardItems = APIUtil.FindNode<IEnumerable>(dic, "reward_items") ?? Enumerable.Empty<object>();
        playerHarapeko.Rewards = rewardItems.OfType<Dictionary<string, object>>()
            .Select(rewardDic => HarapekoRewardBase.CreateFromDictionary(masterData, rewardDic))
            .ToArray();
        // The ids are read from the nested path of the two given keys; each entry contributes its
        // player_id.
        var askedFriendIds = APIUtil.FindNode<IEnumerable>(dic,
            "history_player_harapeko_ask_for_helps", "sent_help_requests");
        if (askedFriendIds == null)
        {
            // Null clears the asked set through the setter instead of failing.
            playerHarapeko.AskedFriendIdsForHelp = null;
        }
        else
        {
            playerHarapeko.AskedFriendIdsForHelp = askedFriendIds
                .OfType<Dictionary<string, object>>()
                .Select(x => APIUtil.FindNodeAndConvert<int>(x, "player_id"));
        }
        // Receivers are built with a reference to the new model and are used later by
        // `HasReceivedRewards` and the thank-you messages.
        playerHarapeko.rewardReceivers = (APIUtil.FindNode<IEnumerable>(dic, "history_player_harapeko_rewards") ?? Enumerable.Empty<object>())
                .OfType<Dictionary<string, object>>()
                .Select(receiverDic => PlayerHarapekoRewardReceiver.CreateFromDictionary(playerHarapeko, receiverDic))
                .ToArray();

        return playerHarapeko;
    }

    //
    //  サーバに作成して貰う
    //
    public void CreateOnServer(bool downloadAssetBundle, Action<bool> callback = null)
    {
        callback = callback ?? SE9UnityTools.Noop;

        // Refuses when the harapeko already exists on the server, reporting false without a
        // request.
        if (AlreadyCreatedOnServer)
        {
            Debug.LogWarning("already created on server");
            callback(false);
            return;
        }


        // Shares the busy flag with the refresh path, so only one of them runs at a time.
        if (NowUpdating)
        {
            Debug.LogWarning("now updating by other route.");
            callback(false);
            return;
        }

        NowUpdating = true;
        EVVEVEX.Promise.Promise.Create<CreateHarapekoAPI.Response>((resolve, reject) =>
        {
            // Creation sends the master data and the current horizontal position.
            APISingletonModel<CreateHarapekoAPI>.Instance.Call(
                MasterData, PositionX, resolve);
        })
        .ContinueIf(resp => resp.Succeeded && resp.CreatedPlayerHarapeko != null)
        .ThenPromiseVoid(resp =>
        {
            // Merges the created model, whose id comes from the server, and then marks this
            // instance as created before any download.
            resp.CreatedPlayerHarapeko.Replace(this);
            AlreadyCreatedOnServer = true;

            if (downloadAssetBundle)
            {
                return DownloadAssetBundle();
            }
            return null;
        })
        .Then(() =>
        {
            LastUpdateError = null;

            NowUpdating = false;
            callback(true);

            if (OnUpdated != null)
            {
                OnUpdated(this);
            }
        })
        .Catch(error =>
        {
            Debug.LogWarning(error);
            LastUpdateError = error;
            NowUpdating = false;

            // When the error is a create response that reports the harapeko already exists, the
            // flag is set so `UpdateFromServer` can fall back to a refresh.
            if (error is CreateHarapekoAPI.Response && ((CreateHarapekoAPI.Response)error).HasAlreadyCreated)
            {
                AlreadyCreatedOnServer = true;
            }
            callback(false);
        });
    }

    /// <summary>
    /// Without master data there is nothing to require, so the sequence is empty.
    /// </summary>
    public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
    {
        if (MasterData == null)
            return Enumerable.Empty<AssetBundleData>();

        return MasterData.GetAssetBundleRequirements();
    }
}
