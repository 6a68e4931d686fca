/*
 * Wraps two compensation endpoints. compensation_get fetches the list of pending compensations and
 * turns each data row into a CompensationContainer. compensation_result reports one or more
 * compensation IDs back, each marked with a result of true. Both build LitJson bodies keyed by the
 * endpoint name and send them through the inherited CallByTypeAorB with the player-ID token,
 * handing the reply to a callback.
 */
using System;
using System.Text;
using System.Collections.Generic;

using LitJson;


/// <summary>
/// 補填 API
/// </summary>
public class CompensationAPI : APISingletonModel<CompensationAPI>
{
	public const string API_NAME_COMPENSATION_GET = "compensation_get";
	public const string API_NAME_COMPENSATION_RESULT = "compensation_result";

	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

	// データパラメーター
	public const string KEY_ITEMS = "items";
	public const string KEY_RESULT = "result";

	/// <summary>
	/// 補填一覧を取得。
	/// </summary>
	public void GetFromCompensationGet(Action<LSAPIResponse, List<CompensationContainer>> callback)
	{
		String sendData = GetStringForData();

		CallByTypeAorB(
			API_NAME_COMPENSATION_GET, TOKEN_METHOD, sendData,
			new APICallback(
				(response) => {
				// The callback always receives a list, which is empty when the call failed, so
				// callers need not null-check it; the reply is passed as well for error details.
				List<CompensationContainer> resultList = new List<CompensationContainer>();
				if (response.IsSucceeded) {
					// 補填
					resultList = CompensationAPI.Instance.GetCompensationItemsFromJsonData(response);
				}
				else {
					SE9Logger.LogDebug(string.Format("{0} Response Error !!!", API_NAME_COMPENSATION_GET));
				}
				callback(response, resultList);
			}
		)
		);
	}
	#region データ取得

	// compensation_get
	private string GetStringForData()
	{
		StringBuilder postData = new StringBuilder();
		JsonWriter writer = new JsonWriter(postData);

		writer.WriteObjectStart();
		{
			writer.WritePropertyName(API_NAME_COMPENSATION_GET);
			{
				// The request carries no parameters, so the endpoint name maps to a JSON null:
				// {"compensation_get":null}.
				writer.Write((string)null);
			}
		}
		writer.WriteObjectEnd();

		return postData.ToString();
	}

	/// <summary>
	/// 補填情報を取得する。
	/// </summary>
	private List<CompensationContainer> GetCompensationItemsFromJsonData(LSAPIResponse response)
	{
		List<CompensationContainer> resultList = new List<CompensationContainer>();
		// The value under compensation_get → data is read as a list of row objects; if it is
		// absent, an empty list is returned.
		System.Collections.IList dict = response.GetValue<System.Collections.IList>(API_NAME_COMPENSATION_GET, "data");

		if (dict != null) {
			TallaZa.Data.Dictionary.DictionaryConverter dictConv = new TallaZa.Data.Dictionary.DictionaryConverter();
			foreach (object child in dict) {
				var childDict = child as Dictionary<string, object>;

				// Rows that are not dictionaries are logged and skipped instead of aborting the
				// whole list.
				if (childDict == null) {
					SE9Logger.LogError("data is not a Dictionary<string, object>");
				}
				else {
					resultList.Add(new CompensationContainer(dictConv.CreateEntityFromDictionary<Compensation>(childDict)));
				}
			}
		}

		return resultList;
	}
	#endregion


	public void CallCompensationResult(int compensationId, APICallback callback)
	{
		// Wraps the single ID in a list so both overloads share one request builder.
		List<int> compensationIdList = new List<int> { compensationId };
		CallCompensationResult(compensationIdList, callback);
	}

	/// <summary>
	/// 補填結果を送る。１件あたり Id と受け取り結果を送ります。
	/// </summary>
	public void CallCompensationResult(List<int> compensationIdList, APICallback callback)
	{
		String sendData = GetStringForData(compensationIdList);

		CallByTypeAorB(API_NAME_COMPENSATION_RESULT, TOKEN_METHOD, sendData, callback);
	}

	#region データ取得
	// compensation_result
	private string GetStringForData(List<int> compensationIdList)
	{
		// For IDs 5 and 9 the output is
		// {"compensation_result":{"items":[{"id":5,"result":true},{"id":9,"result":true}]}}, with
		// the id property named by INPUT_KEY_ID. An empty list sends an empty items array.
		StringBuilder postData = new StringBuilder();
		JsonWriter writer = new JsonWriter(postData);

		writer.WriteObjectStart();
		{
			writer.WritePropertyName(API_NAME_COMPENSATION_RESULT);
			{
				writer.WriteObjectStart();
				{
					writer.WritePropertyName(KEY_ITEMS);
					{
						writer.WriteArrayStart();

						foreach (int compensationId in compensationIdList) {
							writer.WriteObjectStart();
							{
								writer.WritePropertyName(INPUT_KEY_ID);
								// Every entry reports a result of true; the request has no way to
								// report any other outcome.
								writer.Write(compensationId);

								// 結果を送る
								writer.WritePropertyName(KEY_RESULT);
								// 固定値をべた書きになっています。
								writer.Write(true);
							}
							writer.WriteObjectEnd();
						}

						writer.WriteArrayEnd();
					}
				}
				writer.WriteObjectEnd();
			}
		}
		writer.WriteObjectEnd();

		return postData.ToString();
	}
	#endregion

}
