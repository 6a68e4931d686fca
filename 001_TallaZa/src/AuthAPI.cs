/*
 * Builds the auth request, sends it through the inherited CallByTypeAorB with the player-ID token,
 * and wraps the reply in a nested Response that unpacks several entity arrays from the reply's
 * data object. The request body is a LitJson object keyed by API_NAME. It carries a device UUID,
 * the current player level, two optional fix fields and a hash of a salted DLL size. The
 * Promise-returning Call does the work, and the Action overload sends both outcomes to one
 * handler. A separate helper copies read status from the cached street pet visits onto freshly
 * parsed visits.
 */
using System;
using System.Text;
using System.Collections.Generic;

using LitJson;
using EVVEVEX.Promise;
using System.Linq;
using UnityEngine;

using TallaZa.Data.Dictionary;


/// <summary>
/// 認証 API
/// </summary>
public class AuthAPI : APISingletonModel<AuthAPI>
{

	#region JSON API に渡すデータ構造

	/// <summary>
	/// Serves both as the outer JSON property name of the request and as the first key segment when
	/// reading the reply's data.
	/// </summary>
	public const string API_NAME = "auth";  // リクエスト生データ中で使われてる名称

	// 入力データ key
	public const string INPUT_KEY_DATA_LEVEL = "level";	// プレイヤーレベル
	public const string INPUT_KEY_DATA_DID = "did";	// 一意キーだそうだ
	public const string INPUT_KEY_DATA_FIX_HSP_MEMBER_NO = "fix_hsp_member_no";
	public const string INPUT_KEY_DATA_FIX_PLAYER_TYPE = "fix_player_type";
	public const string INPUT_KEY_DLL_HASH = "dll_hash";

	#endregion


	/// <summary>
	/// Selects which token the inherited call sends; this API sends the player ID, whereas
	/// CreatePlayerAPI sends DID.
	/// </summary>
	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

	// DLL ハッシュの計算に使用する塩（ソルト）
	public const string MANIPULATION_DETECTION_HASH_SALT = "HASH_SALT_PLACEHOLDER";
	// Android における DLL の場所
	public const string MANIPULATION_DETECTION_ANDROID_DLL_PATH = "bin/Data/Managed/Assembly-CSharp.dll";

	// iOS における DLL の場所
	public const string MANIPULATION_DETECTION_IOS_DLL_PATH = "Managed/Assembly-CSharp.dll";




	/// <summary>
	/// 認証結果を格納するレスポンスデータです。
	/// </summary>
	public class Response
	{
		/// <summary>
		/// バリデートが成功してるか
		/// </summary>
		public bool Succeeded { get; private set; }

		/// <summary>
		/// プレイヤーデータ修正
		/// </summary>
		public PlayerDataFix[] PlayerDataFixes { get; private set; }

		/// <summary>
		/// プレイヤーデータ修正クエリ
		/// </summary>
		public PlayerDataFixQuery[] PlayerDataFixQueries { get; private set; }

		/// <summary>
		/// プレイヤーデータ修正フィルタクエリ
		/// </summary>
		public PlayerDataFixFilterQuery[] PlayerDataFixFilterQueries { get; private set; }

		/// <summary>
		/// 差し押さえ情報。
		/// </summary>
		public Confiscation[] Confiscations { get; private set; }

		/// <summary>
		/// ペットのおさんぽ情報
		/// </summary>
		public PlayerPetVisit[] PlayerPetVisits { get; private set; }

		/// <summary>
		/// トレードボックスの差し入れ
		/// </summary>
		public PlayerGiftBuilding[] PlayerGiftBuildings { get; private set; }


