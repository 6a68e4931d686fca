/*
 * Fetches the gacha series lineup with the player-ID token. Each series in the reply becomes a
 * GachaSeries entity whose building list and stamp count weight list are filled from nested
 * arrays. The callback always receives a list, which is empty on failure and partial if parsing
 * throws.
 */
using System;
using System.Text;
using System.Collections.Generic;

using LitJson;

using TallaZa.Data.Dictionary;


/// <summary>
/// ガチャラインナップ取得 API
/// </summary>
public class GetGachaSeriesApi : APISingletonModel<GetGachaSeriesApi>
{

	#region JSON API に渡すデータ構造

	public const string API_NAME = "get_gacha_series";

	#endregion


	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;


	#region コールバックハンドラ

	/// <summary>
	/// ガチャのラインナップを取得するエントリポイント。
	/// 
	/// コールバック
	/// 成功時：List&lt;GachaSeries&gt; をパラメータに、メタ情報などの LSAPIResponse とともに呼び出されます。
	/// </summary>
	public void GetGachaSeries(Action<LSAPIResponse, List<GachaSeries>> callback)
	{
		StringBuilder postData = new StringBuilder();
		JsonWriter writer = new JsonWriter(postData);

		writer.WriteObjectStart();
		{
			writer.WritePropertyName(API_NAME);
			{
				writer.Write("null");
			}

			writer.WriteObjectEnd();
		}


		// The reply is parsed only when it reports success; otherwise the callback gets an empty
		// list along with the reply.
		CallByTypeAorB(API_NAME, TOKEN_METHOD, postData.ToString(), new APICallback((response) => {
			List<GachaSeries> itemNum = new List<GachaSeries>();
			if (response.IsSucceeded) {
				itemNum = GetGachaItemsDataFromJson(response);
			}

			callback(response, itemNum);
		}));
	}

	/// <summary>
	/// ガチャアイテムを取得したときのJSONデータから情報を取り出して返します。
	/// </summary>
	private List<GachaSeries> GetGachaItemsDataFromJson(LSAPIResponse response)
	{
		var result = new List<GachaSeries>();
		// Any parsing error is logged, and the series parsed so far are returned, so a bad row
		// cuts the list short instead of failing the call.
		try {

			System.Collections.IList dict = response.GetValue<System.Collections.IList>(API_NAME, "data");
			if (dict != null) {
				var dictConv = new TallaZa.Data.Dictionary.DictionaryConverter();
				// The foreach casts each row to IDictionary<string, object>, so a row of another
				// type throws and is caught below.
				foreach (IDictionary<string, object> gachaSeries in dict) {
					var gacha = dictConv.CreateEntityFromDictionary<GachaSeries>(gachaSeries);
					// Both nested keys must be present. A missing key throws KeyNotFoundException
					// and a null value throws in the foreach; the outer handler catches either.
					System.Collections.IList gachaSeriesBuilding = (System.Collections.IList)gachaSeries["gacha_series_building"];
					// The list is replaced with a new one, so its entries come only from this
					// reply.
					gacha.GachaSeriesBuildings = new List<GachaSeriesBuilding>();

					foreach (IDictionary<string, object> gachaSeriesBuildingData in gachaSeriesBuilding) {
						var gachaItem = dictConv.CreateEntityFromDictionary<GachaSeriesBuilding>(gachaSeriesBuildingData);
						gacha.GachaSeriesBuildings.Add(gachaItem);
					}

					System.Collections.IList gachaSeriesStampCountWeights = (System.Collections.IList)gachaSeries["gacha_series_stamp_count_weights"];
					// The weights list is likewise rebuilt from scratch for each series, in reply
					// order.
					gacha.GachaSeriesStampCountWeights = new List<GachaSeriesStampCountWeight>();
					foreach (IDictionary<string, object> gachaSeriesStampCountWeightsData in gachaSeriesStampCountWeights) {
						var stampCountWeight = dictConv.CreateEntityFromDictionary<GachaSeriesStampCountWeight>(gachaSeriesStampCountWeightsData);
						gacha.GachaSeriesStampCountWeights.Add(stampCountWeight);
					}

					result.Add(gacha);
				}
			}
		}
		catch (Exception e) {
			SE9Logger.LogError("GetGachaItemsDataFromJson error !!!", e);
		}
		return result;
	}
	#endregion

}
