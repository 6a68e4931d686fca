/*
 * Records which invitation event rewards the player has received, keyed by InvitationEventId.
 * CreateAddItem backfills these records, but only while the set is empty and the valid series id
 * is 1. It first brings the stored series-1 sent count up to Player.TotalSentInvitation. It then
 * records each event whose target is met and whose reward item is held, or whose item is required
 * by a building the player already has. GetWaitReceiveReward lists the events whose target is met
 * but that have no record yet.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;


public class PlayerTotalSentInvitationReceivedRewardSet : ChangeableEntitySetBase<StreetContext, PlayerTotalSentInvitationReceivedReward>
{
	[Generated]
	private IEntityLookup<int, PlayerTotalSentInvitationReceivedReward> lookupByInvitationEventId;
	
	
	[Generated]
	public PlayerTotalSentInvitationReceivedRewardSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public PlayerTotalSentInvitationReceivedRewardSet(StreetContext context, IEnumerable<PlayerTotalSentInvitationReceivedReward> entities) : base(context, entities)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	public PlayerTotalSentInvitationReceivedRewardSet(StreetContext context) : base(context)
	{
		this.Initialize_Generated();
	}
	
	[Generated]
	private void Initialize_Generated()
	{
		this.lookupByInvitationEventId = this.MakeLookup<int>("InvitationEventId", x => x.InvitationEventId, null);

	}

	[Generated]
	public PlayerTotalSentInvitationReceivedReward FindByInvitationEventId(int key)
	{
		return this.lookupByInvitationEventId[key].FirstOrDefault();
	}
	
	[Generated]
	public EntityLookupResult<PlayerTotalSentInvitationReceivedReward> FindAllByInvitationEventId(int key)
	{
		return this.lookupByInvitationEventId[key];
	}
	
	/// <summary>
	/// Each call adds a new record, stamped with the current player id and LocalNow. A second call
	/// for the same event adds a second record, and FindByInvitationEventId then returns the first.
	/// </summary>
	public void AddItem(int invitationEventId)
	{
		var entity = new PlayerTotalSentInvitationReceivedReward
		{
			PlayerId = LSGameManager.GameContext.Player.Id,
			InvitationEventId = invitationEventId,
			Modified = LSDateTime.LocalNow
		};
		AddInternal(entity);
	}
	
	public void CreateAddItem()
	{
		// Any existing record stops the backfill, so it runs on an empty set only.
		if (Entities.Any()) return;

		var player = Context.Player;

		if (Context.InvitationEvents.GetValidSeriesId(player.Language) == 1)
		{
			var sendCount = Context.Player.TotalSentInvitation;

			var totalSentInvitation = Context.PlayerTotalSentInvitations.FindByInvitationEventSeriesId(1);
			if (totalSentInvitation == null) // Null ならとりあえず登録しておく
			{
				// With no invitations sent there is nothing to record, so the method returns
				// without doing anything.
				if (sendCount != 0)
				{
					Context.PlayerTotalSentInvitations.AddSent(sendCount);
					// AddSent writes to the valid series, which is 1 on this path, so the record
					// is looked up again.
					totalSentInvitation = Context.PlayerTotalSentInvitations.FindByInvitationEventSeriesId(1);
					if (totalSentInvitation == null) return;
				}
				else
					return;
			}

			// Tops up the stored count to the player's total. For example, stored 3 with a total
			// of 5 calls AddSent(2). A stored count above the total is left unchanged.
			if (totalSentInvitation.InvitationCount < sendCount)
				Context.PlayerTotalSentInvitations.AddSent(sendCount - totalSentInvitation.InvitationCount);

			var invitationEvents = Context.InvitationEvents.GetInvitationEventsDataList(player.Language);
			foreach (var invitationEvent in invitationEvents)
			{
				// The target counts as reached when it is equal to the count. Target 5 with 5 sent
				// qualifies.
				if (invitationEvent.TargetNumberOfInvited <=
				    totalSentInvitation.InvitationCount)
				{
					var playerItem =
						Context.PlayerItems.GetItem(invitationEvent.ItemId.Value, true);

					// Without the item held, the reward counts as received only if the first
					// building that requires the item has been built.
					if (playerItem == null)
					{
						var item = Context.Items.Get(invitationEvent.ItemId.Value);
						var building =
							Context.RequiredItemsToBuilds.FindBuildingsFromItem(item).FirstOrDefault();
						if (building != null)
						{
							if (Context.PlayerBuildings.CountByBuildingId(building.Id, true) != 0)
								AddItem(invitationEvent.Id);
						}
					}
					else AddItem(invitationEvent.Id);
				}
			}
		}
	}
	/// <summary>
	/// Uses the sent total of the series that is valid now. An event is listed once the total
	/// reaches its target and until any record exists for it. With a total of 4, events with
	/// targets 3 and 4 are listed if not recorded.
	/// </summary>
	public List<InvitationEvent> GetWaitReceiveReward()
	{
		var list = new List<InvitationEvent>();
		var player = LSGameManager.GameContext.Player;

		var totalSentCount = Context.PlayerTotalSentInvitations.GetSeriesSentTotalCount();
		var invitationEvents = LSGameManager.GameContext.InvitationEvents.GetInvitationEventsDataList(player.Language);
		foreach (var invitationEvent in invitationEvents)
			if (!FindAllByInvitationEventId(invitationEvent.Id).Any() &&
			    invitationEvent.TargetNumberOfInvited <= totalSentCount) list.Add(invitationEvent);
        
		return list;
	}
}
