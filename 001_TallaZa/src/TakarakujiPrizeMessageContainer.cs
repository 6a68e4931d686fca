/*
 * A message-box entry for a lottery prize, holding a fixed set of tickets and the prize they
 * share. It stays valid while any of its tickets is unexchanged. It takes its text, image and time
 * from the prize and the prize's event. On receipt it passes all of its tickets to ReceivePrizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

/// <summary>
/// 宝くじの賞品のメッセージ (メッセージボックスに並ぶ)。当選した券なら 1 枚ごと、外れた券ならイベントごとにまとめて 1 通。
/// 受け取ると券の賞品 (PlayerTakarakujiTicketSet.ReceivePrizes) をもらう。
/// </summary>
public class TakarakujiPrizeMessageContainer : ILSMessage
{
	private readonly PlayerTakarakujiTicket[] tickets;
	private readonly TakarakujiPrize prize;

	/// <summary>同じ賞品の券をまとめたメッセージ (外れ券)</summary>
	public TakarakujiPrizeMessageContainer(IEnumerable<PlayerTakarakujiTicket> tickets, TakarakujiPrize prize)
	{
		// ToArray copies the tickets once, so later changes to the source sequence don't reach
		// this message; a null sequence throws ArgumentNullException.
		this.tickets = tickets.ToArray();
		this.prize = prize;
	}

	/// <summary>1 枚の券のメッセージ (当選券)</summary>
	public TakarakujiPrizeMessageContainer(PlayerTakarakujiTicket ticket, TakarakujiPrize prize)
		: this(new[] { ticket }, prize)
	{
	}

	/// <summary>ほかのメッセージとまとめて受け取れる</summary>
	public bool CanReceiveWithOthers { get { return true; } }

	public bool HasHspMemberNo { get { return false; } }

	public bool HasPlayerId { get { return false; } }

	/// <summary>賞品があり、まだ交換していない券があるときだけ有効</summary>
	public bool IsValid(GameContext context)
	{
		// Example: three tickets with two exchanged is valid; all three exchanged, or no tickets
		// at all, gives false.
		return prize != null && tickets.Any(x => !x.IsPrizeExchanged);
	}

	public string GetHspMemberNo()
	{
		// Both of these throw NotSupportedException; HasHspMemberNo and HasPlayerId return false
		// for this message.
		throw new NotSupportedException();
	}

	public int GetPlayerId()
	{
		throw new NotSupportedException();
	}

	/// <summary>賞品のアイテム ID (アイテムでなければ -1)</summary>
	public int GetItemId()
	{
		return prize.PrizeTargetId ?? -1;
	}

	/// <summary>賞品を交換できるようになった日時</summary>
	public DateTime GetRequestedTime()
	{
		// Reads through the prize, so like the other prize-based members it throws
		// NullReferenceException when prize is null.
		return prize.TakarakujiEvent.ExchangeStartDatetime;
	}

	public string GetMessagePhraze(LSFriendProfile lineFriendContainer)
	{
		return prize.MessageBoxMessage;
	}

	public string GetConfirmMessage(LSFriendProfile lineFriendContainer)
	{
		return Localization.instance.Get("MessageBox_Uketoruyo");
	}

	/// <summary>賞品のバッジの画像を出す</summary>
	public void SetMessageImage(UISprite uiSprite)
	{
		var badge = prize.BadgeSprite;
		if (badge != null) {
			badge.LoadWithSmartRefTo(uiSprite);
		}
	}

	public bool IsReceive()
	{
		return true;
	}

	public bool ReceiveExecute()
	{
		// Passes every ticket, exchanged or not; how each one is handled is up to ReceivePrizes.
		LSGameManager.GameContext.Street.PlayerTakarakujiTickets.ReceivePrizes(tickets);
		return true;
	}

	public void ShowMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer)
	{
	}

	public void ShowCancelMessageDialog(UnityEngine.GameObject obj, LSFriendProfile lineFriendContainer = null)
	{
	}
}
