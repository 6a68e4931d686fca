/*
 * Records whether one player data fix has run, keyed by an auto-increment id.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_data_fix_statuses", OptIn = true)]
public class PlayerDataFixStatus
{
    public PlayerDataFixStatus()
    {
    }

    /// <summary>
    /// Links the status to the given fix and starts it as not executed.
    /// </summary>
    public PlayerDataFixStatus(PlayerDataFix fix)
    {
        PlayerDataFixId = fix.Id;
        Executed = false;
    }

    [PrimaryKey]
    [Column("id")]
    [AutoIncrement]
    public int? Id { get; set; }

    [Column("player_data_fix_id")]
    public int PlayerDataFixId { get; set; }

    [Column("executed")]
    public bool Executed { get; set; }
}
