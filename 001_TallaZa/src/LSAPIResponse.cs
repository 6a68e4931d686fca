using BestHTTP;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

public class LSAPIResponse
{
	/// <summary>
	/// The decrypted response.
	/// you can get API OUTPUT data by read this properties.
	/// </summary>
	private Dictionary<string, object> _decryptedResponse;

	private string _errorMessage;
	/// <summary>
	/// -1 stands for "no API error code"; the same default is set again in Create.
	/// </summary>
	private long _apiErrorCode = -1;

	public LSAPIResponse() {
	}

	/// <summary>
	/// If succeeded API Call, this properties will be true. otherwise false.
	/// </summary>
	public bool IsSucceeded { get; private set; }

	/// <summary>
	/// Http Response Status (200 :OK, 404 :NOT FOUND, 401 :UNAUTHORIZED, 403 :FORBIDDEN ...)
	/// succeeded only 200.
	/// </summary>
	public int HttpStatus { get; set; }

	/// <summary>
	/// API URL.
	/// </summary>
	public string URL { get; private set; }

	/// <summary>
	/// The decrypted response.
	/// you can get API OUTPUT data by read this properties.
	/// </summary>
	public Dictionary<string, object> DecryptedResponse {
		get { return this._decryptedResponse; }
	}

	/// <summary>
	/// API Error code. -1 means not error.
	/// </summary>
	public long ApiErrorCode {
		get { return this._apiErrorCode; }
	}

	/// <summary>
	/// API Call Error Message.
	/// you can get API OUTPUT message by read this properties.
	/// </summary>
	public string ErrorMessage {
		get { return this._errorMessage; }
	}

	/// <summary>
	/// If succeeded http access api, but API succeeded flag of response is false, IsFailedByAPIError will be true.
	/// </summary>
	public bool IsFailedByAPIError {
		// True only for an HTTP 200 whose body was not judged successful; transport failures are
		// false.
		get { return this.HttpStatus == 200 && !this.IsSucceeded; }
	}

	public static LSAPIResponse Create(HTTPRequest request, HTTPResponse response) {
		var result = new LSAPIResponse();
		result.URL = request.Uri.ToString();
		result.IsSucceeded = false;
		result._apiErrorCode = -1;

		// The body is parsed only for a finished request with a success status; any other state
		// keeps the transport error message.
		if (request.State == HTTPRequestStates.Finished && request.Response.IsSuccess) {
			Dictionary<string, object> decryptedParsed = null;
			try {
				using (var sr = new StreamReader(new MemoryStream(response.Data)))
					decryptedParsed = (Dictionary<string, object>)MiniJSON.Json.Deserialize(sr);

				// A body that parses to null leaves IsSucceeded false and records the raw text.
				if (decryptedParsed == null)
					result._errorMessage = "Json deserialization failed or empty: " + response.DataAsText;
			}
			catch (Exception ex) {
				result._errorMessage = "Json deserialization failed: " + response.DataAsText + " by " + ex;
			}
			if (decryptedParsed != null) {
				// The error code is read from the plain parsed JSON before the decrypted output is
				// extracted, so it is kept even if that extraction throws.
				result._apiErrorCode = APIUtil.GetAPIErrorCode(decryptedParsed);
				try {
					result._decryptedResponse = APIUtil.GetDecreptedOutputJsonData(response, decryptedParsed);
					// CheckSucceeded overwrites any earlier error message; it is null on success.
					result.IsSucceeded = CheckSucceeded(decryptedParsed, result._decryptedResponse, out result._errorMessage);
				} catch (InvalidOperationException ex) {
					result._errorMessage = ex.Message;
				}
			}
		}
		else {
			result._errorMessage = BestHTTPUtils.GetErrorMessage(request);
		}
		if (request.Response != null) {
			result.HttpStatus = request.Response.StatusCode;
		}
		else {
			// -1 marks "no HTTP response", as in CreateErrorResponse.
			result.HttpStatus = -1;
		}
		return result;
	}