		/// <summary>
		/// 認証レスポンスデータ
		/// </summary>
		/// <param name="apiResponse">
		/// 認証レスポンスデータ。
		/// </param>
		public Response(bool succeeded, LSAPIResponse apiResponse = null)
		{
			Succeeded = succeeded;
			APIResponse = apiResponse;

			// Entity arrays are filled only on success and only when the reply carries a data
			// object. Otherwise every array property stays null, so callers must null-check them
			// even when Succeeded is true.
			if (succeeded) {
				// Reads the path auth → data; each key below names one entity table that is
				// extracted into a typed array.
				Dictionary<string, object> data = apiResponse.GetValue<Dictionary<string, object>>(API_NAME, "data");

				if (data != null) {
					PlayerDataFixes = APIUtil.ExtractEntities<PlayerDataFix>(data, "mst_player_data_fixes");
					PlayerDataFixQueries = APIUtil.ExtractEntities<PlayerDataFixQuery>(data, "mst_player_data_fix_queries");
					PlayerDataFixFilterQueries = APIUtil.ExtractEntities<PlayerDataFixFilterQuery>(data, "mst_player_data_fix_filter_queries");
					Confiscations = APIUtil.ExtractEntities<Confiscation>(data, "mst_confiscations");
					PlayerPetVisits = APIUtil.ExtractEntities<PlayerPetVisit>(data, "player_pet_visits");
					PlayerGiftBuildings = APIUtil.ExtractEntities<PlayerGiftBuilding>(data, "player_gift_buildings");
				}
			}
		}

		/// <summary>
		/// Keeps the raw reply so callers can still inspect it when Succeeded is false.
		/// </summary>
		public LSAPIResponse APIResponse { get; private set; }

	}


	#region コールバックハンドラ

	
	/// <summary>
	/// 認証 API のエントリポイント。
	/// 
	/// コールバック
	/// 成功時・失敗時とも Response をパラメータにして呼び出されます。
	/// </summary>
	/// <param name="onFinish">
	/// 認証終了時に呼び出されるハンドラです。
	/// </param>
	public void Call(Action<Response> onFinish)
	{
		// A null handler is replaced by a no-op, so the callback below never invokes null.
		onFinish = onFinish ?? SE9UnityTools.Noop;

		// The same handler is given for success and failure, so it receives a Response in both
		// cases and must check Succeeded to tell them apart.
		Call().Callback<Response>(onFinish, onFinish);
	}


	/// <summary>
	/// 認証 API のエントリポイント。
	/// 認証成功を示す Response を返し、失敗時は Failure から取得できる転送オブジェクトを渡します。
	/// </summary>
	/// <returns>
	/// Promise オブジェクト。
	/// 成功時はパラメータに AuthAPI.Response を渡します。
	/// 失敗時は AuthAPI.Response または例外を渡します。
	/// </returns>
	public IPromise<Response> Call(string fixHSPMemberNo = null, int fixPlayerType = -1)
	{
		// The deferred is settled by one of the branches below, and its promise is returned at
		// once, so the caller sees the result asynchronously.
		IDeferred<Response> deferred = EVVEVEX.Promise.Promise.Defer<Response>();

		// Exceptions thrown while building the request become a rejected promise instead of
		// escaping to the caller; a failed int.Parse of the stored player ID is one example.
		try {
			// HTTP REQUEST SEND

			String sendData = GetStringForData(fixHSPMemberNo, fixPlayerType);

            CallByTypeAorB(API_NAME, TOKEN_METHOD, sendData)
			.Then((baseResp => {
				// 成功時レスポンス

				if (baseResp != null && baseResp.IsSucceeded) {
					deferred.OnSuccess(new Response(true, baseResp));
				}
				else {
					deferred.OnFailure(new Response(false, baseResp));
				}
			}))
			.Catch<LSAPIResponse>(errorResp => {
				// Error replies typed as LSAPIResponse are wrapped the same way as a failed reply.
				deferred.OnFailure(new Response(false, errorResp));
			})
			.Catch((error => {
				// Any other error reaches the caller as the raw exception, not as a Response.
				deferred.OnFailure(error);
			}));

		}
		catch (Exception e) {
			deferred.OnFailure(e);
		}

		return deferred.Promise;
	}
	#endregion

	#region 非公開メソッド

