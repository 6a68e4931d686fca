// Stand-in for the game server: master data for `sync`, read from a file whose top level maps each
// table name to its rows, each row an object of column values. A table goes out as
// {digest, data: [[columns...], [values...], ...]} unless the client already holds its digest.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public class MasterData
{
    readonly Dictionary<string, JsonArray> tables = new();

    /// <summary>Reads the file; "{server}" in it stands for the server's base URL.</summary>
    public static MasterData Load(string path, string baseUrl)
    {
        var data = new MasterData();
        var root = JsonNode.Parse(File.ReadAllText(path).Replace("{server}", baseUrl)).AsObject();
        foreach (var table in root)
            if (!table.Key.StartsWith("_") && table.Value is JsonArray rows)
                data.tables[table.Key] = rows;
        return data;
    }

    /// <summary>A table's rows (none if the file has no such table).</summary>
    public IEnumerable<JsonObject> Rows(string table) =>
        tables.TryGetValue(table, out var rows) ? rows.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

    public JsonObject Sync(JsonObject digests)
    {
        var result = new JsonObject();
        foreach (var asked in digests)
        {
            // A table with no rows here goes out empty, which clears it on the client.
            var rows = tables.TryGetValue(asked.Key, out var r) ? r : new JsonArray();
            string digest = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(rows.ToJsonString()))).ToLowerInvariant();
            if ((string)asked.Value == digest)
                continue;
            var columns = new List<string>();
            foreach (var row in rows.OfType<JsonObject>())
                foreach (var column in row)
                    if (!columns.Contains(column.Key))
                        columns.Add(column.Key);
            var data = new JsonArray(new JsonArray(columns.Select(c => (JsonNode)c).ToArray()));
            foreach (var row in rows.OfType<JsonObject>())
                data.Add(new JsonArray(columns.Select(c => row[c]?.DeepClone()).ToArray()));
            result[asked.Key] = new JsonObject { ["digest"] = digest, ["data"] = data };
        }
        return result;
    }
}
