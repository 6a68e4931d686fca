/*
 * Turns failures from HTTP requests, exceptions and import jobs into one error code, and carries
 * that code in an exception together with an HTTP status, a target URL and a bundle file path.
 * Some constructors take the code directly, while others work it out through the GetErrorCodeOf
 * overloads. The request overload defers to the exception overload whenever the request holds an
 * exception. The exception overload recurses once when an IOException wraps a SocketException.
 * Message is rebuilt on every read from the current code, status and URL, so values set after
 * constructor chaining still show up in it.
 */
using Ionic.Zlib;
using EVVEVEX.Promise;
using SQLite4Unity3d;
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// SE9AssetBundle関連で発生しうるエラーのコードを表します。
/// </summary>
public enum SE9AssetBundleErrorCode {
	/// <summary>
	/// エラーが発生しなかったことを表します。
	/// </summary>
	None,

	/// <summary>
	/// 無効な引数が与えられたことを表します。
	/// </summary>
	InvalidArgument,

	/// <summary>
	/// ダウンロードされたアセットバンドルファイルが0バイトであったことを表します。
	/// </summary>
	EmptyDownloadData,

	/// <summary>
	/// ダウンロード先の資源が見つからなかったことを表します。
	/// </summary>
	RemoteResourceNotFound,

	/// <summary>
	/// ネットワークエラーを表します。
	/// </summary>
	NetworkError,

	/// <summary>
	/// ディスク操作に関するエラーを表します。
	/// </summary>
	DiskIOError,

	UnknownHttpError, // ダウンロート資源が404以外のHttpステータスで返ってきた
	LocalDownloadFailed,
	AssetBundleFileCorrupted,
	/// <summary>
	/// Produced for requests in the Aborted state and for import jobs flagged IsAborted, but only
	/// when no exception is attached, because an exception is checked first and decides the code.
	/// </summary>
	DownloadCancelled,

	/// <summary>
	/// 原因が特定できないエラーを表します。
	/// </summary>
	Unknown,
}

/// <summary>
/// AssetBundleマネージャーで使われるエラーを表します。
/// </summary>
public class SE9AssetBundleError : Exception {
	/// <summary>
	/// AssetBundle関連のエラーコードを取得します。
	/// </summary>
	public SE9AssetBundleErrorCode AssetBundleErrorCode { get; private set; }

	/// <summary>
	/// HttpStatusを取得します。
	/// ダウンロード周りのエラー以外では、 -1 で固定です。
	/// </summary>
	public int HttpStatus { get; private set; }

	/// <summary>
	/// エラーが起きた時に操作対象だったURLを取得します。
	/// ダウンロード周りのエラー以外では、 null が入っています。
	/// </summary>
	public string TargetUrl { get; private set; }

	/// <summary>
	/// エラーが起きた時に操作対象だったAssetBundleファイルのファイル名を取得します。
	/// ダウンロードエラー以外では、おそらく空文字列です。
	/// </summary>
	public string AssetBundleFilePath { get; private set; }

	/// <summary>
	/// このインスタンスの現在の値を表す文字列を取得します。
	/// </summary>
	public override string Message {
		get {
			// GetMessageOf is called here without baseMsg. For example, a 404 request gives
			// "resource of specified url was not
			// found.(AssetBundleErrorCode=RemoteResourceNotFound, HttpStatus=404, TargetUrl=…)",
			// with no space before the parenthesis.
			return string.Format("{0}(AssetBundleErrorCode={1}, HttpStatus={2}, TargetUrl={3})", GetMessageOf(AssetBundleErrorCode), AssetBundleErrorCode, HttpStatus, TargetUrl);
		}
	}

