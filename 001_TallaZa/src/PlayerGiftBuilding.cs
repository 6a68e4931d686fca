/*
 * Holds a gift-building row: the receiving player, the sending player and an integer status, with
 * the context it belongs to.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerGiftBuilding : IEntity, IHasContext<GameContext>
{
    #region fields

    [Column("id")]	public int Id {get; set;}
    [Column("player_id")]	public int PlayerId {get; set;}
    [Column("from_player_id")]	public int FromPlayerId {get; set;}
    [Column("status")]	public int Status {get; set;}

    #endregion
    public GameContext Context {get; set;}
}
