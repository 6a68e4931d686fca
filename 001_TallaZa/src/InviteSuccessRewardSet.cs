/*
 * Records invitation rewards in a changeable set that can add and remove rows. Rows come either
 * from a JSON dictionary listing invited member numbers or from a campaign; both paths go through
 * AddRecord, which takes the next id from GetNextId and stamps the creation time in Japan time.
 * GetMessageDatas wraps each stored row for display.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class InviteSuccessRewardSet: ChangeableEntitySetBase<GameContext, InviteSuccessReward> {
	#region Constructors
	public InviteSuccessRewardSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public InviteSuccessRewardSet(GameContext context, IEnumerable<InviteSuccessReward> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public InviteSuccessRewardSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion

	/// <summary>
	/// Fields a reward type does not use are passed as 0 or an empty string by its caller.
	/// </summary>
	public void AddRecord(InviteRewardType type, string hsp_member_no, int heart_of_invited, int campaign_number_of_campaign, int campaign_coin, int campaign_item_id) {
		var entity = new InviteSuccessReward();
		entity.Id = GetNextId();
		entity.InviteType = (int)type;
		entity.HspMemberNo = hsp_member_no;
		entity.HeartOfInvited = heart_of_invited;
		entity.CampaignNumberOfCampaign = campaign_number_of_campaign;
		entity.CampaignCoin = campaign_coin;
		entity.CampaignItemId = campaign_item_id;
		// Created uses Japan time rather than the device's local time.
		entity.Created = LSDateTime.JapanNow;

		AddInternal(entity);
	}

	public void Remove(InviteSuccessReward entity) {
		RemoveInternal(entity);
	}
	
	/// <summary>
	/// Nothing is added unless the dictionary has invited_member_nos and heart_of_be_invited
	/// converts to a number above 0. Then one Invited record is added for each entry that is a
	/// non-empty string, all with the same heart amount; two member numbers with 10 hearts add two
	/// records of 10.
	/// </summary>
	public void AddRecordsAsInvited(IDictionary jsonData) {
		if (jsonData.Contains("invited_member_nos")) {
			int heartOfGift = Convert.ToInt32(jsonData["heart_of_be_invited"]);
			if (heartOfGift > 0) {
				IList list = jsonData["invited_member_nos"] as IList;
				foreach (object obj in list) {
					string hsp_member_no = obj as string;
					if (string.IsNullOrEmpty(hsp_member_no)) continue;
					AddRecordAsInvited(hsp_member_no, heartOfGift);
				}
			}
		}
	}
	private void AddRecordAsInvited(string hspMemberNo, int heart_of_invite) {
		AddRecord(InviteRewardType.Invited, hspMemberNo, heart_of_invite, 0, 0, 0);
	}
	
	public void AddRecordAsCampaign(int campaign_number_of_campaign, int campaign_coin, int campaign_item_id) {
		AddRecord(InviteRewardType.Campaign, string.Empty, 0, campaign_number_of_campaign, campaign_coin, campaign_item_id);
	}
	
	/// <summary>
	/// One container per stored row, in the set's order; an empty set gives an empty list.
	/// </summary>
	public List<InviteSuccessRewardMessageContainer> GetMessageDatas() {
		var messageDatas = new List<InviteSuccessRewardMessageContainer>();

		foreach (InviteSuccessReward reward in Entities) {
			messageDatas.Add(new InviteSuccessRewardMessageContainer(reward));
		}
		
		return messageDatas;
	}
}
