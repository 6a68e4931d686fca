/*
 * Helpers for the client-server API layer. On the request side, CreateSignParams gathers the
 * encrypted device and player ids, a hashed token, and time and locale fields. CreateRequestBody
 * form-encodes those fields and appends a data field, whose payload WriteEncryptedDataTo can gzip,
 * then AES-encrypts and writes as lowercase hex. On the response side, it checks the compression
 * and reboot headers and turns the data/iv pair back into a JSON dictionary. FindNode and
 * TryFindNodeAndConvert read nested values from that dictionary. The error helpers map HTTP status
 * and API error codes to localized text, and a lazily built hex table is the only shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using UnityEngine;
using System.Linq;
using BestHTTP;
using MiniJSON;
using TallaZa.Data.Dictionary;
using TallaZa;
using Ionic.Zlib;
using EVVEVEX.Promise;
using EVVEVEX;

public static class APIUtil
{
	/// <summary>
	/// Server error codes read from the error node's code. GetErrorMessageToShow gives its own
	/// message only to 218, 219, 236 and 700; every other code falls to its default server-error
	/// text.
	/// </summary>
	public const int ERROR_CODE_DUPLICATE_LOGIN = 218;
	public const int ERROR_CODE_INVALID_DATE_TIME = 219;
	public const int ERROR_CODE_HARAPEKO_ALREADY_CREATED = 230;
	public const int ERROR_CODE_HARAPEKO_ALREADY_FULLY_FED = 232;
	public const int ERROR_CODE_HARAPEKO_DUPLICATE_REQUEST = 233;
	public const int ERROR_CODE_INVITATION_UPPER_LIMIT = 235;
	public const int ERROR_CODE_PLAYER_INDIVIDUAL_MAINTENANCE = 236;
	public const int ERROR_CODE_RECEIVE_INVITE_SUCCESS_REWARDS_ALREADY_RECEIVED = 237;
	public const int ERROR_CODE_SAVE_INVITATION_MESSAGE_ALREADY_RECEIVED = 238;
	public const int ERROR_CODE_ALREADY_GIFT_BUILDING = 239;
	public const int ERROR_CODE_ALREADY_GIFT_BUILDING_RECEIVED = 240;
	public const int ERROR_CODE_MAINTENANCE_MODE = 700;
	
	/// <summary>
	/// IsResponseCompressed requires this exact header value; when present, the decrypted data is
	/// gunzipped before JSON parsing.
	/// </summary>
	public const string LDG_CONTENT_ENCODING_KEY = "X-Content-Encoding";
	public const string LDG_CONTENT_ENCODING_ZIP = "ldg-zip";
	
	/// <summary>
	/// GetRebootDatetime parses this header's value as a DateTime.
	/// </summary>
	private const string LDG_ENCOURAGE_REBOOT_KEY = "X-Encourage-Reboot";

	/// <summary>
	/// APISingletonModel looks up or creates a GameObject with this name to host every API
	/// component.
	/// </summary>
	public const string GAME_OBJECT_NAME = "ServerAccessAPI";
	
	/// <summary>
	/// Chooses what GetSendToken hashes: the install key and player id, or the device uuid.
	/// </summary>
	public enum SendTokenMethod { PlayerID, DID }

	public static string GetAPIUrl(string apiName)
	{
		// Plain concatenation, so apiName is appended exactly as given, with no escaping.
		string url = LSGameManager.Config.apiBaseUrl +"/" + apiName;

		return url;
	}

		
	public static string GetEncryptedDID(string iv, string uuid)
	{
		// The request iv is passed here just as it is in GetEncryptedPlayerId, so every encrypted
		// field in one request shares a single iv.
		return SE9Security.Encrypt(uuid, iv);
	} 
	
	/// <summary>
	/// For PlayerID with no registration data, it returns an empty string without hashing anything.
	/// For a method value matched by neither case, tokenSource stays empty and is still hashed.
	/// </summary>
	public static string GetSendToken(SendTokenMethod method, DateTime signTime, string uuid)
	{
		string tokenSource = string.Empty;
		
		switch(method)
		{
			case SendTokenMethod.PlayerID:
				{
					PlayerRegistrationData regData = PlayerRegistrationDataManager.Instance.GetRegistrationData();
					if(regData == null)
					{
						SE9Logger.LogError("PlayerID Token can be generated only after player created.");
						return string.Empty;
					}
					// For example, installKey "k1" and playerID "42" give the source "k1:42".
					tokenSource = string.Format("{0}:{1}", regData.installKey, regData.playerID);
				}
				break;
			
			case SendTokenMethod.DID:
				tokenSource = uuid;
				break;
		}
			
		return GetToken(tokenSource, signTime);
	}
	
	public static string GetEncryptedPlayerId(string pIv)
	{
		string result = string.Empty;
		// The result stays empty until the player is registered, and CreateSignParams then leaves
		// the "id" field out.
		PlayerRegistrationData regData = PlayerRegistrationDataManager.Instance.GetRegistrationData();
		if(regData != null)
			result = SE9Security.Encrypt(regData.playerID, pIv);
		
		return result;
	}
	
	private static string GetToken (string additionalString, DateTime signTime)
	{
		string token = string.Empty;
		string salt = "YOUR_TOKEN_SALT";
		// The source has the form salt:additional:yyyyMMddHHmmss. CreateSignParams passes the same
		// signTime that it sends as the datetime field, so both carry identical timestamp text.
		string source = salt + ":" + additionalString + ":" + FormatDateTime(signTime);
		token = SE9Security.GetHash(source);
		return token;
	}

	public static int GetDeviceType ()
	{
		// Returns 0 on any platform other than iOS, Android or the editor. The editor reports as
		// iOS (1) because the iPhone check comes first and the editor check comes last.
		int deviceType = 0;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			deviceType = 1;
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			deviceType = 2;	
		}
		else if(Application.isEditor)
		{
			deviceType = 1;
		}

		return deviceType;
	}

	public static string GetPlayerDeviceOsVersion ()
	{
		return SystemInfo.operatingSystem;
	}

	public static string GetDateTimeString ()//the current time
	{
		return FormatDateTime(LSDateTime.JapanNow);
	}

	public static string FormatDateTime(DateTime dateTime)//time in a specction time zone
	{
		// InvariantCulture fixes the digits and calendar whatever the device locale; the output is
		// 14 digits with a 24-hour clock.
		return dateTime.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public static bool IsResponseCompressed(HTTPResponse response)
	{
		return response.HasHeaderWithValue(LDG_CONTENT_ENCODING_KEY, LDG_CONTENT_ENCODING_ZIP);
	}
	
	public static DateTime? GetRebootDatetime(HTTPResponse response)
	{
		// Returns null when the header is absent. An unparsable value makes DateTime.Parse throw,
		// and that exception reaches the caller.
		string rebootDatetime = response.GetFirstHeaderValue(LDG_ENCOURAGE_REBOOT_KEY);
		
		if(rebootDatetime != null)
		{
			return DateTime.Parse(rebootDatetime);
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Returns null unless the top-level "data" and "iv" are both strings. The stream chain runs
	/// text, then decrypt, then gunzip or a pass-through stream, then a UTF reader, then MiniJSON.
	/// A JSON root that is not an object also yields null.
	/// </summary>
	public static Dictionary<string, object> GetDecreptedOutputJsonData(HTTPResponse resp, Dictionary<string, object> jsonParsedBody)
	{
		bool isCompressionEnabled = IsResponseCompressed(resp);
		
		string encrptedData = FindNode<string>(jsonParsedBody, "data");
		string respIV = FindNode<string>(jsonParsedBody, "iv");

		if(encrptedData == null || respIV == null)
		{
			return null;
		}
		else
		{
			using(TextReader dataReader = new StringReader(encrptedData))
			using(Stream dec = SE9Security.Decrypt(dataReader, respIV))
			using(Stream decompressor = isCompressionEnabled?
			                            (Stream)new GZipStream(dec, CompressionMode.Decompress):new SE9IdentityStream(dec))
			using(StreamReader r = new StreamReader(decompressor))
			{
				try
				{
					// The chain is read here, so decryption and decompression errors raised while
					// reading are also wrapped in the InvalidOperationException.
					return Json.Deserialize(r) as Dictionary<string, object>;
				}
				catch(Exception ex)
				{
					throw new InvalidOperationException("Failed to decrypt or json-parse response.", ex);
				}
			}
		}
	}
	
	public static string GetDecreptedOutputJsonDataString(IDictionary rawJsonData)
	{
		// Whole-string variant with no decompression step; the decrypted text is also written to
		// the debug log.
		string resString = SE9Security.Decrypt((string)rawJsonData["data"], (string)rawJsonData["iv"]);
		SE9Logger.LogDebug("----- decreapted json string ------ " + resString);
		return resString;
	}
	
	public static bool GetResultInDecreptedOutputData(string apiName, Dictionary<string, object> decryptedResp)
	{
		// Reads decryptedResp[apiName]["result"]; it is false when any level is missing or the
		// value is not a bool.
		return FindNode<bool>(decryptedResp, apiName, "result");
	}

	public static long GetAPIErrorCode(IDictionary responseJsonData)
	{
		// The non-generic IDictionary indexer returns null for a missing key, so an absent "error"
		// also ends with -1.
		var errorNode = responseJsonData == null ? null : responseJsonData["error"] as IDictionary;
		
		if(errorNode == null)
		{
			return -1;
		}
		
		var code_raw = errorNode["code"];
		
		long code;
		// Only string, long and int codes are accepted; any other type is logged and reported as
		// -1.
		if(!GetNumeric(code_raw, out code))
		{
			SE9Logger.LogError("invalid error code type: " + code_raw + " (" + (code_raw == null ? "null" : code_raw.GetType().ToString()) + ")");
			code = -1;
		}
		
		return code;
	}
	
	public static string GetErrorMessage(string apiName, Dictionary<string, object> rawResp, Dictionary<string, object> decryptedResp)
	{
		// First tries the raw response's error.message string. Otherwise it joins the decrypted
		// apiName.error.message list with newlines, silently dropping items that are not strings.
		string errorMsg = FindNode<string>(rawResp, "error", "message");
		
		if(errorMsg == null)
		{
			IList errMsg = FindNode<IList>(decryptedResp, apiName, "error", "message");
			if(errMsg != null)
				errorMsg = string.Join("\n", errMsg.OfType<string>().ToArray());
			else
				errorMsg = string.Format("error node not fund.");
		}
		
		return errorMsg;
	}
	
	/// <summary>
	/// Checks run in this order. Both values -1 means the connection failed. Any API code then wins
	/// over the HTTP status. Then 5xx maps to server error, while 4xx and 200 with no code fall to
	/// the common message. For example, status 503 with code 218 shows the duplicate-login text.
	/// Every call logs both values as a warning.
	/// </summary>
	public static string GetErrorMessageToShow(int httpStatus, long apiErrorCode)
	{
		string msg = null;
		
		if(httpStatus == -1 && apiErrorCode == -1)
		{
			// Typically connection failed.
			msg = Localization.instance.Get("ApiAccessErrorMessageConnectionFailed");
		}
		else if(apiErrorCode != -1)
		{
			string errorMessageKey = null;
			switch(apiErrorCode)
			{
			case ERROR_CODE_DUPLICATE_LOGIN:
				errorMessageKey = "ApiAccessErrorMessageDuplicateLogin";
				break;
			
			case ERROR_CODE_INVALID_DATE_TIME:
				errorMessageKey = "ApiAccessErrorMessageInvalidDateTime";
				break;
			case ERROR_CODE_PLAYER_INDIVIDUAL_MAINTENANCE:
				errorMessageKey = "LSAPIServerMaintenanceError";
				break;
			case ERROR_CODE_MAINTENANCE_MODE:
				errorMessageKey = "LineServerMaintenanceError";
				break;
			default:
				errorMessageKey = "ApiAccessErrorMessageServerError";
				break;
			}
			msg = Localization.instance.Get(errorMessageKey);
		}
		else if(httpStatus != 200)
		{
			if(httpStatus >= 400 && httpStatus < 500)
			{
				// Client Error
			}
			else if(httpStatus >= 500)
			{
				// Server Error
				msg = Localization.instance.Get("ApiAccessErrorMessageServerError");
			}	
		}

		if(msg == null)
			msg = Localization.instance.Get("CommonErrorDialogMessage");
		
		SE9Logger.LogWarning (string.Format ("Http Status : {0}, Server Error Code: {1}", httpStatus, apiErrorCode));
		return msg;
	
	}
	
	/// <summary>
	/// Accepts a string, long or int. Any other type, including double or null, sets n to 0 and
	/// returns false, as does an unparsable string.
	/// </summary>
	public static bool GetNumeric(object numeric, out long n)
	{
		if(numeric is string)
		{
			return long.TryParse(numeric as string, out n);
		}
		else if(numeric is long)
		{
			n = (long)numeric;
			return true;
		}
		else if(numeric is int)
		{
			n = (int)numeric;
			return true;
		}
		else
		{
			n = 0;
			return false;
		}
	}
	
	/// <summary>
	/// The sign params are built on the calling thread. Only the encryption and body building run
	/// on the ThreadPool, and the promise passes through WaitMainThread before callers see it.
	/// </summary>
	public static IPromise<byte[]> CreateRequestBodyAsync(string plainAPIData, SendTokenMethod sendTokenMethod, Player player, string appVersion, 
													 bool compressRequestData, bool acceptCompressedResponse)
	{
		Debug.Log("create request body");
		return Promise.Create<byte[]>((onResolved, onRejected) =>
		{
			// This single iv encrypts the device id, the player id and the data payload, and is
			// also sent as the "iv" field.
			string iv = SE9Security.GetNewIV();
			
			var signParams = CreateSignParams(sendTokenMethod, iv, player, appVersion, acceptCompressedResponse);
			
			ThreadPool.QueueUserWorkItem((_) =>
			{
				try
				{
					onResolved(CreateRequestBody(signParams, iv, plainAPIData, compressRequestData));
				}
				catch(Exception ex)
				{
					onRejected(ex);
				}
			});
		}).WaitMainThread();
	}
	
	/// <summary>
	/// Synchronous counterpart that does all of the work on the caller's thread.
	/// </summary>
	public static byte[] CreateRequestBody(string plainAPIData, SendTokenMethod sendTokenMethod, Player player, string appVersion, 
													 bool compressRequestData, bool acceptCompressedResponse)
	{
		Debug.Log("create request body");
		string iv = SE9Security.GetNewIV();
			
		var signParams = CreateSignParams(sendTokenMethod, iv, player, appVersion, acceptCompressedResponse);
		
		return CreateRequestBody(signParams, iv, plainAPIData, compressRequestData);
	}
	
	private static byte[] CreateRequestBody(
					IDictionary<string, string> signParams,
					string iv,
					string plainAPIData,
					bool compressRequestData
					)
	{
		// Passing false omits the byte-order mark, so the body does not start with BOM bytes.
		var utf8 = new System.Text.UTF8Encoding(false);

		int count = 0;
		var memStream = new MemoryStream(1024);
		var writer = new StreamWriter(memStream, utf8);
		
		// Writes key=value pairs joined by "&", each escaped with Uri.EscapeDataString, in
		// dictionary enumeration order. For example: did=...&iv=...&compress=1&...&data=<hex>.
		foreach(var entry in signParams)
		{
			if(count > 0)
			{
				writer.Write(@"&");
			}
			writer.Write(@"{0}={1}",
									Uri.EscapeDataString(entry.Key),
									Uri.EscapeDataString(entry.Value));
			count ++;
		}
		// data is always the last field. Its value is hex, so it needs no escaping.
		writer.Write(@"&{0}=", Uri.EscapeDataString("data"));
		
		WriteEncryptedDataTo(writer, plainAPIData, iv, compressRequestData);
			
		// Flushing moves the writer's buffered characters into memStream; without it, ToArray
		// would miss the tail of the body.
		writer.Flush();
		
		return memStream.ToArray();
	}
	
	private static Dictionary<string, string> CreateSignParams(
					SendTokenMethod sendTokenMethod,
					string iv,
					Player player,
					string appVersion,
					bool acceptCompressedResponse)
	{
		// A single timestamp feeds both the token hash and the datetime field, so the two always
		// match.
		DateTime dateTime = LSDateTime.JapanNow;
		UuidManager _uuidManager = new UuidManager ();
		string uuID = _uuidManager.GetUuid ();
		string encrypted_DID = APIUtil.GetEncryptedDID(iv, uuID);
		string encrypted_PID = APIUtil.GetEncryptedPlayerId(iv);
		string token = APIUtil.GetSendToken(sendTokenMethod, dateTime, uuID);
		
		int deviceType = APIUtil.GetDeviceType();
		string deviceTypeStr = deviceType.ToString();
		string requestNoStr = "0";
		string languageCodeStr = (player != null ? player.Language : LSUserLanguage.CurrentDeviceLanguage).ToString();
		string regionCodeStr = LSUserRegion.CurrentDeviceRegion.Code;
		// BaseUtcOffset excludes daylight-saving shifts; a +5:30 zone has a TotalHours of 5.5.
		string timeOffsetStr = LSDateTime.LocalTimeZone.BaseUtcOffset.TotalHours.ToString();

		var signParams = new Dictionary<string, string>{
					{"did", encrypted_DID},
					{"iv", iv},
					{"token", token},
					{"datetime", APIUtil.FormatDateTime(dateTime)},
					{"device_type", deviceTypeStr},
					{"app_version", appVersion},
					{"request_no", requestNoStr},
					{"language_code", languageCodeStr},
					{"region_code", regionCodeStr},
					{"compress", acceptCompressedResponse? "1": "0"},
					{"time_offset", timeOffsetStr},
		};
		
		// "id" is sent only once GetEncryptedPlayerId found registration data.
		if(!string.Empty.Equals(encrypted_PID))
			signParams.Add("id", encrypted_PID);
		
		return signParams;
	}
	
	/// <summary>
	/// Bytes of plainData in the writer's encoding are optionally gzipped, then AES-encrypted, then
	/// written to the writer as hex. The using blocks dispose innermost first. That order flushes
	/// the gzip trailer into the CryptoStream, then the final padded AES block into the hex stream;
	/// writing the final block depends on that disposal.
	/// </summary>
	public static void WriteEncryptedDataTo(TextWriter writer, string plainData, string iv, bool compressData)
	{
		var aes = SE9Security.CreateAES(SE9Security.MainAesKey, iv);
		byte[] buffer = new byte[1024];
		using(StringByteStream srcStream = new StringByteStream(plainData, writer.Encoding, 1))
		using(var hexStringWriter = new ByteToHexStringStream(writer))
		using(var encryptor = aes.CreateEncryptor())
		using(var enc = new CryptoStream(hexStringWriter, encryptor, CryptoStreamMode.Write))
		using(var compressor = compressData? (Stream)new GZipStream(enc, CompressionMode.Compress) : enc)
		{
			int frontByteCount;
			while((frontByteCount = srcStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				compressor.Write(buffer, 0, frontByteCount);
			}
		}
	}
	
	public static string GetAPINameFromResponse (Dictionary<string, object> rawResponse)
	{
		return FindNode<string> (rawResponse, "method");
	}

	/// <summary>
	/// Returns 0 for null, unknown types and unparsable strings. A long is cast with unchecked
	/// wraparound, and a bool becomes 1 or 0.
	/// </summary>
	public static int ConvertResponseValueToInt (object value)
	{
		if (value == null)
			return 0;
	
		if (value is int)
			return ((int)value);
	
		if (value is long)
			return (int)((long)value);

		if (value is bool)
			return Convert.ToInt32 ((bool)value);

		if (value is string) {
			int result;
			int.TryParse ((string)value, out result);
			return result;
		}
		return 0;
	}
	
	/// <summary>
	/// Handles float, double and string directly. Any other type goes through
	/// ConvertResponseValueToInt, so long, int and bool values are also covered.
	/// </summary>
	public static float ConvertResponseValueToFloat (object value)
	{
		if (value == null)
			return 0;
	
		if (value is float)
			return ((float)value);
		if (value is double)
			return (float)((double)value);
	
		if (value is string) {
			float result;
			float.TryParse ((string)value, out result);
			return result;
		}

		return ConvertResponseValueToInt (value);
	}

	public static string ConvertResponseValueToString (object value)
	{
		if (value == null)
			return null;

		if (value is string)
			return (string)value;

		return value.ToString ();
	}

	/// <summary>
	/// True only when the whole path exists and ends in a non-null value.
	/// </summary>
	public static bool HasNode (Dictionary<string, object> dic, params string[] keys)
	{
		return FindNode<object>(dic, keys) != null;
	}

	public static T FindNodeAndConvert<T> (Dictionary<string, object> dic, params string[] keys)
	{
		T value;
		return TryFindNodeAndConvert<T>(dic, out value, keys)? value: default(T);
	}
	
	/// <summary>
	/// The node must exist and be non-null. For int, float and string, conversion then always
	/// succeeds. A DateTime tries general parsing first, then the exact yyyyMMddHHmmss pattern,
	/// returning false only if both fail. Any other T needs an exact type match.
	/// </summary>
	public static bool TryFindNodeAndConvert<T> (Dictionary<string, object> dic, out T value, params string[] keys)
	{
		object raw;
		if(!TryFindNode<object>(dic, out raw, keys))
		{
			value = default(T);
			return false;
		}
		
		// The (T)(object) double cast is needed because C# cannot convert an int straight to a
		// generic T.
		if(typeof(T) == typeof(int))
		{
			value = (T)(object)ConvertResponseValueToInt(raw);
			return true;
		}
		
		if(typeof(T) == typeof(float))
		{
			value = (T)(object)ConvertResponseValueToFloat(raw);
			return true;
		}
		
		if(typeof(T) == typeof(string))
		{
			value = (T)(object)ConvertResponseValueToString(raw);
			return true;
		}
		
		if(typeof(T) == typeof(DateTime))
		{
			if(raw is DateTime)
			{
				value = (T)raw;
				return true;
			}
			
			string sd = ConvertResponseValueToString(raw);
			DateTime d;
      			bool b = false;
      			b = DateTime.TryParse(sd, out d);
      			if(!b)
      			{
      				b = DateTime.TryParseExact(sd, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out d);
      			}
			
			value = (T)(object)d;
			return b;
		}
		
		if(raw is T)
		{
			value = (T)raw;
			return true;
		}
		else
		{
			value = default(T);
			return false;
		}
	}

	public static T FindNode<T> (IDictionary<string, object> dic, params string[] keys)
	{
		T value;
		return TryFindNode<T>(dic, out value, keys)? value: default(T);
	}
	
	public static bool TryFindNode<T> (IDictionary<string, object> dic, out T value, params string[] keys)
	{
		return TryFindNode(dic, 0, out value, keys);
	}
	
	/// <summary>
	/// Each level looks up keys[keysOffset]. Intermediate values must be Dictionary&lt;string,
	/// object&gt; exactly, and the last value must be a T. For example, keys
	/// ("user","error","message") read dic["user"]["error"]["message"]. Passing no keys throws
	/// ArgumentException.
	/// </summary>
	private static bool TryFindNode<T> (IDictionary<string, object> dic, int keysOffset, out T value, params string[] keys)
	{
		value = default(T);
		if(dic == null)
		{
			return false;
		}
		int keysLength = keys.Length;
		if(keysLength == 0 || keysOffset >= keysLength)
		{
			throw new ArgumentException("must specify more than or equal to 1", "keys");
		}
		
		string targetKey = keys[keysOffset];
		object val;
		// A missing key leaves val null, and null fails the "is T" test and any descent.
		dic.TryGetValue(targetKey, out val);
	
		if(keysOffset == keysLength - 1)
		{
			if(val is T)
			{
				value = (T)val;
				return true;
			}
			return false;
		}
		else
		{
			return TryFindNode<T>(val as Dictionary<string, object>, keysOffset + 1, out value, keys);
		}
	}
	
	/// <summary>
	/// Returns an empty array when the list is absent. Every item must be a Dictionary&lt;string,
	/// object&gt;, or Cast throws when the array is built.
	/// </summary>
	public static T[] ExtractEntities<T>(Dictionary<string, object> dataRoot, params string[] keys)
	{
		IList entityRawList = APIUtil.FindNode<IList>(dataRoot, keys);
		
		if(entityRawList == null)
		{
			return new T[0];
		}

		var dicConverter = new DictionaryConverter();
		return entityRawList.Cast<Dictionary<string, object>>().Select(x =>
				dicConverter.CreateEntityFromDictionary<T>(x)).ToArray();
	}


	/// <summary>
	/// Lazily built table of two-character lowercase hex strings from "00" to "ff", indexed by byte
	/// value and guarded by double-checked locking.
	/// </summary>
	public static string[] hexStringMap;
	private static object hexStringMapLock = new object();

	public static string ByteToHexString (byte b)
	{
		if (hexStringMap == null) {
			lock (hexStringMapLock) {
				if (hexStringMap == null) {
					hexStringMap = new string[0x100];
					for (int i = 0; i <= 0xff; i++) {
						string value = i.ToString ("x2");
					
						hexStringMap [i] = value;
					}
				}
			}
		}
		return hexStringMap [b];
	}

	/// <summary>
	/// Write-only adapter that writes each byte as two hex characters to the wrapped TextWriter;
	/// for example, 0xAB becomes "ab". Disposing it does not close the writer, so CreateRequestBody
	/// can still flush and read the body afterwards.
	/// </summary>
	private class ByteToHexStringStream : Stream
	{
		private TextWriter innerWriter;
		public ByteToHexStringStream (TextWriter writer)
		{
			this.innerWriter = writer;
		}
		public override int Read (byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException ();
		}
		public override int ReadByte ()
		{
			throw new NotSupportedException ();
		}
		public override void Write (byte[] buffer, int offset, int count)
		{
			for (int i = 0; i < count; i++) {
				this.WriteByte (buffer [offset + i]);
			}
		}
		public override void WriteByte (byte value)
		{
			this.innerWriter.Write (APIUtil.ByteToHexString (value));
		}
		/// <summary>
		/// Characters go straight to the inner writer, and the caller flushes that writer itself.
		/// </summary>
		public override void Flush ()
		{
			// do nothing, only deal with byte.
		}
		public override long Seek (long offset, SeekOrigin origin)
		{
			throw new NotSupportedException ();
		}
		public override void SetLength (long value)
		{
			throw new NotSupportedException ();
		}
		public override long Length {
			get { throw new NotSupportedException (); }
		}
		public override long Position {
			get { throw new NotSupportedException (); }
			set { throw new NotSupportedException (); }
		}
		public override bool CanSeek {
			get { return false; }
		}
		public override bool CanRead {
			get { return false; }
		}
		public override bool CanWrite {
			get { return true; }
		}
	}

}
