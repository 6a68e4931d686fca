/*
 * Downloads table updates from the sync endpoint and hands them to SyncDataWriter. The request
 * carries the last stored digest for each requested table, plus the app version, a launching flag
 * and compact=true. When the response succeeds, SyncAPICallback extracts the returned tables,
 * turns each into columns and rows, waits for the write, and then stores the new digests with the
 * player's language code. The promise yields a Result holding the response and the names of the
 * tables that were written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TallaZa.Data;
using LitJson;
using EVVEVEX;
using EVVEVEX.Promise;
using System.Linq;
using UnityEngine;

////////////////////////////////////////////////////////////
// remote API: sync
//
// Response Success: 
// Error Codes: 200 (General API error code)
////////////////////////////////////////////////////////////

public class SyncAPI : APISingletonModel<SyncAPI>
{
    public const string API_NAME = "sync";
    public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

    private const string INPUT_KEY_DIGEST = "digest";
    
    private const string INPUT_KEY_DATA_APP_VERSION = "app_version";
    private const string INPUT_KEY_DATA_LAUNCHING = "launching";
    private const string INPUT_KEY_DATA_COMPACT = "compact";
    
    private const int SAVE_RECORDS_PER_FRAME = 100;             // 保存中はフリーズする為、1フレームで保存するレコード数を指定する


    /// <summary>
    /// True from Awake until the first request body is built, so only the first sync after startup
    /// sends launching=1.
    /// </summary>
    private bool isLaunching;
    private SyncDataManager syncDataManager;

    protected override void Awake()
    {
        base.Awake();

        isLaunching = true;
        syncDataManager = SyncDataManager.Instance;
    }

    public void Call(string[] tables, GameContext context, Action<Result> onFinish)
    {
        onFinish = onFinish ?? (_ => { });

        Call(tables, context)
            .Then(onFinish);
    }

    public IPromise<Result> Call(string[] tables, GameContext context)
    {
        return CallByTypeAorB(
                API_NAME, TOKEN_METHOD, GetJsonStringForData(tables))
            .ThenPromise(resp =>
            {
                // Filled in by SyncAPICallback, because a coroutine cannot return a value; Result
                // reads it after the coroutine completes.
                var writtenTables = new LSCoroutineResult<List<string>>();
                return Promise.FromCoroutine(
                        () => SyncAPICallback(resp, tables, context, writtenTables),
                        this)
                    .Then(() => new Result(resp, writtenTables.Value));
            });
    }

    private string GetJsonStringForData(string[] tables)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb);

        writer.WriteObjectStart();
        writer.WritePropertyName(API_NAME);
        writer.WriteObjectStart();

        var digestsIfLanguageIsSame = new Dictionary<string, string>();
        var player = LSGameManager.GameContext.Player;
        var data = syncDataManager.GetSyncData();
        // Stored digests are reused only if they were saved under the player's current language.
        // Otherwise every table is sent with an empty digest.
        if (player.Language.Code.ToString() == data.languageCode)
        {
            digestsIfLanguageIsSame = syncDataManager.GetAllLastDigests();
        }

        writer.WritePropertyName(INPUT_KEY_DIGEST);
        writer.WriteObjectStart();
        foreach(var x in tables)
        {
            writer.WritePropertyName(x);
            // A table without a stored digest gets an empty string: for tables [a, b] with only a
            // stored, this writes {"a": <digest>, "b": ""}.
            writer.Write(digestsIfLanguageIsSame.ContainsKey(x) ? digestsIfLanguageIsSame[x] : string.Empty);
        }
        writer.WriteObjectEnd();

        string appVersion = LSGameManager.Instance.appVersion;
        writer.WritePropertyName(INPUT_KEY_DATA_APP_VERSION);
        writer.Write(appVersion);
        
        int launchingValue = 0;
        if (this.isLaunching)
        {
            this.isLaunching = false;
            launchingValue = 1;
        }
        writer.WritePropertyName(INPUT_KEY_DATA_LAUNCHING);
        writer.Write(launchingValue);
        writer.WritePropertyName(INPUT_KEY_DATA_COMPACT);
        writer.Write(true);
        
        writer.WriteObjectEnd();
        writer.WriteObjectEnd();

        return sb.ToString();
    }

    public IEnumerator SyncAPICallback(LSAPIResponse response, string[] tables, GameContext context,
        LSCoroutineResult<List<string>> writtenTables)
    {
        if (!response.IsSucceeded)
        {
            yield break;
        }

        // Keeps only the tables whose response holds a data map under sync.data.<table>. For
        // example, asking for [a, b] when only a comes back yields {a: ...}, and only a is later
        // reported as written.
        var responseTables = tables
            .Select(x => new
            {
                Table = response.GetValue<Dictionary<string, object>>(API_NAME, "data", x),
                TableName = x
            })
            .Where(x => x.Table != null)
            .ToDictionary(x => x.TableName, x => x.Table);

        // Digests of the returned tables are reset before writing. New ones are saved only after
        // the write ends without error, because an error throws before Save is reached.
        syncDataManager.ResetLastDigest(responseTables.Keys.ToArray());

        var writer = WriteAsync(context, responseTables);
        yield return TryCoroutine(
            writer.Wait(),
            null);
        if (writer.Error != null)
        {
            // Errors that are not exceptions are wrapped, so the coroutine fails with an Exception
            // either way.
            Exception exp = (writer.Error as Exception) ?? new Exception(writer.Error.ToString());
            throw exp;
        }

        var allDigests = syncDataManager.GetAllLastDigests();
        foreach (var responseTableNameAndValue in responseTables)
        {
            string tableName = responseTableNameAndValue.Key;
            Dictionary<string, object> responseTable = responseTableNameAndValue.Value;
            // Each returned table must carry its new digest string under "digest". Tables missing
            // from the response keep their earlier digest.
            allDigests[tableName] = (string)responseTable[INPUT_KEY_DIGEST];
        }

        var player = LSGameManager.GameContext.Player;
        // The language code is saved with the digests so that the next request can tell whether
        // they may be reused.
        syncDataManager.Save(allDigests, player.Language.Code.ToString());

        yield return null;

        writtenTables.Value = responseTables.Select(x => x.Key).ToList();
    }

    private IPromise WriteAsync(
            GameContext context, IDictionary<string, Dictionary<string, object>> responseTables)
    {
        var entries = responseTables.Select(x =>
            {
                var tableName = x.Key;
                // The data node is a list whose first element holds the column names and whose
                // remaining elements are rows: [["id","name"],[1,"x"],[2,"y"]] gives two columns
                // and two rows.
                var data = APIUtil.FindNode<IList<object>>(x.Value, "data");
                // A table without a data node is logged and left out of the write.
                if (data == null)
                {
                    Debug.Log("data node not found of " + tableName);
                    return null;
                }

                List<string> columns;
                List<IList<object>> rows;
                if (data.Count > 0)
                {
                    columns = ((IList<object>)data[0]).Cast<string>().ToList();
                    rows = data.Skip(1).Cast<IList<object>>().ToList();
                }
                else
                {
                    // An empty data list still yields an entry, with no columns and no rows.
                    columns = new List<string>();
                    rows = new List<IList<object>>();
                }

                var entityType = context.GetEntityTypeFromTableName(tableName);

                return new SyncDataWriter.Entry(tableName, entityType, columns, rows);
            })
            .Where(x => x != null)
            .ToList();

        // When there is nothing to write, an already resolved promise is returned instead of
        // calling SyncDataWriter.
        if (entries.Count == 0)
        {
            return Promise.Resolve();
        }

        return SyncDataWriter.WriteAsync(entries);
    }
    
    // ----------------------------------------
    // 名前空間の中の class は UnityEngine.Object などと衝突するらしく、
    // 参照エラーが起こる
    // 名前空間が存在する以上は仕方ないので、 namespace は設けない。
    // ----------------------------------------
    public class Result
    {
        public LSAPIResponse Response { get; private set; }
        public IList<string> SyncTables { get; private set; }

        public Result(LSAPIResponse response, List<string> syncTables)
        {
            Response = response;
            SyncTables = syncTables.AsReadOnly();
        }
    }
}
