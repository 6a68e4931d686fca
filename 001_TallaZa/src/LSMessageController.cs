/*
 * Keeps the inbox message list, merged from the server and several local sources, and acts on
 * those messages. LoadMessages returns the cached list or runs ReloadMessages, which waits for the
 * API, adds local messages, sorts newest first, caps the count and raises AllReloaded. The accept,
 * decline, cancel and receive handlers remove messages from the list and raise Removed. When a
 * server call fails, they call ResetMessages, which clears the list and raises Reset so the next
 * load fetches it again. Messages must be loaded before any removal, since the removal methods
 * read the list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class LSMessageController : SE9Singleton<LSMessageController>
{
    /// <summary>
    /// Used both as the maximum number of messages kept after a reload and as the heart quantity
    /// sent in CancelRequestedHeartSend.
    /// </summary>
    public const int FRIEND_CANCEL_PRESENT_ITEM_NUM = 100;
    private const int GRATITUDE_FRIEND_HELP_HEART_QUANTITY = 50;

    /// <summary>
    /// Outcome of a load. On success it holds the message list and no error; on failure it holds a
    /// null list and the failing API response.
    /// </summary>
    public class LoadingResult
    {
        public LoadingResult(bool isSucceeded, List<ILSMessage> messages, LSAPIResponse errorApiResponse = null)
        {
            IsSucceeded = isSucceeded;
            Messages = messages;
            ErrorApiResponse = errorApiResponse;
        }

        public bool IsSucceeded { get; private set; }
        public List<ILSMessage> Messages { get; private set; }
        public LSAPIResponse ErrorApiResponse { get; private set; }

        public string GetErrorMessageToShow()
        {
            // Returns an empty string when there is no error response, so callers can call it on
            // successful results too.
            if (ErrorApiResponse == null)
            {
                return string.Empty;
            }

            return ErrorApiResponse.GetErrorMessageToShow();
        }

        public override string ToString()
        {
            return string.Format("[LoadingResult: IsSucceeded={0}, Messages={1}, ErrorApiResponse={2}]", IsSucceeded, Messages, ErrorApiResponse);
        }
    }

    /// <summary>
    /// AllReloaded is raised after every ReloadMessages, Removed carries the removed messages as
    /// targets, and Reset carries null targets.
    /// </summary>
    public enum MessageChangeType
    {
        AllReloaded,
        Removed,
        Added,
        Reset
    }

    public class MessageChangedEventArgs : EventArgs
    {
        public MessageChangedEventArgs(MessageChangeType type, ILSMessage[] targets)
        {
            Type = type;
            Targets = targets;
        }

        public MessageChangeType Type { get; set; }
        public ILSMessage[] Targets { get; set; }
    }

    public event Action<MessageChangedEventArgs> OnMessagesChanged;

    public List<ILSMessage> Messages { get; private set; }

    public IEnumerator LoadMessages(Action<LoadingResult> callback, bool forceReload = false)
    {

        // The cached list is reused unless a reload is forced or the list is null. It is null
        // before the first load and after ResetMessages.
        if (Messages == null || forceReload)
        {
            yield return StartCoroutine(ReloadMessages(callback));
        }
        else
        {
            callback(new LoadingResult(true, Messages));
        }
    }

    public IEnumerator ReloadMessages(Action<LoadingResult> callback)
    {
        TallaZa.Data.GameContext context = LSGameManager.GameContext;
        bool messagesLoaded = false;
        LSAPIResponse errorApiResponse = null;
        var messages = new List<ILSMessage>();
        // The API reply arrives through this callback, and the flags it sets end the wait loop
        // below.
        APISingletonModel<GetMessagesAPI>.Instance.Call( resp =>
            {
                if (resp.Succeeded)
                {
                    if (resp.AllMessages != null)
                    {
                        messages.AddRange(resp.AllMessages);
                    }
                    messagesLoaded = true;
                }
                else
                {
                    errorApiResponse = resp.APIResponse;
                }
            });

        // 「今日の勝利の女神様は誰？」のクジ引き結果
        messages.AddRange(context.InviteSuccessRewards.GetMessageDatas().OfType<ILSMessage>());

        // Yields one frame at a time until the API either succeeds or fails. The invite reward
        // messages were added before waiting began.
        while (!messagesLoaded && errorApiResponse == null)
        {
            yield return null;
        }

        // 何かしらの影響で反映に失敗している「原ポケ」の報酬があれば
        // 一時的なメッセージとして追加する
        var unfixedHarapekoRewardMessages = HarapekoManager.Instance.GetUnfixedRewardsAsMessage();
        // Except drops any unfixed reward message already in the list, compared by equality, so a
        // reward the server already returned is not shown twice.
        messages.AddRange(unfixedHarapekoRewardMessages.OfType<ILSMessage>().Except(messages) );

		// たからくじメッセージを追加
        messages.AddRange(context.Street.PlayerTakarakujiEvents.GetUnreceivedPrizeMessages().Cast<ILSMessage>());

        LoadingResult result;
        // On failure Messages keeps its previous value, and only the callback sees the error.
        if (errorApiResponse == null)
        {
            List<ILSMessage> messageList = messages.ToList();
            // Sorts newest first. If a was requested at 12:00:00 and b at 12:05:00, the comparer
            // returns 300, so a goes after b. Differences under a second truncate to 0 and count
            // as equal.
            messageList.Sort((a, b) =>
                (int)(b.GetRequestedTime() - a.GetRequestedTime()).TotalSeconds);

            // Keeps the 100 newest messages. With 130 messages, indexes 0 to 99 are kept and the
            // 30 oldest are dropped.
            if (messageList.Count > FRIEND_CANCEL_PRESENT_ITEM_NUM)
            {
                Messages = messageList.GetRange(0, FRIEND_CANCEL_PRESENT_ITEM_NUM);
            }
            else
            {
                Messages = messageList;
            }
            // The callback receives the sorted and capped Messages.
            result = new LoadingResult(true, Messages);
        }
        else
        {
            result = new LoadingResult(false, null, errorApiResponse);
        }

        if (callback != null)
        {
            callback(result);
        }

        // Listeners get AllReloaded even when the load failed.
        if (OnMessagesChanged != null)
        {
            var ea = new MessageChangedEventArgs(MessageChangeType.AllReloaded, null);
            OnMessagesChanged(ea);
        }
    }

    public void RemoveInvalidMessages(TallaZa.Data.GameContext context)
    {
        if (Messages == null)
        {
            Debug.LogWarning("Message not yet loaded.");
            return;
        }

        // The invalid messages are collected into an array first, because RemoveMessages changes
        // the list being queried.
        var invalids = Messages.Where(x => !x.IsValid(context)).ToArray();
        RemoveMessages(invalids);
    }

    public void RespondAndReceivePresentMessage(PresentItemContainer presentMessage)
    {
        RespondAndReceivePresentMessage(new[] { presentMessage });
    }

    public void RespondAndReceivePresentMessage(IEnumerable<PresentItemContainer> presentMessages)
    {
        var presentItems = new List<PlayerItemPresent>();
        foreach (PresentItemContainer msgContainer in presentMessages)
        {
            PlayerItemPresent msg = msgContainer.presentItemData;
            // Each present is marked as accepted before the receive action is built from the same
            // objects.
            msg.Accepted = 1;
            presentItems.Add(msg);
        }

        {
            var context = LSGameManager.GameContext;
            var request = new LSReceivePresentAction(
                presentMessages.Select(x => x.presentItemData));
            // The action is registered as retriable and then executed. Gratitude hearts are sent
            // and the messages leave the list without waiting for a result.
            context.RetriableRequestActions.Add(request);
            request.Execute(true);
            SendGratitudeOfPresents(presentMessages);
            RemoveMessages(presentMessages.OfType<ILSMessage>());
        }
    }

    public void RespondAndSendRequestedMessage(RequestItemContainer requestMessage)
    {
        RespondAndSendRequestedMessage(new[] { requestMessage });
    }

    public void RespondAndSendRequestedMessage(IEnumerable<RequestItemContainer> requestMessages)
    {
        var requests = new List<PlayerItemRequest>();
        foreach (RequestItemContainer messageContainer in requestMessages)
        {
            PlayerItemRequest request = messageContainer.requestItemData;
            request.Accepted = 1;
            requests.Add(request);
        }


        // Messages are removed before the server replies. If a later call fails, ResetMessages
        // reloads the list instead of restoring these messages.
        RemoveMessages(requestMessages.OfType<ILSMessage>());

        //送信リクエストの了承。諸々の数え直しなども行う
        APISingletonModel<RequestItemAPI>.Instance.RespondRequestedItemsFromFriends(requests, new APICallback(respondingRequestResp =>
        {
            if (respondingRequestResp.IsSucceeded)
            {

                var itemsToRespond = new List<PlayerItemPresent>();
                foreach (PlayerItemRequest item in requests)
                {
                    // Each accepted request becomes a RequestRes present back to the requester
                    // with the same item and quantity; a request for 3 of an item sends 3 of it.
                    // The requester also gets a LINE message.
                    itemsToRespond.Add(new PlayerItemPresent()
                    {
                        TargetPlayerId = item.PlayerId,
                        ItemId = item.ItemId,
                        Quantity = item.Quantity,
                        ActionType = player_item_presents_action_type.RequestRes
                    });

                    string title = string.Format(Localization.instance.Get("LINE_OnedatiOKMessage"), SE9Singleton<LSMyProfileController>.Instance.MyGeneratedLineFriendContainer.GetDisplayName(16));
                    string message = Localization.instance.Get("LINE_OnedatiOKSubMessage");

                    LSHSPUtil.SendAppLinkLineMessageByPlayerId(item.PlayerId, title, message);
                }

                // Items are taken away only after both the response call and the present call
                // succeed, and then the changes are saved.
                APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(itemsToRespond, new APICallback(presentResp =>
                {
                    if (presentResp.IsSucceeded)
                    {
                        //指定個数分アイテム没収
                        var context = LSGameManager.GameContext;
                        var streetContext = context.Street;
                        foreach (PlayerItemRequest item in requests)
                        {
                            // Each request takes away its requested Quantity of its item.
                            streetContext.PlayerItems.DecrementItem(item.ItemId, item.Quantity);
                        }
                        LSGameManager.GameContext.SaveChanges(true);
                    }
                    else
                    {
                        // Failure of either call resets the list.
                        ResetMessages();
                    }
                }));
                
            }
            else
            {
                ResetMessages();
            }
        }));

    }

    public void DeclineRequestMessage(RequestItemContainer requestMessage)
    {
        // The message is removed before the decline is sent. Accepted 0 marks the request as
        // refused, and only a failed call resets the list.
        RemoveMessages(new ILSMessage[] {requestMessage});

        PlayerItemRequest request = requestMessage.requestItemData;
        request.Accepted = 0;
        APISingletonModel<RequestItemAPI>.Instance.RespondRequestedItemsFromFriends(request,  new APICallback(respondingRequestResp =>
        {
            if (!respondingRequestResp.IsSucceeded)
            {
                ResetMessages();
            }
        }));
    }

    public void CancelRequestedHeartSend(int targetId, RequestItemContainer requestMessage)
    {
        PlayerItemRequest request = requestMessage.requestItemData;
        request.Accepted = 0;
        RemoveMessages(new ILSMessage[]{  requestMessage});

        APISingletonModel<RequestItemAPI>.Instance.RespondRequestedItemsFromFriends(request, new APICallback(respondingRequestResp =>
            {
                if (respondingRequestResp.IsSucceeded)
                {
                    // After a successful cancel, the requester receives a Gratitude_CancelRequest
                    // present of 100 hearts.
                    PresentGratitudeHeart(targetId, player_item_presents_action_type.Gratitude_CancelRequest, FRIEND_CANCEL_PRESENT_ITEM_NUM);
                }
                else
                {
                    ResetMessages();
                }
            }));

        // The LINE message is sent right away, without waiting for the API reply.
        string title = Localization.instance.Get("LINE_OnedatiCancelMessage");
        string message = Localization.instance.Get("LINE_OnedatiCancelSubMessage");

        LSHSPUtil.SendAppLinkLineMessageByPlayerId(targetId, title, message);
    }

    public void GetInviteReward(InviteSuccessRewardMessageContainer inviteRewardMessage)
    {
        // Marble rewards use MarbleOfInvited from balance settings. Coin rewards add the campaign
        // coin when it is positive, plus the campaign item when it exists. Heart rewards add
        // HeartOfInvited. Any other type grants nothing but is still removed.
        switch (inviteRewardMessage.inviteRewardData.InviteType)
        {
            case InviteType.Marble:
                int marbleSum = LSGameManager.GameContext.BalanceSettings.MarbleOfInvited;
                LSGameManager.GameContext.Player.AddMarble(marbleSum, PaymentPlaceCode.INVITE_REWARD);
                break;
            case InviteType.Coin:
                if (0 < inviteRewardMessage.inviteRewardData.CampaignCoin)
                {
                    LSGameManager.GameContext.Player.AddCoin(inviteRewardMessage.inviteRewardData.CampaignCoin, "INVITE_REWARD");
                }
                Item itemData = LSGameManager.GameContext.Items.Get(inviteRewardMessage.inviteRewardData.CampaignItemId);
                if (itemData != null)
                {
                    LSGameManager.GameContext.Street.PlayerItems.IncrementItem(
                        itemData.Id,
                        inviteRewardMessage.inviteRewardData.CampaignNumberOfCampaign);
                }
                break;
            case InviteType.Heart:
                LSGameManager.GameContext.Player.AddHeart(inviteRewardMessage.inviteRewardData.HeartOfInvited);
                break;
        }
        RemoveMessages(new ILSMessage[] { inviteRewardMessage });
        // The message leaves the list and its reward data is removed, so the reward can't be taken
        // twice.
        inviteRewardMessage.inviteRewardData.RemoveThis();
    }

    public void RemoveMessage(ILSMessage message)
    {
        RemoveMessages(new ILSMessage[] { message });
    }

    public void ResetMessages()
    {
        // Set to null rather than an empty list, so the next LoadMessages reloads from the server.
        Messages = null;
        if (OnMessagesChanged != null)
        {
            var ea = new MessageChangedEventArgs(MessageChangeType.Reset, null);
            OnMessagesChanged(ea);
        }
    }

    public void SendGratitudeOfPresents(IEnumerable<PresentItemContainer> presentMessages)
    {
        var gratitudeHearts = new List<PlayerItemPresent>();

        BalanceSettings settings = LSGameManager.GameContext.BalanceSettings;

        foreach (PresentItemContainer msgContainer in presentMessages)
        {
            PlayerItemPresent msg = msgContainer.presentItemData;
            player_item_presents_action_type gtTypeId = player_item_presents_action_type.Unknown;

            // 通常ギフトへのありがとうハート
            int gtHeartValue = 0;
            // Only item presents, friend help and request responses earn a thank-you. Item gives
            // Gratitude_Present with NumberOfHeartInReturnPresent, FriendHelp gives
            // Gratitude_FriendHelp with 50 hearts, and RequestRes gives Gratitude_Request with
            // NumberOfHeartInReturnRequest; other types are skipped.
            switch (msg.ActionType)
            {
                case player_item_presents_action_type.Item:
                    gtTypeId = player_item_presents_action_type.Gratitude_Present;
                    gtHeartValue = settings.NumberOfHeartInReturnPresent;
                    break;
                case player_item_presents_action_type.FriendHelp:
                    gtTypeId = player_item_presents_action_type.Gratitude_FriendHelp;
                    gtHeartValue = GRATITUDE_FRIEND_HELP_HEART_QUANTITY;
                    break;
                case player_item_presents_action_type.RequestRes:
                    gtTypeId = player_item_presents_action_type.Gratitude_Request;
                    gtHeartValue = settings.NumberOfHeartInReturnRequest;
                    break;
            }

            if (gtTypeId != player_item_presents_action_type.Unknown)
            {
                gratitudeHearts.Add(new PlayerItemPresent()
                {
                    TargetPlayerId = msg.PlayerId,
                    ActionType = gtTypeId,
                    Quantity = gtHeartValue
                });
            }
        }

        // All thank-you hearts go in one call without a callback, so a failure is not handled
        // here.
        APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(gratitudeHearts, null);

    }

    private void PresentGratitudeHeart(int targetPlayerId, player_item_presents_action_type type, int heartValue)
    {

        // Builds one heart present to a single player and sends it without a callback.
        var presentedItem = new PlayerItemPresent()
        {
            TargetPlayerId = targetPlayerId,
            Quantity = heartValue,
            ActionType = type

        };

        APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(presentedItem, null);
    }

    public void ReceiveCompensation(CompensationContainer compensationItem)
    {
        var context = LSGameManager.GameContext;
        var request = new LSCompleteCompensationAction(compensationItem.compensationItem);
        // The action is registered as retriable before it runs, and the message is then removed
        // from the list. The receipt page opens 0.5 seconds later if one can be created.
        context.RetriableRequestActions.Add(request);
        request.Execute(true);
        RemoveMessage(compensationItem);
        StartCoroutine(
            SE9UnityTools.CallAfter(
                0.5f,
                () =>
                {
                    LSCompensationReceiptPageOverlap receiptPageWindow =
                    LSCompensationReceiptPageOverlap.Create(compensationItem.compensationItem);
                    if (receiptPageWindow != null)
                    {
                        receiptPageWindow.Show();
                    }
                }));
    }

    public void ReceiveInviteSuccess(InviteSuccessesContainer inviteSuccessItem)
    {
        var context = LSGameManager.GameContext;
        var request = new LSCompleteInviteSuccessAction(inviteSuccessItem.InviteId);
        // Follows the same retriable pattern as compensation, without a receipt page.
        context.RetriableRequestActions.Add(request);
        request.Execute(true);
        RemoveMessage(inviteSuccessItem);
    }

    public void ReceiveMssages(IEnumerable<ILSMessage> messages)
    {
        // Messages are grouped by exact runtime type, so a subclass of a known container falls
        // into the unknown branch.
        foreach (
            var group in 
                messages.GroupBy(
                    m => m.GetType()))
        {
            var type = group.Key;

            // 「勝利の女神」のくじ結果
            if (type == typeof(InviteSuccessRewardMessageContainer))
            {
                var rewards = group.OfType<InviteSuccessRewardMessageContainer>();
                foreach (var reward in rewards)
                {
                    // Invite rewards are granted one by one, while presents go as one batch
                    // through a single receive action.
                    GetInviteReward(reward);
                }
            }
            // プレゼントボックスに置かれたアイテム
            else if (type == typeof (PresentItemContainer))
            {
                var items = group.OfType<PresentItemContainer>().ToArray();
                RespondAndReceivePresentMessage(items);
            }
            // リクエスト
            else if (
                // アイテム・ハートのリクエスト
                type == typeof (RequestItemContainer) ||
                // 原ポケの報酬
                type == typeof(HarapekoRewardMessageContainer) ||
                // 原ポケからの救援要請
                type == typeof (HarapekoAskForHelpContainer)) 
            {
                // UIの操作が必要なのでとりあえず一括での受領は実装しない
                Debug.Log("cannot receive in a lump: "+ type);
            }
            // 不明なタイプ
            else
            {
                Debug.LogWarning("unknown type message : "+ type);
            }
        }
    }

    private void RemoveMessages(IEnumerable<ILSMessage> removedMessages)
    {
        // A null argument does nothing and raises no event.
        if (removedMessages == null)
        {
            return;
        }

        foreach (ILSMessage message in removedMessages)
        {
            // Messages not in the list are ignored by Remove, but they still appear in the event
            // targets.
            Messages.Remove(message);
        }

        if (OnMessagesChanged != null)
        {
            // Listeners receive an array snapshot of the messages passed in.
            var ea = new MessageChangedEventArgs(MessageChangeType.Removed, removedMessages.ToArray());
            OnMessagesChanged(ea);
        }
    }
}