	/// <summary>
	/// SE9AssetBundleManaggerのエラー情報を初期化します。
	/// </summary>
	/// <param name="errorCode">SE9AssetBundle関連エラーコード。</param>
	/// <param name="innerExp">このエラーの原因となる例外。</param>
	/// <param name="targetUrl">対象となるUrl。</param>
	public SE9AssetBundleError(SE9AssetBundleErrorCode errorCode, Exception innerExp = null, string targetUrl = null, string baseMsg = null) : base(GetMessageOf(errorCode, baseMsg), innerExp) {
		AssetBundleErrorCode = errorCode;
		TargetUrl = targetUrl;
		// -1 means that no HTTP response was recorded. Only the request constructor overwrites it,
		// in its own body, which runs after this chained constructor has finished.
		HttpStatus = -1;
	}

	/// <summary>
	/// SE9AssetBundleManaggerのエラー情報を初期化します。
	/// </summary>
	/// <param name="errorCode">SE9AssetBundle関連エラーコード。</param>
	/// <param name="targetUrl">対象となるUrl。</param>
	public SE9AssetBundleError(SE9AssetBundleErrorCode errorCode, string baseMsg, string targetUrl) : base(GetMessageOf(errorCode, baseMsg)) {
		AssetBundleErrorCode = errorCode;
		TargetUrl = targetUrl;
		HttpStatus = -1;
	}

	/// <summary>
	/// SE9AssetBundleManaggerのエラー情報を初期化します。
	/// </summary>
	/// <param name="innerExp">このエラーの原因となる例外。</param>
	/// <param name="targetUrl">対象となるUrl。</param>
	public SE9AssetBundleError(Exception innerExp, string targetUrl = null) : this(GetErrorCodeOf(innerExp), innerExp, targetUrl) {
	}

	/// <summary>
	/// SE9AssetBundleManaggerのエラー情報を初期化します。
	/// </summary>
	/// <param name="req">元となったHttp要求。</param>
	public SE9AssetBundleError(BestHTTP.HTTPRequest req) : this(GetErrorCodeOf(req), null, req.Uri.ToString()) {
		// A request that never received a response keeps the -1 value, which is the same value
		// non-download errors carry.
		if (req.Response == null) {
			HttpStatus = -1;
		} else {
			HttpStatus = req.Response.StatusCode;
		}
	}

	/// <summary>
	/// SE9AssetBundleManagerのエラー情報を初期化します。
	/// </summary>
	/// <param name="assetBundleFilePath"></param>
	/// <param name="errorCode"></param>
	public SE9AssetBundleError(string assetBundleFilePath, SE9AssetBundleErrorCode errorCode) : this(errorCode, null, null) {
		// Only this constructor assigns the path; every other constructor leaves it null.
		AssetBundleFilePath = assetBundleFilePath;
	}

	/// <summary>
	/// 与えた例外から、SE9AssetBundle関連のエラーコードを求めます。
	/// </summary>
	/// <param name="exp"></param>
	/// <returns>SE9AssetBundle関連のエラーコード。</returns>
	private static SE9AssetBundleErrorCode GetErrorCodeOf(Exception exp) {
		// The checks run in order and the first match wins. A null exception matches none of them
		// and falls through to Unknown.
		if (exp is UriFormatException) {
			// URIが正しくない場合に発生します。
			return SE9AssetBundleErrorCode.InvalidArgument;
		} else if (exp is IOException) {
			// An IOException that wraps a SocketException is sorted by its inner exception, so a
			// socket failure surfacing through a stream gives NetworkError instead of DiskIOError.
			if (exp.InnerException is SocketException) {
				return GetErrorCodeOf(exp.InnerException);
			} else {
				// IOException:
				//   ディスクへの書き込みに失敗した場合に発生します。
				return SE9AssetBundleErrorCode.DiskIOError;
			}
		} else if (exp is SocketException || exp is TimeoutException) {
			// SocketException:
			//   ネットワークエラーが発生した場合に発生します。
			// TimeoutException:
			//   タイムアウトが発生した場合に発生します。
			return SE9AssetBundleErrorCode.NetworkError;
		} else {
			return SE9AssetBundleErrorCode.Unknown;
		}
	}
	
