// Stand-in for the game server: answers the client's API calls on 127.0.0.1 (port from the
// TALLAZA_SERVER_PORT setting, default 18080). Player data lives in the TALLAZA_SERVER_DATA folder
// (default ./server-data); master data for `sync` comes from masterdata.json beside the program;
// files under assets/ beside it are served to plain GETs (asset bundles, the initial resource zip); check_words
// finds the words of ng_words.txt beside it.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("TALLAZA_SERVER_PORT"), out var p) ? p : 18080;
        string dataDir = Environment.GetEnvironmentVariable("TALLAZA_SERVER_DATA");
        if (string.IsNullOrEmpty(dataDir))
            dataDir = Path.Combine(Directory.GetCurrentDirectory(), "server-data");
        var server = new Server(new PlayerStore(dataDir), MasterData.Load(Path.Combine(AppContext.BaseDirectory, "masterdata.json"), $"http://127.0.0.1:{port}"),
            Path.Combine(AppContext.BaseDirectory, "assets"));

        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"game server stand-in listening on http://127.0.0.1:{port}/ (data in {dataDir})");
        while (true)
        {
            var context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => server.Handle(context));
        }
    }
}

/// <summary>An API failure the client sees as result=false with the messages (and the error code, when given, beside the data).</summary>
public class ApiFailure(string message, int code = 0) : Exception(message)
{
    public int Code { get; } = code;
}

public class Server(PlayerStore store, MasterData master, string assetDir)
{
    readonly Friends friends = new(store, master);

