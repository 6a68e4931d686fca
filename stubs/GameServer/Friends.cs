// Stand-in for the game server: the calls between friends (the friend list, presents and requests, the message inbox,
// compensation, invitations and their rewards, the ranking, asking friends to a hungry visitor and the rewards owed once it's full,
// pets going out to friends, a share of them lost on the way home).
// A friend is another player registered here: the client names its LINE friends by their hashed mids, the number each
// player registered with (create_player's hsp_member_no). What the calls send is kept in the data folder's tables
// (PlayerStore.Update) and answered from there. Player id 2 is the game's own visitor town, npc_town.json beside the program.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer;

public class Friends(PlayerStore store, MasterData master)
{
    public const int NpcPlayerId = 2;

    /// <summary>How long a pet stays at a friend's town.</summary>
    static readonly TimeSpan PetVisitStay = TimeSpan.FromHours(1);

    /// <summary>The share of outings the server loses (the TALLAZA_PET_LOST_SHARE setting, 0 to 1; none by default): the pet
    /// stays lost at a friend's, as long again as its visit.</summary>
    static readonly double PetLostShare = double.TryParse(Environment.GetEnvironmentVariable("TALLAZA_PET_LOST_SHARE"), NumberStyles.Float, CultureInfo.InvariantCulture, out var share) ? share : 0;

    /// <summary>How many friends a player may call to one hungry visitor.</summary>
    public const int HarapekoHelpFriends = 3;

    const int FriendHelpPresent = 2; // player_item_presents_action_type.FriendHelp
    const int LuckyFriendPresent = 8; // player_item_presents_action_type.LuckyFriend
    const int DiaryPageSize = 10;

