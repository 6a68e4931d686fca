/*
 * Keeps the player's sent-invitation counts, one record per invitation event series, and works
 * only on the series that is valid for the player's language. AddSent creates or increments that
 * record, RevertSent decrements it, and GetSeriesSentTotalCount reads it, giving 0 when there is
 * none. AddReward grants an event's reward item and records it in
 * PlayerTotalSentInvitationReceivedRewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;




public class PlayerTotalSentInvitationSet : ChangeableEntitySetBase<StreetContext, PlayerTotalSentInvitation>
{
	[Generated]
	private IEntityLookup<int, PlayerTotalSentInvitation> lookupByInvitationEventSeriesId;
	
	[Generated]
	public PlayerTotalSentInvitationSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public PlayerTotalSentInvitationSet(StreetContext context, IEnumerable<PlayerTotalSentInvitation> entities) : base(context, entities)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public PlayerTotalSentInvitationSet(StreetContext context) : base(context)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		this.lookupByInvitationEventSeriesId = this.MakeLookup<int>("InvitationEventSeriesId", x => x.InvitationEventSeriesId, null);
	}
	
	[Generated]
	public PlayerTotalSentInvitation FindByInvitationEventSeriesId(int key)
	{
		return this.lookupByInvitationEventSeriesId[key].FirstOrDefault();
	}
	
	[Generated]
	public EntityLookupResult<PlayerTotalSentInvitation> FindAllByInvitationEventSeriesId(int key)
	{
		return this.lookupByInvitationEventSeriesId[key];
	}

	/// <summary>
	/// The first call creates the record with InvitationCount equal to count, and later calls add
	/// to it. For example, AddSent(2) on no record stores 2, and a following AddSent() makes it 3.
	/// Times are taken from JapanNow.
	/// </summary>
	public void AddSent(int count = 1)
	{
		var player = Context.Player;
		var validInvitationEventSeriesId = Context.InvitationEvents.GetValidSeriesId(player.Language);
		var totalSentInvitation = FindByInvitationEventSeriesId(validInvitationEventSeriesId);
		var jstNow = LSDateTime.JapanNow;
		if (totalSentInvitation != null)
		{
			totalSentInvitation.InvitationCount += count;
			totalSentInvitation.Modified = jstNow;
		}
		else
		{
			totalSentInvitation = new PlayerTotalSentInvitation
			{
				PlayerId = LSGameManager.GameContext.Player.Id,
				InvitationEventSeriesId = validInvitationEventSeriesId,
				InvitationCount = count,
				Modified = jstNow,
				Created = jstNow,
			};
			AddInternal(totalSentInvitation);
		}
	}

	/// <summary>
	/// Does nothing when the valid series has no record, and it leaves Modified unchanged.
	/// </summary>
	public void RevertSent(int count = 1)
	{
		var player = Context.Player;
		var validInvitationEventSeriesId = Context.InvitationEvents.GetValidSeriesId(player.Language);
		var totalSentInvitation = FindByInvitationEventSeriesId(validInvitationEventSeriesId);
		if (totalSentInvitation != null)
			totalSentInvitation.InvitationCount -= count;
	}
	
	/// <summary>
	/// Returns 0 when the valid series has no record.
	/// </summary>
	public int GetSeriesSentTotalCount()
	{
		int sendTotalCount = 0;
		var player = Context.Player;
		var validInvitationEventSeriesId = Context.InvitationEvents.GetValidSeriesId(player.Language);
		var totalSentInvitation = FindByInvitationEventSeriesId(validInvitationEventSeriesId);
		if (totalSentInvitation != null)
			sendTotalCount = totalSentInvitation.InvitationCount;
		return sendTotalCount;
	}

	public void AddReward(int? eventsDataId)
	{
		try
		{
			var gameContext = LSGameManager.GameContext;
			var player = gameContext.Player;
			InvitationEvent invitationEvent = null;
			var invitationEventSet = gameContext.InvitationEvents;
			// A null id falls back to the current invitation event for the player's language.
			if (eventsDataId!=null)
			{
				invitationEvent = invitationEventSet.Get(eventsDataId.Value);
			}
			else
			{
				invitationEvent = invitationEventSet.GetCurrentInvitationEventsData(player.Language);
			}
			var reward = gameContext.InvitationEvents.GetRewardItem(invitationEvent);
			// The item is granted before the record is added. Any exception is logged and
			// swallowed, so a failure after IncrementItem leaves the item granted without a
			// record.
			Context.PlayerItems.IncrementItem(reward.Id, quantity:1);
			Context.PlayerTotalSentInvitationReceivedRewards.AddItem(invitationEvent.Id);
			
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}



}
