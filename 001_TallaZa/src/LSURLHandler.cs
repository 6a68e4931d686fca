/*
 * Routes URLs coming from web views. A URL that starts with "unity:" has that prefix stripped, and
 * its remainder is treated as a URL-escaped JSON object whose "command" key selects an action. Any
 * other URL is opened with Application.OpenURL. Commands can open shop menus, switch scenes, show
 * notice boards or open an offerwall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// 	Handles URLs and messages sent from web views.
/// </summary>
public static class LSURLHandler
{
	const string UnityScheme = "unity:";

	public static void Handle(string url)
	{
		if(url.StartsWith(UnityScheme)) {
			HandleUnityScheme(url.Substring(UnityScheme.Length));
		} else {
			Application.OpenURL(url);
		}
	}
	
	public static void HandleUnityScheme(string msg)
	{
		if(msg == null) { return; }
		
		// The message is unescaped once for the log line and again for parsing.
		string message = WWW.UnEscapeURL(msg);
		Debug.Log(string.Format("process message from webview: {0} ({1})", msg, message));
		
		IDictionary decodedMsg = null;
		
		try{
			// Invalid JSON is logged and ignored.
			decodedMsg = (Json.Deserialize(WWW.UnEscapeURL(msg)) as IDictionary);
		}catch(System.Exception e) {
			Debug.LogException(e);
			return;
		}
		
		// JSON that is not an object, such as an array or a bare string, makes the cast yield null
		// and is ignored.
		if(decodedMsg == null) { return; }
		
		// For example, "unity:%7B%22command%22%3A%22openpanel%22%2C%22type%22%3A%22shop%22%7D"
		// unescapes to {"command":"openpanel","type":"shop"}, which reaches ShowShopMenu. An
		// unrecognised command falls through the switch and does nothing.
		string command = (string)decodedMsg [ "command" ].ToString();
		
		switch (command)
		{
		case "openbrowser":
			string url = (string)decodedMsg["url"].ToString();
			if (!string.IsNullOrEmpty(url))
			{
				Application.OpenURL(url);
			}
			break;

		case "openpanel":
			// Closes every list view and window so that the requested panel opens on a clear
			// screen.
			Action dismissAll = () => {
				SE9UIManager.DismissAllListView();
				SE9UIManager.DismissAllWindow(false);
			};
			string type = decodedMsg["type"].ToString();

			// Each numeric code and its name are aliases for the same panel.
			switch(type)
			{
				case "0":
				case "gacha":
					dismissAll();
					LSShopMenuMainPanel.ShowGachaMenu();
					break;
				case "1":
				case "house":
					dismissAll();
					LSShopMenuMainPanel.ShowHouseMenu();
					break;
				case "2":
				case "shop":
					dismissAll();
					LSShopMenuMainPanel.ShowShopMenu();
					break;
				case "3":
				case "deco":
					dismissAll();
					LSShopMenuMainPanel.ShowDecoMenu();
					break;
				case "4":
				case "marble":
					dismissAll();
					LSShopMenuMainPanel.ShowPurchaseMenu();
					break;
				case "5":
				case "coin":
					dismissAll();
					LSShopMenuMainPanel.ShowCoinExchangeMenu();
					break;
				case "9":
				case "fortunetelling":
					// The fortune-telling panel opens only if the player owns that building.
					// Otherwise the command does nothing, and other windows stay open.
					if(LSGameManager.GameContext.ActiveStreet.PlayerBuildings.Has(buildings_id.FortuneTellingMansion, false, false, false)) {
						dismissAll();
						var fortunePanel = SE9UIManager.CreateWindow<LSFortuneTellingRoomPanel>(string.Empty, true);
						fortunePanel.forceClose = false;
						SE9UIManager.ShowWindow(fortunePanel, false, true);
					}
					break;
				case "10":
				case "invite":
					// The notice sequence on a shown starting panel is cancelled first. A loading
					// animation then stays up until the invite dialog reports back, whether or not
					// it succeeded.
					var startingPanel = SE9UIManager.GetShownWindow<LSStartingPanel>(false);
					if(startingPanel != null) {
						startingPanel.CancelNoticeSequence();
					}
					var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.Wait, LoadingAnimationOption.UseTips);
					LSFriendInviteDialog.Open((bool succeeded, LSFriendInviteDialog dialog) => {
						loadingAnim.Dismiss();
					});
					break;
			}
			break;

		case "switchscene":
			string scene = (string)decodedMsg["scene"].ToString();
			
			switch(scene)
			{
				case "6":
				case "loft":
					LSGameManager.Instance.SwitchScene(scenes_id.Loft);
					break;
				case "7":
				case "forest":
					LSGameManager.Instance.SwitchScene(scenes_id.Forest);
					break;
				case "8":
				case "craft":
					LSGameManager.Instance.SwitchScene(scenes_id.Craft	);
					break;
				case "sweets":
					LSGameManager.Instance.SwitchScene(scenes_id.Sweets	);
					break;
			}
			break;

		// At the top level this command is also accepted under the code "11".
		case "11":
		case "opennotice":
			var noticeBehavior = UnityEngine.Object.FindObjectOfType<LGLANUnityBehavior>();
			if(noticeBehavior != null) {
				noticeBehavior.showBoard("notice");
			}
			break;

		case "12":
		case "opennoticedetail":
			string termsId = decodedMsg["terms_id"].ToString();
			var noticeDetailBehavior = UnityEngine.Object.FindObjectOfType<LGLANUnityBehavior>();
			if(noticeDetailBehavior != null) {
				noticeDetailBehavior.showBoardWithTermsId("notice", termsId, string.Empty);
			}
			break;

		case "13":
		case "openofferwall":
			var hspManager = LSHSPManager.Instance;
			string sno = string.Empty;
			// sno stays empty in the editor. The member id is passed to the offerwall only when
			// the query succeeded.
			hspManager.QueryMyMid(false, false).Callback((bool succeeded, string mid, object error) => {
				if(!Application.isEditor) {
					sno = HSPCore.GetInstance().GetMemberNo().ToString();
				}
				if(succeeded) {
					LineAdsSdkNativeBridge.OpenOfferwall(mid, sno);
				} else {
					LineAdsSdkNativeBridge.OpenOfferwall(sno);
				}
			});
			break;
		}
	}
}