    /// <summary>The visitor town, as the players' saves are kept (table name → rows).</summary>
    public static readonly JsonObject NpcTown = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "npc_town.json"))).AsObject();

    /// <summary>Japan time, the clock of the client's friend and pet times.</summary>
    static DateTime JapanNow => DateTime.UtcNow.AddHours(9);
    static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    static DateTime ParseTime(JsonNode t) => DateTime.Parse((string)t, CultureInfo.InvariantCulture);
    static int NextId(JsonArray rows) => rows.Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
    static int Id(PlayerRecord r) => int.Parse(r.PlayerId);

    /// <summary>The answer to a friend call, or null when the call is not one of them.</summary>
    public JsonNode Answer(string api, JsonNode input, string playerId)
    {
        switch (api)
        {
            case "get_friends":
                return new JsonObject { ["players"] = FriendRows(Known(playerId), Hashes(input)) };
            case "get_ranking":
                return new JsonObject { ["players"] = Ranking(Known(playerId), Hashes(input)) };
            case "save_invitation_message":
                return SaveInvitations(Known(playerId), Hashes(input));
            case "present_items_to_friends":
                return Present(Known(playerId), input as JsonArray ?? new JsonArray());
            case "check_presented_items_from_friends":
                return PresentsTo(Known(playerId), "yyyyMMddHHmmss");
            case "respond_presented_items_from_friends":
                return Respond("presents", Known(playerId), input as JsonArray ?? new JsonArray());
            case "request_items_to_friends":
                return Request(Known(playerId), input as JsonArray ?? new JsonArray());
            case "respond_requested_items_from_friends":
                return Respond("requests", Known(playerId), input?["player_item_requests"] as JsonArray ?? new JsonArray());
            case "get_messages":
                return Messages(Known(playerId));
            case "compensation_get":
                return Compensations(Known(playerId));
            case "compensation_result":
                return Receive("compensations", Known(playerId), input?["items"], 0);
            case "receive_invite_success_rewards":
                return Receive("invite_successes", Known(playerId), input?["message_ids"], 237);
            case "ask_for_help_harapeko":
                return AskForHelp(Known(playerId), input);
            case "get_pet_info":
                Known(playerId);
                return new JsonObject { ["player_pet_visits"] = PetVisitsOf((int)input?["target_player_id"]) };
            case "go_out_pet":
                return GoOut(Known(playerId), input);
            case "go_home_pet":
                return GoHome(Known(playerId), (int)input?["target_player_pet_visit_id"]);
            case "lost_pet":
                return Lost(Known(playerId), input);
            case "get_pet_diaries":
                return Diaries(Known(playerId), (int?)input?["page_no"] ?? 1);
            case "action_to_other_pet":
            case "feed_other_pet":
                return CareForPet(Known(playerId), api, input);
            default:
                return null;
        }
    }

    PlayerRecord Known(string playerId) =>
        (playerId == null ? null : store.Find(playerId)) ?? throw new ApiFailure("unknown player " + playerId);

    static List<string> Hashes(JsonNode input) =>
        (input?["hsp_member_nos"] as JsonArray ?? new JsonArray()).Select(h => h?.ToString()).Where(h => !string.IsNullOrEmpty(h)).ToList();

    static JsonObject SavedPlayer(PlayerRecord r) =>
        r.Saved?["players"] is JsonArray a ? a[0] as JsonObject : r.Saved?["players"] as JsonObject;

    // ---- friends, ranking, lucky friend ----

    JsonArray FriendRows(PlayerRecord me, List<string> hashes)
    {
        var friends = hashes.Select(h => (hash: h, record: store.FindByMemberNo(h))).ToList();
        int? lucky = LuckyFriend(me, friends.Select(f => f.record));
        var invited = store.Update("invitations", rows => rows.Where(r => (int)r["player_id"] == Id(me)).Select(r => (string)r["hsp_member_no"]).ToHashSet());
        var presents = store.Update("presents", rows => rows.Where(r => (int)r["player_id"] == Id(me)).ToList());
        var asks = store.Update("harapeko_asks", rows => rows.Where(r => (int)r["target_player_id"] == Id(me)).ToList());
        var result = new JsonArray();
        foreach (var (hash, friend) in friends)
        {
            var row = new JsonObject
            {
                ["id"] = friend == null ? null : Id(friend),
                ["hsp_member_no"] = hash,
                ["can_invite"] = friend == null && !invited.Contains(hash),
            };
            if (friend != null)
            {
                var harapeko = HungryVisitor(friend);
                row["asked_for_harapeko_help_to_me"] = harapeko != null && asks.Any(a => (int)a["player_id"] == Id(friend) && (int)a["player_harapeko_id"] == (int)harapeko["id"]);
                row["exists_harapeko"] = harapeko != null;
                row["harapeko_remaining_seconds"] = harapeko == null ? 0 : (int)(ParseLimit(harapeko) - DateTime.UtcNow).TotalSeconds;
                var helped = presents.Where(p => (int)p["target_player_id"] == Id(friend) && (int)p["action_type"] == FriendHelpPresent).Select(p => ParseTime(p["request_datetime"])).DefaultIfEmpty().Max();
                row["last_helped_datetime"] = helped == default ? null : Time(helped);
                row["is_lucky_friend"] = lucky == Id(friend);
            }
            result.Add(row);
        }
        return result;
    }

    static DateTime ParseLimit(JsonNode harapeko) => DateTime.Parse((string)harapeko["limit"], null, DateTimeStyles.RoundtripKind);

    /// <summary>The player's hungry visitor while it is still hungry and waiting, else null.</summary>
    static JsonObject HungryVisitor(PlayerRecord owner)
    {
        var row = owner.Harapeko?["player_harapekos"] as JsonObject;
        return row != null && (int)row["status"] == 1 && ParseLimit(row) > DateTime.UtcNow ? row : null;
    }

    /// <summary>Each registered friend's score, the experience in its last save (the ranking's stars are drawn from it).</summary>
    JsonArray Ranking(PlayerRecord me, List<string> hashes)
    {
        var result = new JsonArray();
        foreach (var hash in hashes.Distinct())
        {
            var player = store.FindByMemberNo(hash);
            if (player == null)
                continue;
            result.Add(new JsonObject { ["id"] = Id(player), ["hsp_member_no"] = hash, ["score"] = (int?)SavedPlayer(player)?["experience"] ?? 0 });
        }
        return result;
    }

    /// <summary>The friend who is lucky for the player today: each day the next of its registered friends (by player id),
    /// until the player has given that friend its lucky present.</summary>
    int? LuckyFriend(PlayerRecord me, IEnumerable<PlayerRecord> friends)
    {
        var ids = friends.Where(f => f != null && f.PlayerId != me.PlayerId).Select(Id).Distinct().OrderBy(i => i).ToList();
        if (ids.Count == 0)
            return null;
        var today = JapanNow.Date;
        int lucky = ids[(today - DateTime.MinValue).Days % ids.Count];
        bool given = store.Update("presents", rows => rows.Any(r => (int)r["player_id"] == Id(me) && (int)r["target_player_id"] == lucky
            && (int)r["action_type"] == LuckyFriendPresent && ParseTime(r["request_datetime"]).Date == today));
        return given ? null : lucky;
    }

    /// <summary>What another player's town adds for the viewer: the lucky friend's reward and the pets visiting the town or
    /// out from it.</summary>
    public void AddToTown(JsonObject town, int targetId, string viewerId, JsonNode input)
    {
        var viewer = Known(viewerId);
        if (LuckyFriend(viewer, Hashes(input).Select(store.FindByMemberNo)) == targetId)
            town["lucky_friend_reward_id"] = LuckyReward();
        town["player_pet_visits"] = PetVisitsOf(targetId);
    }

    /// <summary>The day's lucky-friend reward: in turn, a row of the lucky_friend_rewards master table a day (none without rows).</summary>
    int? LuckyReward()
    {
        var rewards = master.Rows("lucky_friend_rewards").ToList();
        return rewards.Count == 0 ? null : (int?)rewards[(JapanNow.Date - DateTime.MinValue).Days % rewards.Count]["id"];
    }

    // ---- invitations ----

    JsonNode SaveInvitations(PlayerRecord me, List<string> hashes)
    {
        bool existing = store.Update("invitations", rows =>
        {
            bool any = false;
            foreach (var hash in hashes)
            {
                if (rows.Any(r => (int)r["player_id"] == Id(me) && (string)r["hsp_member_no"] == hash))
                    any = true;
                else
                    rows.Add(new JsonObject { ["player_id"] = Id(me), ["hsp_member_no"] = hash, ["created"] = Time(JapanNow) });
            }
            return any;
        });
        if (existing)
            throw new ApiFailure("invitation message already saved", 238);
        return new JsonObject();
    }

    /// <summary>A new player someone invited: each inviter gets an invite success to receive.</summary>
    public void Registered(string hash)
    {
        if (string.IsNullOrEmpty(hash))
            return;
        var inviters = store.Update("invitations", rows => rows.Where(r => (string)r["hsp_member_no"] == hash).Select(r => (int)r["player_id"]).Distinct().ToList());
        store.Update("invite_successes", rows =>
        {
            foreach (var inviter in inviters)
                rows.Add(new JsonObject { ["id"] = NextId(rows), ["player_id"] = inviter, ["hsp_member_no"] = hash, ["success_datetime"] = Time(JapanNow), ["received"] = false });
            return 0;
        });
    }

    // ---- presents, requests, the inbox ----

    JsonNode Present(PlayerRecord me, JsonArray targets)
    {
        var now = Time(JapanNow);
        store.Update("presents", rows =>
        {
            foreach (var target in targets)
            {
                var friend = store.Find(target["target_player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
                foreach (var item in target["items"] as JsonArray ?? new JsonArray())
                {
                    var row = (JsonObject)item.DeepClone();
                    // An item id of "null" (a present of no item, such as help) stays null; the lucky friend's present is
                    // the day's lucky-friend reward, which the friend receives too.
                    row["item_id"] = int.TryParse(item["item_id"]?.ToString(), out var itemId) ? itemId
                        : (int?)item["action_type"] == LuckyFriendPresent ? LuckyReward() : null;
                    row["id"] = NextId(rows);
                    row["player_id"] = Id(me);
                    row["target_player_id"] = Id(friend);
                    row["status"] = 0;
                    row["accepted"] = null;
                    row["request_datetime"] = now;
                    rows.Add(row);
                }
            }
            return 0;
        });
        return new JsonObject();
    }

    /// <summary>The presents waiting for the player, with their giver.</summary>
    JsonArray PresentsTo(PlayerRecord me, string dateFormat)
    {
        var waiting = store.Update("presents", rows => rows.Where(r => (int)r["target_player_id"] == Id(me) && (int)r["status"] == 0).Select(r => r.DeepClone()).ToList());
        var result = new JsonArray();
        foreach (JsonObject row in waiting)
        {
            result.Add(new JsonObject
            {
                ["items"] = row,
                ["from_player_id"] = row["player_id"]?.DeepClone(),
                ["hsp_member_no"] = store.Find(row["player_id"].ToString())?.MemberNo,
                ["presented_date"] = ParseTime(row["request_datetime"]).ToString(dateFormat, CultureInfo.InvariantCulture),
            });
        }
        return result;
    }

    JsonNode Request(PlayerRecord me, JsonArray targets)
    {
        var now = Time(JapanNow);
        store.Update("requests", rows =>
        {
            foreach (var target in targets)
            {
                var friend = store.Find(target["player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
                foreach (var item in target["items"] as JsonArray ?? new JsonArray())
                    rows.Add(new JsonObject
                    {
                        ["id"] = NextId(rows), ["player_id"] = Id(me), ["target_player_id"] = Id(friend), ["status"] = 0, ["accepted"] = null,
                        ["item_id"] = item["item_id"]?.DeepClone(), ["quantity"] = 1, ["request_datetime"] = now, ["created"] = now, ["modified"] = now,
                    });
            }
            return 0;
        });
        return new JsonObject();
    }

    /// <summary>The player answers presents or requests sent to it: each is done, accepted or not.</summary>
    JsonNode Respond(string table, PlayerRecord me, JsonArray answers)
    {
        store.Update(table, rows =>
        {
            foreach (var answer in answers)
            {
                var row = rows.FirstOrDefault(r => (int)r["id"] == (int)answer["id"] && (int)r["target_player_id"] == Id(me));
                if (row == null)
                    continue;
                row["status"] = 1;
                row["accepted"] = answer["accepted"]?.DeepClone();
            }
            return 0;
        });
        return new JsonObject();
    }

    JsonNode Messages(PlayerRecord me)
    {
        var requests = store.Update("requests", rows => rows.Where(r => (int)r["target_player_id"] == Id(me) && (int)r["status"] == 0).Select(r => r.DeepClone()).ToArray());
        var requesters = new JsonObject();
        foreach (var id in requests.Select(r => r["player_id"].ToString()).Distinct())
            requesters[id] = new JsonObject { ["hsp_member_no"] = store.Find(id)?.MemberNo };
        var asks = store.Update("harapeko_asks", rows => rows.Where(r => (int)r["target_player_id"] == Id(me)).Select(r => r.DeepClone()).ToList());
        return new JsonObject
        {
            ["presented_items"] = PresentsTo(me, "yyyy-MM-dd HH:mm:ss"),
            ["requested_items"] = new JsonObject { ["players"] = requesters, ["player_item_requests"] = new JsonArray(requests) },
            ["compensations"] = Compensations(me),
            // Asks for a visitor that is still hungry.
            ["harapeko_ask_for_helps"] = new JsonArray(asks.Where(a =>
            {
                var owner = store.Find(a["player_id"].ToString());
                var hungry = owner == null ? null : HungryVisitor(owner);
                return hungry != null && (int)hungry["id"] == (int)a["player_harapeko_id"];
            }).ToArray()),
            ["invite_successes"] = new JsonArray(store.Update("invite_successes", rows =>
                rows.Where(r => (int)r["player_id"] == Id(me) && !(bool)r["received"]).Select(r => r.DeepClone()).ToArray())),
            ["harapeko_reward_items"] = HarapekoRewards(me),
        };
    }

    /// <summary>The rewards of full visitors (the player's own or a friend's it fed) owed to the player and not yet received.</summary>
    JsonArray HarapekoRewards(PlayerRecord me)
    {
        var owed = store.Update("harapeko_rewards", rows => rows.Where(r => (int)r["target_player_id"] == Id(me)).Select(r => r.DeepClone().AsObject()).ToList());
        var result = new JsonArray();
        foreach (var row in owed)
        {
            var harapeko = store.Find(row["player_id"].ToString())?.Harapeko;
            if ((int?)harapeko?["player_harapekos"]?["id"] != (int)row["player_harapeko_id"]
                || !(harapeko["history_player_harapeko_rewards"] as JsonArray ?? new JsonArray()).Any(h => (int)h["received_player_id"] == Id(me) && !(bool)h["is_received"]))
                continue;
            row["player_harapeko_reward_items"] = harapeko["reward_items"]?.DeepClone() ?? new JsonArray();
            result.Add(row);
        }
        return result;
    }

    /// <summary>The compensations the operators put in the compensations table for the player, not yet received.</summary>
    JsonArray Compensations(PlayerRecord me) =>
        new JsonArray(store.Update("compensations", rows =>
            rows.Where(r => (int)r["player_id"] == Id(me) && !((bool?)r["received"] ?? false)).Select(r => r.DeepClone()).ToArray()));

    /// <summary>Marks the player's rows received; one already received fails with alreadyCode (when given).</summary>
    JsonNode Receive(string table, PlayerRecord me, JsonNode items, int alreadyCode)
    {
        bool already = store.Update(table, rows =>
        {
            bool any = false;
            foreach (var item in items as JsonArray ?? new JsonArray())
            {
                var row = rows.FirstOrDefault(r => (int)r["id"] == (int)item["id"] && (int)r["player_id"] == Id(me));
                if (row == null)
                    continue;
                any |= (bool?)row["received"] ?? false;
                row["received"] = true;
            }
            return any;
        });
        if (already && alreadyCode != 0)
            throw new ApiFailure("already received", alreadyCode);
        return new JsonObject();
    }

    // ---- a hungry visitor: asking friends ----

    JsonNode AskForHelp(PlayerRecord me, JsonNode input)
    {
        var friend = store.Find(input?["player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
        var harapeko = HungryVisitor(me);
        if (harapeko == null || (int)harapeko["id"] != (int?)input["player_harapeko_id"])
            throw new ApiFailure("no such harapeko");
        int asked = store.Update("harapeko_asks", rows =>
        {
            var mine = rows.Where(r => (int)r["player_id"] == Id(me) && (int)r["player_harapeko_id"] == (int)harapeko["id"]).ToList();
            if (mine.Count >= HarapekoHelpFriends)
                throw new ApiFailure("no more friends can be called");
            if (!mine.Any(r => (int)r["target_player_id"] == Id(friend)))
                rows.Add(new JsonObject
                {
                    ["id"] = NextId(rows), ["player_id"] = Id(me), ["target_player_id"] = Id(friend), ["player_harapeko_id"] = harapeko["id"]?.DeepClone(),
                    ["harapeko_id"] = harapeko["harapeko_id"]?.DeepClone(), ["created"] = Time(JapanNow),
                });
            return rows.Count(r => (int)r["player_id"] == Id(me) && (int)r["player_harapeko_id"] == (int)harapeko["id"]);
        });
        harapeko["remaining_number_of_help_friend"] = HarapekoHelpFriends - asked;
        store.SaveHarapeko(me, me.Harapeko);
        return new JsonObject { ["remaining_number_of_help_friend"] = HarapekoHelpFriends - asked };
    }

    // ---- pets going out ----

    /// <summary>The pets out now from the player's town or visiting it (or lost to it).</summary>
    public JsonArray PetVisitsOf(int playerId) =>
        new JsonArray(store.Update("pet_visits", rows => rows.Where(r => (int)r["status"] == 1 && ((int)r["player_id"] == playerId
            || (int)r["visit_destination_player_id"] == playerId || (int?)r["lost_destination_player_id"] == playerId)).Select(r => r.DeepClone()).ToArray()));

    JsonArray OwnVisits(PlayerRecord me) =>
        new JsonArray(store.Update("pet_visits", rows => rows.Where(r => (int)r["player_id"] == Id(me) && (int)r["status"] == 1).Select(r => r.DeepClone()).ToArray()));

    JsonNode GoOut(PlayerRecord me, JsonNode input)
    {
        int petId = (int)input?["target_player_pet_id"];
        var pet = (me.Saved?["player_pets"] as JsonArray ?? new JsonArray()).FirstOrDefault(p => (int)p["id"] == petId)
            ?? throw new ApiFailure("no such pet in the last save");
        var destination = (int)input["destination_player_id"];
        if (destination != NpcPlayerId && store.Find(destination.ToString()) == null)
            throw new ApiFailure("unknown player");
        var now = JapanNow;
        store.Update("pet_visits", rows =>
        {
            // A visit whose end time (a lost pet's, its lost end) has passed is over: the game brings the pet home by itself.
            foreach (var ended in rows.Where(r => (int)r["player_id"] == Id(me) && (int)r["status"] == 1 && ParseTime(r["lost_end_datetime"] ?? r["end_datetime"]) <= now))
                ended["status"] = 2;
            if (rows.Any(r => (int)r["player_id"] == Id(me) && (int)r["player_pet_id"] == petId && (int)r["status"] == 1))
                throw new ApiFailure("the pet is already out");
            rows.Add(new JsonObject
            {
                ["id"] = NextId(rows), ["player_id"] = Id(me), ["player_pet_id"] = petId, ["pet_id"] = pet["pet_id"]?.DeepClone(),
                ["pet_name"] = pet["name"]?.DeepClone(), ["visit_destination_player_id"] = destination, ["start_datetime"] = Time(now),
                ["end_datetime"] = Time(now + PetVisitStay), ["lost_destination_player_id"] = null,
                ["lost_end_datetime"] = Random.Shared.NextDouble() < PetLostShare ? Time(now + PetVisitStay + PetVisitStay) : null,
                ["status"] = 1, ["read_status"] = 0, ["created"] = Time(now), ["modified"] = Time(now),
            });
            return 0;
        });
        return new JsonObject { ["player_pet_visits"] = OwnVisits(me) };
    }

    JsonNode GoHome(PlayerRecord me, int visitId)
    {
        store.Update("pet_visits", rows =>
        {
            var visit = rows.FirstOrDefault(r => (int)r["id"] == visitId && (int)r["player_id"] == Id(me)) ?? throw new ApiFailure("no such visit");
            visit["status"] = 2;
            visit["modified"] = Time(JapanNow);
            return 0;
        });
        return new JsonObject();
    }

    /// <summary>The pet lost its way on the road home: it stays with the friend named, as long again as its visit.</summary>
    JsonNode Lost(PlayerRecord me, JsonNode input)
    {
        int visitId = (int)input?["target_player_pet_visit_id"];
        var friend = store.Find(input["lost_destination_player_id"]?.ToString()) ?? throw new ApiFailure("unknown player");
        store.Update("pet_visits", rows =>
        {
            var visit = rows.FirstOrDefault(r => (int)r["id"] == visitId && (int)r["player_id"] == Id(me)) ?? throw new ApiFailure("no such visit");
            visit["lost_destination_player_id"] = Id(friend);
            visit["lost_end_datetime"] ??= Time(ParseTime(visit["end_datetime"]) + PetVisitStay);
            visit["modified"] = Time(JapanNow);
            return 0;
        });
        return new JsonObject { ["player_pet_visits"] = OwnVisits(me) };
    }

    /// <summary>A friend plays with or feeds a visiting pet: kept, and written in the owner's pet diary (its line is the
    /// first of the pet_diary_messages master table).</summary>
    JsonNode CareForPet(PlayerRecord me, string api, JsonNode input)
    {
        int visitId = (int)input?["target_player_pet_visit_id"];
        var visit = store.Update("pet_visits", rows => rows.FirstOrDefault(r => (int)r["id"] == visitId && (int)r["status"] == 1)?.DeepClone())
            ?? throw new ApiFailure("no such visit");
        store.Update("pet_cares", rows =>
        {
            rows.Add(new JsonObject { ["api"] = api, ["player_id"] = Id(me), ["player_pet_visit_id"] = visitId, ["data"] = input.DeepClone(), ["created"] = Time(JapanNow) });
            return 0;
        });
        var message = master.Rows("pet_diary_messages").Select(m => (int?)m["id"]).Min();
        if (message != null)
            store.Update("pet_diaries", rows =>
            {
                rows.Add(new JsonObject
                {
                    ["id"] = NextId(rows), ["player_id"] = visit["player_id"]?.DeepClone(), ["player_pet_id"] = visit["player_pet_id"]?.DeepClone(),
                    ["player_pet_visit_id"] = visitId, ["pet_diary_message_id1"] = message, ["pet_diary_message_id2"] = null,
                    ["pet_diary_message_id3"] = null, ["friend_player_id"] = Id(me),
                });
                return 0;
            });
        return new JsonObject();
    }

    /// <summary>The player's pet diary, newest first, a page at a time (pages from 1).</summary>
    JsonNode Diaries(PlayerRecord me, int page)
    {
        var mine = store.Update("pet_diaries", rows => rows.Where(r => (int)r["player_id"] == Id(me)).Reverse().Select(r => r.DeepClone()).ToList());
        var shown = mine.Skip((Math.Max(page, 1) - 1) * DiaryPageSize).Take(DiaryPageSize).ToArray();
        return new JsonObject
        {
            ["player_pet_diaries"] = new JsonArray(shown),
            ["player_pet_brought_statuses"] = new JsonArray(),
            ["has_next"] = mine.Count > Math.Max(page, 1) * DiaryPageSize,
        };
    }
}