	/// <summary>
	/// Produces
	/// {"auth":{"did":…,"level":n,["fix_hsp_member_no"],["fix_player_type"],"dll_hash":…}}. Level
	/// is 0 when the stored player ID is 0 or no player is loaded; for example, player ID 42 with a
	/// level-7 player sends level 7.
	/// </summary>
	private string GetStringForData(string fixHSPMemberNo, int fixPlayerType)
	{
		// int.Parse throws on a null or non-numeric stored ID; Call catches that and rejects the
		// promise.
		Int32 playerID = int.Parse(PlayerRegistrationDataManager.Instance.GetRegistrationData().playerID);

		Player currentPlayer = LSGameManager.GameContext.Player;

		int level = 0;
		if (playerID != 0 && currentPlayer != null) {
			level = (int)currentPlayer.Level;
		}

		StringBuilder postData = new StringBuilder();
		JsonWriter writer = new JsonWriter(postData);

		// リクエストをば作ります
		writer.WriteObjectStart();
		{
			writer.WritePropertyName(API_NAME);
			{
				writer.WriteObjectStart();
				{
					writer.WritePropertyName(INPUT_KEY_DATA_DID);
					{
						UuidManager uuidManager = new UuidManager();
						writer.Write(uuidManager.GetUuid());
					}

					writer.WritePropertyName(INPUT_KEY_DATA_LEVEL);
					{
						writer.Write(level);
					}

					// 未指定時（null・空文字、負の値）は省略
					if (!String.IsNullOrEmpty(fixHSPMemberNo)) {
						writer.WritePropertyName(INPUT_KEY_DATA_FIX_HSP_MEMBER_NO);
						writer.Write(fixHSPMemberNo);
					}
					// fixPlayerType defaults to -1, so the field is left out unless a caller
					// passes 0 or more; 0 itself is sent.
					if (fixPlayerType >= 0) {
						writer.WritePropertyName(INPUT_KEY_DATA_FIX_PLAYER_TYPE);
						writer.Write(fixPlayerType);
					}

					writer.WritePropertyName(INPUT_KEY_DLL_HASH);
					{
						// The hash is computed again on every request and is also written to the
						// debug log.
						string dllHash = CalcDllHash();
						Debug.Log("AuthAPI: dll_hash = " + dllHash);
						writer.Write(dllHash);
					}
				}
				writer.WriteObjectEnd();
			}

			writer.WriteObjectEnd();


		}

		return postData.ToString();
	}


	/// <summary>
	/// Parses the pet visits from a reply and copies ReadStatus from any cached street visit with
	/// the same Id, so local read flags survive a refresh. Visits that are not in the cache keep
	/// the server's status. Returns null when the reply has no data object.
	/// </summary>
	private List<PlayerPetVisit> ExtractPlayerPetVisitsFromResponse(LSAPIResponse resp)
	{
		var data = resp.GetValue<Dictionary<string, object>>(API_NAME, "data");

		if (data == null) {
			return null;
		}


		// レスポンスデータを生成
		PlayerPetVisit[] playerPetVisitsArray =
			APIUtil.ExtractEntities<PlayerPetVisit>(data, "player_pet_visits");


		PlayerPetVisitSet playerPetVisits = LSGameManager.GameContext.Street.PlayerPetVisits;

		List<PlayerPetVisit> helpedPlayerPetVisit = new List<PlayerPetVisit>();
		foreach (var visit in playerPetVisitsArray) {
			// This is a linear search for each visit, so the cost grows with the product of the
			// two list sizes.
			PlayerPetVisit visitFromCache = playerPetVisits.Where(m => m.Id == visit.Id).FirstOrDefault();
			if (visitFromCache != null) {
				// 読んだかフラグなどをキャッシュから上書き
				visit.ReadStatus = visitFromCache.ReadStatus;
			}

			helpedPlayerPetVisit.Add(visit);
		}

		return helpedPlayerPetVisit;
	}


	/// <summary>
	/// The hash input is only the DLL's byte size as reported by the native asset manager, not its
	/// contents.
	/// </summary>
	private string CalcDllHash()
	{
		int dllSize = GetDllSize();
		return CalcDllHash(dllSize);
	}


	/// <summary>
	/// Dllのサイズ
	/// </summary>
	/// <returns>Dllのサイズ</returns>
	private int GetDllSize()
	{
		// The initial 0 is overwritten by the native query, and that value is returned as is.
		int result = 0;

		//最初からNativeのユーティリティを用いて計算する。
		result = UnityAndroidNativeAssetManager.GetAvailableSize(MANIPULATION_DETECTION_ANDROID_DLL_PATH);

		return result;
	}


	/// <summary>
	/// Dllのサイズからハッシュを生成する
	/// </summary>
	public static string CalcDllHash(int dllSize)
	{
		// Concatenates the salt and the decimal size before hashing; for example, a size of 123456
		// hashes the salt followed by "123456". Because the method is public static, other code
		// can compute the same value for a known size.
		return SE9Security.GetHash(MANIPULATION_DETECTION_HASH_SALT + dllSize.ToString());
	}

	#endregion

}
