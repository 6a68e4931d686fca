/*
 * Fetches one page of pet diaries and turns the response into entities. Call sends the loft flag
 * and page number. On success it parses the diary list, stores each brought status in the street's
 * PlayerPetBroughtStatuses table and reads the has_next flag, then passes the raw response, the
 * diaries and the flag to the callback. On failure the callback still runs, with an empty list and
 * false. Each parser catches and logs its own exceptions, so a broken section does not stop the
 * others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.Dictionary;

/// <summary>
/// ペットのいちおしと日記APIを取得する機能
/// </summary>
public class GetPetDiariesAPI : APISingletonModel<GetPetDiariesAPI>
{
    public const string API_NAME = "get_pet_diaries";
    public const string INPUT_KEY_DATA_PET_EXISTS_IN_LOFT = "pet_exists_in_loft";
    public const string INPUT_KEY_DATA_PAGE_NO = "page_no";

    private const string RESPONSE_DATA_KEY_DIARIES = "player_pet_diaries";
    private const string RESPONSE_DATA_KEY_BROUGHT = "player_pet_brought_statuses";
    private const string RESPONSE_DATA_KEY_HAS_NEXT = "has_next";

    public bool _debugAPIFailed;

    public void Call(bool petExistsInLoft, int pageNo, System.Action<LSAPIResponse, List<PlayerPetDiary>, bool> callback)
    {
        var dic = new SerializableDictionary<string, object>{
            { API_NAME,new SerializableDictionary<string, object>
                {
                    { INPUT_KEY_DATA_PET_EXISTS_IN_LOFT,petExistsInLoft },
                    { INPUT_KEY_DATA_PAGE_NO,pageNo },
                }
            }
            };

        CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, MiniJSON.Json.Serialize(dic),
            new APICallback((response) =>
            {
                List<PlayerPetDiary> petDiaries = new List<PlayerPetDiary>();
                bool hasNext = false;

                // レスポンスを処理する
                if (response.IsSucceeded)
                {
                    petDiaries = GetPetDiariesDataFromJson(response);
                    // Only stores brought statuses into game state; the callback receives nothing
                    // from it.
                    GetPetBroughtDataFromJson(response);
                    hasNext = GetHasNextDataFromJson(response);
                }

                // 事後処理
                callback(response, petDiaries, hasNext);
            }));
    }

    /// <summary>日記データをエンティティ化</summary>
    private List<PlayerPetDiary> GetPetDiariesDataFromJson(LSAPIResponse response)
    {
        // The list lives outside the try, so an error partway through returns the diaries
        // converted up to that point.
        var list = new List<PlayerPetDiary>();

        try
        {
            // Null when the response has no data section, which yields an empty list.
            var jsonDic = response.GetValue<IDictionary<string, object>>(API_NAME, "data");

            if (jsonDic != null)
            {
                var conv = new DictionaryConverter();
                // A missing key or a non-list value throws, and the catch below logs it.
                var diaryEntries = (IList)jsonDic[RESPONSE_DATA_KEY_DIARIES];

                foreach (IDictionary<string, object> elem in diaryEntries)
                {
                    var diary = conv.CreateEntityFromDictionary<PlayerPetDiary>(elem);
                    list.Add(diary);
                }
            }
        }
        catch (System.Exception ex)
        {
            SE9Logger.LogError("GetPetDiariesDataFromJson error !!!", ex);
        }

        return list;
    }

    private void GetPetBroughtDataFromJson(LSAPIResponse response)
    {
        try
        {
            var jsonDic = response.GetValue<IDictionary<string, object>>(API_NAME, "data");

            if (jsonDic != null)
            {
                var conv = new DictionaryConverter();
                var broughtEntries = (IList)jsonDic[RESPONSE_DATA_KEY_BROUGHT];

                foreach (IDictionary<string, object> elem in broughtEntries)
                {
                    var brought = conv.CreateEntityFromDictionary<PlayerPetBroughtStatus>(elem);
                    var game = LSGameManager.GameContext;
                    // Each entry is added as soon as it is converted, so entries before a failing
                    // one stay stored.
                    game.Street.PlayerPetBroughtStatuses.Create(brought);
                }
            }
        }
        catch (System.Exception ex)
        {
            SE9Logger.LogError("GetPetBroughtDataFromJson error !!!", ex);
        }
    }

    private bool GetHasNextDataFromJson(LSAPIResponse response)
    {
        var hasNext = false;

        try
        {
            var jsonDic = response.GetValue<IDictionary<string, object>>(API_NAME, "data");

            if (jsonDic != null)
            {
                // A missing or non-bool has_next throws, is logged, and leaves the result false.
                hasNext = (bool)jsonDic[RESPONSE_DATA_KEY_HAS_NEXT];
            }
        }
        catch (System.Exception ex)
        {
            SE9Logger.LogError("GetHasNextDataFromJson error !!!", ex);
        }

        return hasNext;
    }
}
