/*
 * Sends get_version with the device token method and a body whose only property is the API name.
 * The raw reply goes unchanged to the caller's callback.
 */
using MiniJSON;
using System.Text;
using UniRx;
using LitJson;


public class GetVersionAPI : APISingletonModel<GetVersionAPI>
{
	public const string API_NAME = "get_version";

	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.DID;

	public const string OUTPUT_KEY_DATA_APP_VERSION = "app_version";
	public const string OUTPUT_KEY_DATA_LAST_UPDATE_TIME = "last_updated_datetime";

	public GetVersionAPI()
	{
	}

	public void Call(APICallback callback = null)
	{
		var data = GetStringForData();
		CallByTypeAorB(API_NAME, TOKEN_METHOD, data, callback);
	}

	private string GetStringForData()
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter w = new JsonWriter(sb);

		w.WriteObjectStart();

		w.WritePropertyName(API_NAME);
		// Writing null as the value makes the body {"get_version":null}.
		w.Write((string)null);

		w.WriteObjectEnd();

		return sb.ToString();
	}
}
