/*
 * Holds a request row in which one player asks a target player for a quantity of an item. It
 * records an integer status, a nullable accepted value and the request, creation and modification
 * times, and it has no behaviour of its own.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

// お願い
public class PlayerItemRequest : IEntity
{
    #region fields

    [Column("id")] public int Id { get; set; }
    [Column("player_id")] public int PlayerId { get; set; }
    [Column("status")] public int Status { get; set; }
    [Column("accepted")] public int? Accepted { get; set; }
    [Column("target_player_id")] public int TargetPlayerId { get; set; }
    [Column("item_id")] public int ItemId { get; set; }
    [Column("quantity")] public int Quantity { get; set; }
    [Column("request_datetime")] public DateTime RequestDatetime { get; set; }
    [Column("created")] public DateTime Created { get; set; }
    [Column("modified")] public DateTime Modified { get; set; }

    #endregion
}
