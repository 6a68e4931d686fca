/*
 * Holds a present row sent between players: the target player, an optional item with a quantity,
 * an action type, up to three build ids and help types, and the request time.
 * IsBonusOfFriendHelpType tells whether the present is still within the bonus window after its
 * request time.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

// 贈り物
public class PlayerItemPresent : IEntity
{
	/// <summary>
	/// Width of the bonus window, in hours, added to RequestDatetime.
	/// </summary>
	public const int RECEIVE_BONUS_SPAN_HOUR = 1; // ボーナス受取期限（時）
	
    #region fields

    [Column("id")] public int Id { get; set; }
    [Column("player_id")] public int PlayerId { get; set; }
    [Column("status")] public int Status { get; set; }
    [Column("accepted")] public int? Accepted { get; set; }
    [Column("target_player_id")] public int TargetPlayerId { get; set; }
    [Column("item_id")] public int? ItemId { get; set; }
    [Column("quantity")] public int Quantity { get; set; }
    [Column("action_type")] public player_item_presents_action_type ActionType { get; set; }
    [Column("build_id_1")] public int? BuildId1 { get; set; }
    [Column("build_id_2")] public int? BuildId2 { get; set; }
    [Column("build_id_3")] public int? BuildId3 { get; set; }
    [Column("help_type_1")] public int? HelpType1 { get; set; }
    [Column("help_type_2")] public int? HelpType2 { get; set; }
    [Column("help_type_3")] public int? HelpType3 { get; set; }
    [Column("request_datetime")] public DateTime RequestDatetime { get; set; }
    [Column("created")] public DateTime Created { get; set; }
    [Column("modified")] public DateTime Modified { get; set; }

    #endregion

    public bool IsBonusOfFriendHelpType {
    	get {
    		bool isWithinReceiveTermForBonus = false;
    		// Example: a request at 10:00 gives a limit of 11:00, so the property is true at 11:00
    		// exactly and false one second later.
    		var limitTime = RequestDatetime.AddHours( RECEIVE_BONUS_SPAN_HOUR );
			// Compared against LSDateTime.JapanNow, so RequestDatetime is read on that same clock.
			if( LSDateTime.JapanNow <= limitTime )
				isWithinReceiveTermForBonus = true;
			return isWithinReceiveTermForBonus;
    	}
    }
}
