/*
 * Queries invitation events against how many invitations the player has sent. GetValidSeries is
 * the shared filter: events active for the language, valid, with a positive TargetNumberOfInvited.
 * An event whose target is 0 is handled apart as the combo event. Sent counts come from
 * Context.Street.PlayerTotalSentInvitations, per series or as a total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class InvitationEventSet : DbEntitySet<GameContext, InvitationEvent> {
	#region Constructors
	public InvitationEventSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public InvitationEventSet(GameContext context, IEnumerable<InvitationEvent> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public InvitationEventSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// A missing per-series record counts as zero sent, so the reward counts as received only once
	/// the count reaches the target; target 5 with 5 sent gives true, with 4 gives false.
	/// </summary>
	public bool IsRewardReceived(InvitationEvent data) {
		int currentCount = 0;
		PlayerTotalSentInvitation playerTotalSentInvitation = Context.Street.PlayerTotalSentInvitations.FindByInvitationEventSeriesId(data.InvitationEventSeriesId);
		if (playerTotalSentInvitation != null) {
			currentCount = playerTotalSentInvitation.InvitationCount;
		}

		return data.TargetNumberOfInvited <= currentCount;
	}
	
	public IEnumerable<InvitationEvent> GetValidSeries(LSUserLanguage lang) {
		return this.Where(val => val.IsActiveWithLanguage(lang) && val.IsValid && val.TargetNumberOfInvited > 0);
	}
	
	/// <summary>
	/// Series id of the first valid event, or 0 when none are valid.
	/// </summary>
	public int GetValidSeriesId(LSUserLanguage lang) {
		return this.GetValidSeries(lang)
			.Select(val => val.InvitationEventSeriesId)
			.FirstOrDefault(_ => true);
	}
	
	public int GetValidSeriesCount(LSUserLanguage lang) {
		return this.GetValidSeries(lang).Count();
	}
	
	/// <summary>
	/// Sorts valid events by target and returns the first whose target is above the sent total;
	/// once every target is reached, the highest is kept. Targets 1, 3, 5 with 3 sent give the 5
	/// event, and with 6 sent still the 5 event. Null with no valid events.
	/// </summary>
	public InvitationEvent GetNextReward(LSUserLanguage lang) {
		List<InvitationEvent> sortetList = this.GetValidSeries(lang)
			.OrderBy(val => val.TargetNumberOfInvited).ToList();

		InvitationEvent retInvitationEvent = sortetList.LastOrDefault();
		
		int sentCount = Context.Street.PlayerTotalSentInvitations.GetSeriesSentTotalCount();
		
		foreach (InvitationEvent inviteData in sortetList) {
			if (sentCount < inviteData.TargetNumberOfInvited) {
				retInvitationEvent = inviteData;
				break;
			}
		}
		return retInvitationEvent;
	}

	/// <summary>
	/// Highest target among valid events, or 0 when there are none.
	/// </summary>
	public int GetNowSeriesLastRewardCount(LSUserLanguage lang) {
		int retStep = 0;
		InvitationEvent invitationEvent = this.GetValidSeries(lang)
			.OrderBy(val => val.TargetNumberOfInvited).LastOrDefault();

		if (invitationEvent != null) {
			retStep = invitationEvent.TargetNumberOfInvited;
		}
		
		return retStep;
	}
	
	public List<InvitationEvent> GetInvitationEventsDataList(LSUserLanguage lang) {
		return this.GetValidSeries(lang)
			.OrderBy(val => val.Id).ToList();
	}

	public InvitationEvent GetCurrentInvitationEventsData(LSUserLanguage lang) {
		int sentCount = Context.Street.PlayerTotalSentInvitations.GetSeriesSentTotalCount();
		foreach (InvitationEvent inviteData in this.GetInvitationEventsDataList(lang)) {
			// Matches only when the total equals a target exactly, so it returns the event just
			// reached and null between targets.
			if (sentCount == inviteData.TargetNumberOfInvited) {
				return inviteData;
			}
		}
		return null;
	}
	
	public Sprite GetComboSpriteData(LSUserLanguage lang) {
		InvitationEvent data = GetComboEventData(lang);
		// An empty Sprite, not null, is returned when there is no combo event.
		Sprite retData = new Sprite();
		if (data != null) {
			retData = Context.Sprites.Get(data.PopupSpriteId);
		}
		
		return retData;
	}

	public InvitationEvent GetComboEventData(LSUserLanguage lang) {
		return this.FirstOrDefault(val => val.IsActiveWithLanguage(lang) && val.IsValid && val.TargetNumberOfInvited == 0);
	}

	public Item GetRewardItem(InvitationEvent item) {
		// Null when the event has no item id or Items.Get gives null.
		if (item.ItemId != null) {
			Item itemData = Context.Items.Get(item.ItemId.Value);
			if (itemData != null) return itemData;
		}

		return null;
	}
}