	public static IPromise<LSAPIResponse> CreateAsync(HTTPRequest request, HTTPResponse response) {
		return Promise.Create<LSAPIResponse>((onResolved, onRejected) => {
			// Parsing runs on a worker thread, and the result is handed back on the main thread.
			ThreadPool.QueueUserWorkItem(_ => {
				try {
					onResolved(LSAPIResponse.Create(request, response));
				} catch (Exception ex) {
					onRejected(ex);
				}
			});
		}).WaitMainThread();
	}

	/// <summary>
	/// エラーに応じたメッセージを LSAPIResponse から取得する。
	/// </summary>
	public string GetErrorMessageToShow() {
		return APIUtil.GetErrorMessageToShow(HttpStatus, ApiErrorCode);
	}

	public bool HasNode(params string[] keys) {
		return APIUtil.HasNode(this.DecryptedResponse, keys);
	}
	public T GetValue<T>(params string[] keys) {
		return APIUtil.FindNodeAndConvert<T>(this.DecryptedResponse, keys);
	}
	public bool TryGetValue<T>(out T value, params string[] keys) {
		return APIUtil.TryFindNodeAndConvert(this.DecryptedResponse, out value, keys);
	}

	/// <summary>
	/// Builds a response without a request; HttpStatus stays 0 and the error code stays -1. It is
	/// used for the debug failure paths.
	/// </summary>
	public static LSAPIResponse CreateWithDecryptedResponse(bool succeeded, Dictionary<string, object> decryptedResponse = null) {
		LSAPIResponse result = new LSAPIResponse();
		result._decryptedResponse = decryptedResponse;
		result.IsSucceeded = succeeded;
		SE9Logger.LogWrite(LogLevel.Debug, () => string.Format("api response created with decrypted response: {0}", decryptedResponse != null ? MiniJSON.Json.Serialize(decryptedResponse) : string.Empty));
		return result;
	}

	public static LSAPIResponse CreateErrorResponse(string apiName, string error) {
		LSAPIResponse result = new LSAPIResponse();
		result.IsSucceeded = false;
		result._errorMessage = error;
		result.HttpStatus = -1;
		result.URL = APIUtil.GetAPIUrl(apiName);
		return result;
	}

	/// <summary>
	/// Copies values to another object.
	/// </summary>
	public virtual void CopyTo(LSAPIResponse other) {
		if (other == null) {
			throw new ArgumentNullException("other");
		}

		other.URL = URL;
		other.IsSucceeded = IsSucceeded;
		other.HttpStatus = HttpStatus;
		// The dictionary is shared by reference, not deep-copied.
		other._decryptedResponse = _decryptedResponse;
		other._apiErrorCode = _apiErrorCode;
		other._errorMessage = _errorMessage;
	}

	public override string ToString() {
		return string.Format("[LSAPIResponse: URL={0}, IsSucceeded={1}, HttpStatus={2}, ApiErrorCode={3}, ErrorMessage={4}]", URL, IsSucceeded, HttpStatus, ApiErrorCode, ErrorMessage);
	}

	private static bool CheckSucceeded(Dictionary<string, object> jsonParsedBody, Dictionary<string, object> decryptedBody, out string error) {
		error = null;

		// A root-level "error" object always means failure, even when the decrypted data exists.
		var rootError = APIUtil.FindNode<IDictionary<string, object>>(jsonParsedBody, "error");
		if (rootError != null) {
			error = APIUtil.FindNode<string>(rootError, "message");
			return false;
		}

		if (decryptedBody == null){
			error = "Api response data is empty.";
			return false;
		}
		var apiName = APIUtil.GetAPINameFromResponse(jsonParsedBody);
		// Success depends on the result flag under the API name in the decrypted output.
		if (APIUtil.GetResultInDecreptedOutputData(apiName, decryptedBody)) return true;

		IList errorMessage = APIUtil.FindNode<IList>(decryptedBody, apiName, "error", "message");
		if (errorMessage != null){
			// Several server messages are joined with newlines, and entries that are not strings
			// are skipped.
			error = string.Join("\n", errorMessage.OfType<string>().ToArray());
		}
		else{
			error = string.Format("error node not fund.");
		}
		return false;
	}
}
