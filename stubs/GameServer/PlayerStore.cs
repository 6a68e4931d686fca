// Stand-in for the game server: the registered players and their saved data, one JSON file a player
// in <data folder>/players.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer;

public class PlayerRecord
{
    public string PlayerId;
    public string InstallKey;
    public string Did;
    public string MemberNo;
    /// <summary>The tables of the last save_player_data, as the client sent them.</summary>
    public JsonObject Saved;
    /// <summary>The player's hungry visitor: its "player_harapekos" row (with its "limit" time) and "player_harapeko_feeds".</summary>
    public JsonObject Harapeko;
    /// <summary>Buildings other players gifted this player, not yet received (player_gift_buildings rows).</summary>
    public JsonArray GiftBuildings = new();
    /// <summary>The player's lottery entries: takarakuji event id -> entry id.</summary>
    public JsonObject TakarakujiEntries = new();

    public JsonObject ToJson() => new()
    {
        ["player_id"] = PlayerId,
        ["install_key"] = InstallKey,
        ["did"] = Did,
        ["hsp_member_no"] = MemberNo,
        ["saved"] = Saved?.DeepClone(),
        ["harapeko"] = Harapeko?.DeepClone(),
        ["gift_buildings"] = GiftBuildings.DeepClone(),
        ["takarakuji_entries"] = TakarakujiEntries.DeepClone(),
    };

    public static PlayerRecord FromJson(JsonObject o) => new()
    {
        PlayerId = (string)o["player_id"],
        InstallKey = (string)o["install_key"],
        Did = (string)o["did"],
        MemberNo = (string)o["hsp_member_no"],
        Saved = o["saved"] as JsonObject,
        Harapeko = o["harapeko"] as JsonObject,
        GiftBuildings = o["gift_buildings"] as JsonArray ?? new JsonArray(),
        TakarakujiEntries = o["takarakuji_entries"] as JsonObject ?? new JsonObject(),
    };
}

public class PlayerStore
{
    readonly string dir;
    readonly object gate = new();

    public PlayerStore(string dataDir)
    {
        dir = Path.Combine(dataDir, "players");
        Directory.CreateDirectory(dir);
    }

    string PathOf(string playerId) => Path.Combine(dir, playerId + ".json");

    public PlayerRecord Find(string playerId)
    {
        lock (gate)
        {
            if (!int.TryParse(playerId, out _) || !File.Exists(PathOf(playerId)))
                return null;
            return PlayerRecord.FromJson(JsonNode.Parse(File.ReadAllText(PathOf(playerId))).AsObject());
        }
    }

    public PlayerRecord FindByMemberNo(string memberNo)
    {
        lock (gate)
        {
            return Directory.GetFiles(dir, "*.json")
                .Select(f => PlayerRecord.FromJson(JsonNode.Parse(File.ReadAllText(f)).AsObject()))
                .FirstOrDefault(r => r.MemberNo == memberNo);
        }
    }

    public PlayerRecord Create(string did, string memberNo)
    {
        lock (gate)
        {
            int next = Directory.GetFiles(dir, "*.json")
                .Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out var n) ? n : 0)
                .DefaultIfEmpty(0).Max() + 1;
            var record = new PlayerRecord
            {
                PlayerId = next.ToString(),
                InstallKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
                Did = did,
                MemberNo = memberNo,
            };
            Write(record);
            return record;
        }
    }

    public void Save(PlayerRecord record, JsonObject tables)
    {
        lock (gate)
        {
            var saved = (JsonObject)tables.DeepClone();
            saved.Remove("did");
            saved.Remove("mid");
            record.Saved = saved;
            Write(record);
        }
    }

    public void SaveGiftBuildings(PlayerRecord record, JsonArray gifts)
    {
        lock (gate)
        {
            record.GiftBuildings = gifts;
            Write(record);
        }
    }

    public void SaveHarapeko(PlayerRecord record, JsonObject harapeko)
    {
        lock (gate)
        {
            record.Harapeko = harapeko;
            Write(record);
        }
    }

    /// <summary>The player's entry id in the event, made (one more than the event's entries so far) if it has none.</summary>
    public int MakeTakarakujiEntry(PlayerRecord record, string eventId)
    {
        lock (gate)
        {
            if (record.TakarakujiEntries[eventId] is JsonNode existing)
                return (int)existing;
            int entries = Directory.GetFiles(dir, "*.json")
                .Count(f => JsonNode.Parse(File.ReadAllText(f))["takarakuji_entries"]?[eventId] != null);
            record.TakarakujiEntries[eventId] = entries + 1;
            Write(record);
            return entries + 1;
        }
    }

    void Write(PlayerRecord record)
    {
        string tmp = PathOf(record.PlayerId) + ".tmp";
        File.WriteAllText(tmp, record.ToJson().ToJsonString());
        File.Move(tmp, PathOf(record.PlayerId), true);
    }
}