	/// <summary>
	/// Precedence is: attached exception, then Aborted state, then any other unfinished state, then
	/// the response status.
	/// </summary>
	private static SE9AssetBundleErrorCode GetErrorCodeOf(BestHTTP.HTTPRequest req) {
		if (req.Exception != null) {
			return GetErrorCodeOf(req.Exception);
		}
		if (req.State == BestHTTP.HTTPRequestStates.Aborted) {
			return SE9AssetBundleErrorCode.DownloadCancelled;
		}
		// With Aborted already ruled out, any state other than Finished is treated as a network
		// failure, even when no exception is present.
		if (req.State != BestHTTP.HTTPRequestStates.Finished) {
			return SE9AssetBundleErrorCode.NetworkError;
		}
		// ここから先は完了（キャッシュからの取得も含む）になった
		if (req.Response.IsSuccess) {
			// A successful finished request yields None, so an error built from it carries the
			// code None.
			return SE9AssetBundleErrorCode.None;
		}
		// ステータスコード 2XX 以外は、IO関連を除いてここに来るっぽい
		switch (req.Response.StatusCode) {
			// 404 is the only status given its own code; every other non-success status becomes
			// UnknownHttpError.
			case 404: return SE9AssetBundleErrorCode.RemoteResourceNotFound;
		}
		return SE9AssetBundleErrorCode.UnknownHttpError;
	}

	/// <summary>
	/// Sorts a failed import job the same way a request is sorted: its exception first, then its
	/// abort flag, and Unknown when neither is set.
	/// </summary>
	private static SE9AssetBundleErrorCode GetErrorCodeOf(SE9AssetBundleImportWorker.JobError importJobError) {
		if (importJobError.Exception != null) {
			return GetErrorCodeOf(importJobError.Exception);
		}
		if (importJobError.IsAborted) {
			return SE9AssetBundleErrorCode.DownloadCancelled;
		}
		return SE9AssetBundleErrorCode.Unknown;
	}

	/// <summary>
	/// SE9AssetBundleErrorCodeから、エラーメッセージを求めます。
	/// </summary>
	/// <param name="errorCode">SE9AssetBundleErrorCode。</param>
	private static string GetMessageOf(SE9AssetBundleErrorCode errorCode, string baseMsg = null) {
		string msg;
		// Codes without their own case, such as Unknown, take the default text.
		switch (errorCode) {
			case SE9AssetBundleErrorCode.None: msg = "no errors occured"; break;
			case SE9AssetBundleErrorCode.InvalidArgument: msg = "invalid argument"; break;
			case SE9AssetBundleErrorCode.EmptyDownloadData: msg = "downloaded data is empty"; break;
			case SE9AssetBundleErrorCode.RemoteResourceNotFound: msg = "resource of specified url was not found."; break;
			case SE9AssetBundleErrorCode.NetworkError: msg = "network error occured"; break;
			case SE9AssetBundleErrorCode.DiskIOError: msg = "error while writing data to disk"; break;
			case SE9AssetBundleErrorCode.UnknownHttpError: msg = "unknown http error occured"; break;
			case SE9AssetBundleErrorCode.LocalDownloadFailed: msg = "local download failed"; break;
			case SE9AssetBundleErrorCode.AssetBundleFileCorrupted: msg = "asset bundle file corrupted"; break;
			case SE9AssetBundleErrorCode.DownloadCancelled: msg = "download cancelled"; break;
			default: msg = "unknown error occured"; break;
		}
		// A null or empty baseMsg leaves the text unchanged. DownloadCancelled with baseMsg "x"
		// gives "download cancelled (x)".
		if (!string.IsNullOrEmpty(baseMsg)) {
			msg = string.Format("{0} ({1})", msg, baseMsg);
		}
		return msg;
	}
}