    public void Handle(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            string api = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "GET")
            {
                ServeFile(api, response);
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = Codec.ParseForm(body);
            string iv = form.GetValueOrDefault("iv", "");
            byte[] plain = Codec.Decrypt(form.GetValueOrDefault("data", ""), iv);
            if (context.Request.Headers["X-Content-Encoding"] == "ldg-zip")
                plain = Codec.Gunzip(plain);
            var request = JsonNode.Parse(plain)?.AsObject() ?? new JsonObject();
            var input = request[api] as JsonObject ?? new JsonObject();
            string playerId = form.TryGetValue("id", out var encId) && encId != "" ? Codec.DecryptText(encId, iv) : null;
            string did = form.TryGetValue("did", out var encDid) && encDid != "" ? Codec.DecryptText(encDid, iv) : null;
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {api} player={playerId ?? "-"}");

            var answer = new JsonObject();
            int errorCode = 0;
            try
            {
                answer["result"] = true;
                answer["data"] = friends.Answer(api, request[api], playerId) ?? Answer(api, input, playerId, did);
            }
            catch (ApiFailure failure)
            {
                errorCode = failure.Code;
                answer = new JsonObject { ["result"] = false, ["error"] = new JsonObject { ["message"] = new JsonArray(failure.Message) } };
            }
            bool compress = form.GetValueOrDefault("compress") == "1";
            byte[] output = Encoding.UTF8.GetBytes(new JsonObject { [api] = answer }.ToJsonString());
            if (compress)
            {
                output = Codec.Gzip(output);
                response.AddHeader("X-Content-Encoding", "ldg-zip");
            }
            string outIv = Codec.NewIV();
            var envelope = new JsonObject { ["method"] = api, ["iv"] = outIv, ["data"] = Codec.Encrypt(output, outIv) };
            if (errorCode != 0)
                envelope["error"] = new JsonObject { ["code"] = errorCode };
            Write(response, 200, "application/json", Encoding.UTF8.GetBytes(envelope.ToJsonString()));
        }
        catch (Exception ex)
        {
            Console.WriteLine("error: " + ex);
            // A reply already under way (the client gone while it was written) can't become a 500.
            try { Write(response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); }
            catch (Exception) { response.Abort(); }
        }
    }

    static void Write(HttpListenerResponse response, int status, string type, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    void ServeFile(string path, HttpListenerResponse response)
    {
        string file = Path.GetFullPath(Path.Combine(assetDir, path.StartsWith("assets/") ? path.Substring(7) : path));
        if (!file.StartsWith(Path.GetFullPath(assetDir)) || !File.Exists(file))
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} GET {path} not found");
            Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            return;
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} GET {path}");
        Write(response, 200, "application/octet-stream", File.ReadAllBytes(file));
    }

    JsonNode Answer(string api, JsonObject input, string playerId, string did)
    {
        switch (api)
        {
            case "create_player":
                return CreatePlayer(input, did);
            case "auth":
            {
                // No confiscations are pending; the data fixes an operator keeps for the player (tables/<table>.json: the
                // fixes whose player_id is the player's, and those fixes' queries and filter queries), the pets out from or
                // visiting the player's town and the buildings gifted to the player are.
                var me = Known(playerId);
                var fixes = Rows("player_data_fixes", "player_id", new HashSet<int> { int.Parse(me.PlayerId) });
                var fixIds = fixes.Select(f => (int)f["id"]).ToHashSet();
                return new JsonObject
                {
                    ["mst_player_data_fixes"] = fixes,
                    ["mst_player_data_fix_queries"] = Rows("player_data_fix_queries", "player_data_fix_id", fixIds),
                    ["mst_player_data_fix_filter_queries"] = Rows("player_data_fix_filter_queries", "player_data_fix_id", fixIds),
                    ["mst_confiscations"] = new JsonArray(),
                    ["player_pet_visits"] = friends.PetVisitsOf(int.Parse(me.PlayerId)),
                    ["player_gift_buildings"] = me.GiftBuildings.DeepClone(),
                };
            }
            case "gift_building_for_friend":
                return GiftBuilding(Known(playerId), input);
            case "receive_gift_building":
            {
                // The client takes its first pending gift (it sends that row's player_id as from_player_id).
                var receiver = Known(playerId);
                if (receiver.GiftBuildings.Count > 0)
                {
                    receiver.GiftBuildings.RemoveAt(0);
                    store.SaveGiftBuildings(receiver, receiver.GiftBuildings);
                }
                return new JsonObject();
            }
            case "sync":
                Known(playerId);
                return master.Sync(input["digest"] as JsonObject ?? new JsonObject());
            case "save_player_data":
                store.Save(Known(playerId), input);
                return new JsonObject();
            case "get_player":
                Known(playerId);
                var town = PlayerTown(input["player_id"]?.ToString());
                friends.AddToTown(town, (int)input["player_id"], playerId, input);
                return town;
            case "get_harapeko_info":
                Known(playerId);
                // Without one, no player_harapekos node: no hungry visitor is on the way.
                return HarapekoAnswer(store.Find(input["player_id"]?.ToString() ?? playerId) ?? throw new ApiFailure("unknown player"));
            case "create_harapeko":
                return CreateHarapeko(Known(playerId), input);
            case "feed_harapeko":
                return FeedHarapeko(Known(playerId), input);
            case "receive_harapeko_reward":
                return ReceiveHarapekoReward(Known(playerId), input);
            case "check_words":
                Known(playerId);
                return CheckWords(input["words"]?.ToString() ?? "");
            case "get_real_money_info":
                Known(playerId);
                return new JsonObject { ["real_money_items"] = new JsonArray(master.Rows("real_money_items").Select(r => (JsonNode)r.DeepClone()).ToArray()) };
            case "get_gacha_series":
                // The premium gacha's series on offer, each with its prize buildings and stamp count weights.
                Known(playerId);
                return new JsonArray(master.Rows("gacha_series").Select(series => series.DeepClone()).ToArray());
            case "make_takarakuji_event_entry":
                return TakarakujiEntry(Known(playerId), input);
            default:
                // The log_* calls, send_error_reports and any other call: a plain success.
                return new JsonObject();
        }
    }

    /// <summary>The rows of a table an operator keeps (tables/&lt;table&gt;.json) whose key is one of the values.</summary>
    JsonArray Rows(string table, string key, ISet<int> values) =>
        new JsonArray(store.Update(table, rows => rows.Where(r => values.Contains((int)r[key])).Select(r => r.DeepClone()).ToArray()));

    /// <summary>Another player's town as that player last saved it: its players row under "player", every other table
    /// as its rows.</summary>
    JsonObject PlayerTown(string targetId)
    {
        var saved = targetId == Friends.NpcPlayerId.ToString() ? Friends.NpcTown
            : (targetId == null ? null : store.Find(targetId))?.Saved ?? throw new ApiFailure("no saved town for player " + targetId);
        // The lucky-friend reward is drawn for the viewer (Friends.AddToTown).
        var data = new JsonObject { ["lucky_friend_reward_id"] = null };
        foreach (var table in saved)
        {
            if (table.Key == "player_coin_histories" || table.Key == "player_login_bonuses" || table.Key == "player_missions")
                continue; // the player's own coin log (sent as tag + data, not as rows), login bonuses and missions: not part of the town
            if (table.Key == "players")
                data["player"] = (table.Value is JsonArray players ? players[0] : table.Value)?.DeepClone();
            else if (table.Value is JsonArray rows)
                data[table.Key] = rows.DeepClone();
            else if (table.Value is JsonObject row)
                data[table.Key] = new JsonArray(row.DeepClone());
        }
        if (store.Find(targetId) is PlayerRecord owner)
            foreach (var node in HarapekoAnswer(owner))
                data[node.Key] = node.Value?.DeepClone();
        return data;
    }

    /// <summary>Keeps the gift for the friend until they receive it at their next start (one from each giver).</summary>
    JsonNode GiftBuilding(PlayerRecord giver, JsonObject input)
    {
        var friend = store.Find(input["player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
        var gifts = friend.GiftBuildings;
        if (gifts.Any(g => (int)g["from_player_id"] == int.Parse(giver.PlayerId)))
            throw new ApiFailure("already gifted", 239);
        gifts.Add(new JsonObject
        {
            ["id"] = gifts.Select(g => (int)g["id"]).DefaultIfEmpty(0).Max() + 1,
            ["player_id"] = int.Parse(friend.PlayerId),
            ["from_player_id"] = int.Parse(giver.PlayerId),
            ["status"] = 0,
        });
        store.SaveGiftBuildings(friend, gifts);
        return new JsonObject();
    }

    /// <summary>How long the stand-in keeps a hungry visitor waiting.</summary>
    static readonly TimeSpan HarapekoStay = TimeSpan.FromDays(1);

    /// <summary>The player's hungry visitor as the client parses it, its time left counted from now.</summary>
    static JsonObject HarapekoAnswer(PlayerRecord owner)
    {
        if (owner.Harapeko == null)
            return new JsonObject();
        var answer = (JsonObject)owner.Harapeko.DeepClone();
        var row = answer["player_harapekos"].AsObject();
        var left = DateTime.Parse((string)row["limit"], null, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.UtcNow;
        row.Remove("limit");
        row["remaining_seconds"] = Math.Max(0, (int)left.TotalSeconds);
        if (left <= TimeSpan.Zero && (int)row["status"] == 1)
            row["status"] = 3; // time up
        return answer;
    }

    JsonNode CreateHarapeko(PlayerRecord owner, JsonObject input)
    {
        var old = owner.Harapeko?["player_harapekos"];
        if (old != null && DateTime.Parse((string)old["limit"], null, System.Globalization.DateTimeStyles.RoundtripKind) > DateTime.UtcNow && (int)old["status"] == 1)
            throw new ApiFailure("harapeko already created", 230);
        store.SaveHarapeko(owner, new JsonObject
        {
            ["player_harapekos"] = new JsonObject
            {
                ["id"] = ((int?)old?["id"] ?? 0) + 1,
                ["player_id"] = int.Parse(owner.PlayerId),
                ["harapeko_id"] = input["harapeko_id"]?.DeepClone(),
                ["position_x"] = input["position_x"]?.DeepClone(),
                ["status"] = 1, // hungry
                ["remaining_number_of_help_friend"] = Friends.HarapekoHelpFriends,
                ["limit"] = DateTime.UtcNow.Add(HarapekoStay).ToString("o"),
            },
            ["player_harapeko_feeds"] = new JsonArray(),
        });
        return HarapekoAnswer(owner);
    }

    /// <summary>
    /// Keeps what was fed (once a guid) in the visitor's feed history; exchange items (feed_type 2) count as the wanted
    /// item at its master exchange rate. Once every wanted item is eaten the visitor is full, and the owner and each
    /// feeder are owed its reward: the series' exchange reward item, as many as the whole meal is worth in it.
    /// </summary>
    JsonNode FeedHarapeko(PlayerRecord feeder, JsonObject input)
    {
        var owner = store.Find(input["player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
        var row = owner.Harapeko?["player_harapekos"];
        if (row == null || (int)row["id"] != (int?)input["player_harapeko_id"])
            throw new ApiFailure("no such harapeko");
        var feeds = owner.Harapeko["player_harapeko_feeds"].AsArray();
        string guid = input["guid"]?.ToString();
        if (feeds.Any(f => (string)f["guid"] == guid))
            throw new ApiFailure("duplicate request", 233);
        var wants = Wants((int)row["harapeko_id"]);
        feeds.Add(new JsonObject
        {
            ["guid"] = guid,
            ["was_item_fed_player_id"] = int.Parse(feeder.PlayerId),
            ["kind"] = feeder.PlayerId == owner.PlayerId ? 1 : 3, // by the owner / by a friend unasked
            ["created"] = DateTime.UtcNow.AddHours(9).ToString("yyyy-MM-dd HH:mm:ss"), // Japan time
            ["player_harapeko_feed_items"] = new JsonArray((input["feed_items"] as JsonArray ?? new JsonArray()).Select(i =>
            {
                int quantity = (int?)i["quantity"] ?? 0;
                var want = wants.FirstOrDefault(w => w.Item == (int?)i["item_id"]);
                if ((int?)i["feed_type"] == 2 && want.Exchange > 0)
                    quantity = Math.Min(want.Quantity - Eaten(feeds, want.Item), quantity * want.Quantity / want.Exchange);
                return (JsonNode)new JsonObject { ["item_id"] = i["item_id"]?.DeepClone(), ["quantity"] = quantity };
            }).ToArray()),
        });
        if ((int)row["status"] == 1 && wants.Count > 0 && wants.All(w => Eaten(feeds, w.Item) >= w.Quantity))
        {
            row["status"] = 2; // fully fed
            var harapeko = master.Rows("harapekos").First(h => (int)h["id"] == (int)row["harapeko_id"]);
            var series = master.Rows("harapeko_series").FirstOrDefault(h => (int)h["id"] == (int)harapeko["harapeko_series_id"]);
            if (series != null)
                owner.Harapeko["reward_items"] = new JsonArray(new JsonObject
                {
                    ["kind"] = 5, // an item
                    ["item_id"] = series["exchange_reward_item_id"]?.DeepClone(),
                    ["quantity"] = wants.Sum(w => w.Exchange),
                });
            var owed = feeds.Select(f => (int)f["was_item_fed_player_id"]).Prepend(int.Parse(owner.PlayerId)).Distinct().ToList();
            owner.Harapeko["history_player_harapeko_rewards"] = new JsonArray(owed
                .Select(id => (JsonNode)new JsonObject { ["received_player_id"] = id, ["is_received"] = false }).ToArray());
            // Each one owed the reward finds it in their messages (Friends.HarapekoRewards) until they receive it.
            store.Update("harapeko_rewards", rows =>
            {
                foreach (int id in owed)
                    rows.Add(new JsonObject
                    {
                        ["player_id"] = int.Parse(owner.PlayerId), ["target_player_id"] = id, ["harapeko_id"] = row["harapeko_id"]?.DeepClone(),
                        ["player_harapeko_id"] = row["id"]?.DeepClone(), ["created"] = DateTime.UtcNow.AddHours(9).ToString("yyyy-MM-dd HH:mm:ss"),
                    });
                return 0;
            });
        }
        store.SaveHarapeko(owner, owner.Harapeko);
        return HarapekoAnswer(owner);
    }

    /// <summary>The items a visitor of the master harapekos table wants: (item, quantity, quantity in exchange items).</summary>
    List<(int Item, int Quantity, int Exchange)> Wants(int harapekoId)
    {
        var row = master.Rows("harapekos").FirstOrDefault(h => (int)h["id"] == harapekoId) ?? throw new ApiFailure("unknown harapeko " + harapekoId);
        return Enumerable.Range(1, 4).Where(n => (int?)row["feed_item_id" + n] > 0)
            .Select(n => ((int)row["feed_item_id" + n], (int?)row["feed_item_quantity" + n] ?? 0, (int?)row["feed_exchange_item_quantity" + n] ?? 0))
            .ToList();
    }

    static int Eaten(JsonArray feeds, int itemId) =>
        feeds.SelectMany(f => f["player_harapeko_feed_items"].AsArray()).Where(i => (int?)i["item_id"] == itemId).Sum(i => (int?)i["quantity"] ?? 0);

    /// <summary>Marks the full visitor's reward as received by the caller; refused when it is not owed to them.</summary>
    JsonNode ReceiveHarapekoReward(PlayerRecord receiver, JsonObject input)
    {
        var owner = store.Find(input["player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
        var row = owner.Harapeko?["player_harapekos"];
        if (row == null || (int)row["id"] != (int?)input["player_harapeko_id"] || (int)row["status"] != 2)
            throw new ApiFailure("the harapeko is not full");
        var entry = (owner.Harapeko["history_player_harapeko_rewards"] as JsonArray ?? new JsonArray())
            .FirstOrDefault(r => (int)r["received_player_id"] == int.Parse(receiver.PlayerId));
        if (entry == null || (bool)entry["is_received"])
            throw new ApiFailure("no reward to receive");
        entry["is_received"] = true;
        store.SaveHarapeko(owner, owner.Harapeko);
        return new JsonObject();
    }

    /// <summary>The words' NG words (ng_words.txt beside the program, one a line, matched without case), joined by
    /// commas; no error_words when there are none.</summary>
    JsonNode CheckWords(string words)
    {
        var found = ngWords.Where(w => words.Contains(w, StringComparison.OrdinalIgnoreCase)).ToList();
        return found.Count == 0 ? new JsonObject() : new JsonObject { ["error_words"] = string.Join(",", found) };
    }

    readonly string[] ngWords = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ng_words.txt"))
        .Select(l => l.Trim()).Where(l => l != "").ToArray();

    /// <summary>The player's entry in a lottery: entries of one event are numbered 1, 2, ... across all players, and a
    /// player asking again gets the same entry.</summary>
    JsonNode TakarakujiEntry(PlayerRecord player, JsonObject input)
    {
        string eventId = input["takarakuji_event_id"]?.ToString() ?? throw new ApiFailure("no takarakuji_event_id");
        int entryId = store.MakeTakarakujiEntry(player, eventId);
        return new JsonObject { ["takarakuji_event_entry_id"] = entryId };
    }

    PlayerRecord Known(string playerId) =>
        (playerId == null ? null : store.Find(playerId)) ?? throw new ApiFailure("unknown player " + playerId);

    JsonNode CreatePlayer(JsonObject input, string did)
    {
        string memberNo = input["hsp_member_no"]?.ToString();
        var existing = string.IsNullOrEmpty(memberNo) ? null : store.FindByMemberNo(memberNo);
        if (existing != null && existing.Saved != null)
        {
            // The account already has a save: the client takes it over (device change).
            var data = new JsonObject
            {
                ["player_id"] = existing.PlayerId,
                ["install_key"] = existing.InstallKey,
                ["new_player"] = 0,
            };
            foreach (var table in existing.Saved)
            {
                if (table.Value is JsonArray rows)
                    data[table.Key] = rows.DeepClone();
                else if (table.Value is JsonObject row)
                    data[table.Key] = new JsonArray(row.DeepClone());
            }
            return data;
        }
        var created = store.Create(did, memberNo);
        friends.Registered(memberNo);
        return new JsonObject
        {
            ["player_id"] = created.PlayerId,
            ["install_key"] = created.InstallKey,
            ["new_player"] = 1,
        };
    }
}
