/*
 * Describes one queued API post and builds the BestHTTP request for it. The settable properties
 * and the parameterless constructor let XML serialization rebuild an instance, while Url is
 * derived from ApiName on each read and not stored.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;
using BestHTTP;

public class LSAPIPostDataInformation : IWWWCreatable {

	public LSAPIPostDataInformation() {
	}

	public LSAPIPostDataInformation(string apiName, string postData, APIUtil.SendTokenMethod tokenMethod) {
		this.ApiName = apiName;
		this.DataJson = postData;
		this.TokenMethod = tokenMethod;
	}

	public string ApiName { get; set; }
	public string DataJson { get; set; }
	public APIUtil.SendTokenMethod TokenMethod { get; set; }

	[XmlIgnore]
	public string Url {
		get {
			return APIUtil.GetAPIUrl(this.ApiName);
		}
	}

	public HTTPRequest CreateRequest() {
		var gameManagerSingleton = LSGameManager.Instance;
		Player player = LSGameManager.GameContext.Player;
		string applicationVersion = gameManagerSingleton != null ? gameManagerSingleton.appVersion : string.Empty;
		// The body is built when the request is created, from the player and app version current
		// at that moment and not when the item was queued.
		byte[] rawBody = APIUtil.CreateRequestBody(DataJson, this.TokenMethod, player, applicationVersion, false, true);
		SE9Logger.LogWrite(LogLevel.Debug, () => "[LSAPIPostDataInformation.CreateRequest]" + this.DataJson);

		HTTPRequest resultRequest = new HTTPRequest(new Uri(this.Url), HTTPMethods.Post);
		resultRequest.RawData = rawBody;
		// 30 * 1000 ms gives a 30-second read/write timeout.
		resultRequest.ReadWriteTimeout = TimeSpan.FromMilliseconds(30 * 1000);

		resultRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
		return resultRequest;
	}
}
