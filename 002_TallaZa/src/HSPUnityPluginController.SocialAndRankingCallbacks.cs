using System.Collections.Generic;
using UnityEngine;

/// <summary> 
/// HSPUnityPluginController is a MonoBehavior that is a message receiver in Unity.
/// It calls back method, such as a call back method, to the each listener about every action of HSP.
/// </summary> 
public partial class HSPUnityPluginController : MonoBehaviour {

	/// <summary>Payment.Purchase.OnPurchase() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_payment_purchase_onPurchase (string res) {
		HSPUnityPlugin.Log("hsp_payment_purchase_onPurchase : "+res);
		// The action id is read first. It is the key into sHandlerMap that finds the listener
		// registered for this request; the -1 start value is only replaced once GetIntValue has
		// parsed a value.
		int action = -1;
		// res is passed by reference to every Get call, so the fields must be read in exactly the
		// order they are sent. Reading one out of turn would shift every field after it.
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		// A missing entry, or one of another callback type, is skipped without any error, so the
		// game never hears back for that action.
		if (cb != null && cb is HSPPayment.HSPPurchaseCB) {

			// In every handler the result code is the last field read. Any payload fields must be
			// read before it.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPPayment.HSPPurchaseCB)cb).OnPurchase ( result );
		}
	}

	/// <summary>Payment.Redeem.OnRedeem() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_payment_redeem_onRedeem (string res) {
		HSPUnityPlugin.Log("hsp_payment_redeem_onRedeem : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPPayment.HSPRedeemCB) {

			// Redeem carries only the result code after the action id.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPPayment.HSPRedeemCB)cb).OnRedeem ( result );
		}
	}

	/// <summary>Profile.requestProfileImageUrls.onProfileImageUrlsReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_profile_requestProfileImageUrls_onProfileImageUrlsReceive (string res) {
		HSPUnityPlugin.Log("hsp_profile_requestProfileImageUrls_onProfileImageUrlsReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPProfile.HSPRequestProileImageUrlsCB) {

			// The payload is a count followed by that many strings, and then the result code. A
			// count of 0 gives an empty list, not null.
			List<string> imageUrlArr = new List<string> ();

			int imageUrlArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref imageUrlArrCount);

			// A URL read as null is still added, so list entries can be null.
			for (int i = 0; i < imageUrlArrCount; i++) {
				string imageUrl = null;
				HSPUnityPlugin.GetStringValue (ref res, ref imageUrl);
				imageUrlArr.Add (imageUrl);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPProfile.HSPRequestProileImageUrlsCB)cb).OnProfileImageUrlsReceive ( imageUrlArr, result );
		}
	}

	/// <summary>Profile.loadProfiles.onProfilesLoad() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_profile_loadProfiles_onProfilesLoad (string res) {
		HSPUnityPlugin.Log("hsp_profile_loadProfiles_onProfilesLoad : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPProfile.HSPLoadProfilesCB) {

			// Each profile arrives as an integer instance handle, which HSPProfile wraps. A count
			// of 0 or less reads no handles and gives an empty list.
			List<HSPProfile> profiles = new List<HSPProfile>();

			int profileCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref profileCount);

			for(int i=0;i<profileCount;i++) {
				int instance = 0;
				// The handle is passed straight to HSPProfile without a check for -1, unlike the
				// single-profile load.
				HSPUnityPlugin.GetIntValue (ref res, ref instance);
				HSPProfile profile = new HSPProfile(instance);
				profiles.Add(profile);
			}


			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPProfile.HSPLoadProfilesCB)cb).OnProfilesLoad ( profiles, result );
		}
	}

	/// <summary>Profile.queryCurrentGameNos.onCurrentGameNosReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_profile_queryCurrentGameNos_onCurrentGameNosReceive (string res) {
		HSPUnityPlugin.Log("hsp_profile_queryCurrentGameNos_onCurrentGameNosReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPProfile.HSPQueryCurrentGameNosCB) {

			// Each entry is a long member number followed by an int game number. Dictionary.Add
			// throws on a repeated member number, which would stop the callback from being called.
			Dictionary<long, int> currentGameNoMap = new Dictionary<long, int> ();

			int count = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref count);

			for (int i = 0; i < count; i++) {
				long memberNo = 0;
				int currentGameNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				HSPUnityPlugin.GetIntValue (ref res, ref currentGameNo);

				currentGameNoMap.Add (memberNo, currentGameNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPProfile.HSPQueryCurrentGameNosCB)cb).OnCurrentGameNosReceive ( currentGameNoMap, result );
		}
	}

	/// <summary>Profile.loadDetailedProfile.onDetailedProfileLoad() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_profile_loadDetailedProfile_onDetailedProfileLoad (string res) {
		// A detailed profile is built only when the instance is not -1. For -1 the callback gets
		// null together with the result, so the listener must check the result or the null before
		// using the profile.
		HSPUnityPlugin.Log("hsp_profile_loadDetailedProfile_onDetailedProfileLoad : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPProfile.HSPLoadDetailedProfileCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			HSPDetailedProfile detailedProfile = null;
			if (instance != -1) {
				detailedProfile = new HSPDetailedProfile( instance );
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPProfile.HSPLoadDetailedProfileCB)cb).OnDetailedProfileLoad ( detailedProfile, result );
		}
	}

	/// <summary>Ranking.loadRankings.onRankingsLoad() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_loadRankings_onRankingsLoad (string res) {
		HSPUnityPlugin.Log("hsp_ranking_loadRankings_onRankingsLoad : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPLoadRankingsCB) {

			// The fields come in this order: ranking count, that many instance handles, list code,
			// period, and then the result code.
			List<HSPRanking> rankingArr = new List<HSPRanking>();

			int rankingArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref rankingArrCount);

			for(int i=0;i<rankingArrCount;i++) {
				int instance = 0;
				// Each ranking handle is wrapped without a -1 check.
				HSPUnityPlugin.GetIntValue (ref res, ref instance);
				HSPRanking ranking = new HSPRanking(instance);
				rankingArr.Add(ranking);
			}

			int listCode = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref listCode);

			int period = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref period);

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPLoadRankingsCB)cb).OnRankingsLoad ( rankingArr, listCode, (HSPRanking.HSPRankingPeriod)period, result );
		}
	}

	/// <summary>Ranking.loadRanking.onRankingLoad() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_loadRanking_onRankingLoad (string res) {
		HSPUnityPlugin.Log("hsp_ranking_loadRanking_onRankingLoad : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPLoadRankingCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			// -1 in the instance slot stands for "no ranking" here, and the callback receives null
			// instead of a wrapper around -1.
			HSPRanking ranking = null;
			if (instance != -1) {
				ranking = new HSPRanking( instance );
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPLoadRankingCB)cb).OnRankingLoad ( ranking, result );
		}
	}

	/// <summary>Ranking.queryScores.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryScores_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryScores_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPQueryScoresCB) {

			// The payload is a count and then that many score instance handles. There is no
			// own-score field, unlike the by-scope queries.
			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int instance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref instance);
				HSPScore score = new HSPScore(instance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresCB)cb).OnScoresReceive ( scores, result );
		}
	}

	/// <summary>Ranking.reportRankingScore.onRankingReport() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_reportRankingScore_onRankingReport (string res) {
		HSPUnityPlugin.Log("hsp_ranking_reportRankingScore_onRankingReport : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPReportRankingCB) {

			// Reporting a score returns only the result code after the action id.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPReportRankingCB)cb).OnRankingReport ( result );
		}
	}

	/// <summary>Ranking.queryScoresByScope.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryScoresByScope_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryScoresByScope_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPQueryScoresByScopeCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			// The caller's own score comes before the list. A value of -1 means there is no own
			// score, and myScore stays null while the list is still read after it.
			HSPScore myScore = null;
			if (instance != -1) {
				myScore = new HSPScore( instance );
			}

			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int scoreInstance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref scoreInstance);
				HSPScore score = new HSPScore(scoreInstance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresByScopeCB)cb).OnScoresReceive ( myScore, scores, result );
		}
	}

	/// <summary>Ranking.queryPreviousScoresByScope.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryPreviousScoresByScope_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryPreviousScoresByScope_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		// The previous-period scope result is handed to the same HSPQueryScoresByScopeCB type as
		// the current one. The listener is told which was asked for only by the action it
		// registered.
		if (cb != null && cb is HSPRanking.HSPQueryScoresByScopeCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			// This uses the same layout and null rule as the current-period scope query: own score
			// (or -1), then count and score instances, then the result code.
			HSPScore myScore = null;
			if (instance != -1) {
				myScore = new HSPScore( instance );
			}

			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int scoreInstance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref scoreInstance);
				HSPScore score = new HSPScore(scoreInstance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresByScopeCB)cb).OnScoresReceive ( myScore, scores, result );
		}
	}

	/// <summary>Ranking.queryScoresAroundMemberNo.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryScoresAroundMemberNo_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryScoresAroundMemberNo_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPQueryScoresAroundMemberNoCB) {

			// This uses a count and then score handles, with no own-score field. The
			// previous-period variant below has the same layout and callback type.
			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int instance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref instance);
				HSPScore score = new HSPScore(instance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresAroundMemberNoCB)cb).OnScoresReceive ( scores, result );
		}
	}

	/// <summary>Ranking.queryPreviousScoresAroundMemberNo.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryPreviousScoresAroundMemberNo_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryPreviousScoresAroundMemberNo_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		// This shares its layout and callback type with queryScoresAroundMemberNo.
		if (cb != null && cb is HSPRanking.HSPQueryScoresAroundMemberNoCB) {

			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int instance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref instance);
				HSPScore score = new HSPScore(instance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresAroundMemberNoCB)cb).OnScoresReceive ( scores, result );
		}
	}

	/// <summary>Ranking.queryScoresByScopeInMembers.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryScoresByScopeInMembers_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryScoresByScopeInMembers_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPQueryScoresByScopeCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			// The own score comes first, and -1 leaves it null. A member-limited query shares this
			// layout and callback type with the unrestricted scope query.
			HSPScore myScore = null;
			if (instance != -1) {
				myScore = new HSPScore( instance );
			}

			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int scoreInstance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref scoreInstance);
				HSPScore score = new HSPScore(scoreInstance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresByScopeCB)cb).OnScoresReceive ( myScore, scores, result );
		}
	}

	/// <summary>Ranking.queryPreviousScoresByScopeInMembers.onScoresReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_ranking_queryPreviousScoresByScopeInMembers_onScoresReceive (string res) {
		HSPUnityPlugin.Log("hsp_ranking_queryPreviousScoresByScopeInMembers_onScoresReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPRanking.HSPQueryScoresByScopeCB) {

			int instance = 0;
			HSPUnityPlugin.GetIntValue( ref res, ref instance );

			// The previous-period, member-limited query has the same own-score-first layout, and
			// -1 maps to null.
			HSPScore myScore = null;
			if (instance != -1) {
				myScore = new HSPScore( instance );
			}

			List<HSPScore> scores = new List<HSPScore>();

			int scoresCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref scoresCount);

			for(int i=0;i<scoresCount;i++) {
				int scoreInstance = 0;
				HSPUnityPlugin.GetIntValue (ref res, ref scoreInstance);
				HSPScore score = new HSPScore(scoreInstance);
				scores.Add(score);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPRanking.HSPQueryScoresByScopeCB)cb).OnScoresReceive ( myScore, scores, result );
		}
	}

	/// <summary>Result.requestResultPageURL.onResultPageURLReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_result_requestResultPageURL_onResultPageURLReceive (string res) {
		HSPUnityPlugin.Log("hsp_result_requestResultPageURL_onResultPageURLReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPResult.HSPRequestResultPageURLCB) {

			// One string URL is read before the result code. It may be null if the platform sent
			// none.
			string url = null;
			HSPUnityPlugin.GetStringValue (ref res, ref url);

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPResult.HSPRequestResultPageURLCB)cb).OnResultPageURLReceive ( url, result );
		}
	}

	/// <summary>ServiceProperties.loadServiceProperties.onServicePropertiesLoad() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_serviceProperties_loadServiceProperties_onServicePropertiesLoad (string res) {
		HSPUnityPlugin.Log("hsp_serviceProperties_loadServiceProperties_onServicePropertiesLoad : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPServiceProperties.HSPLoadServicePropertiesCB) {

			// Only a result code is sent back. Any loaded properties are not part of this message.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPServiceProperties.HSPLoadServicePropertiesCB)cb).OnServicePropertiesLoad ( result );
		}
	}

	/// <summary>Social.followMembers.onMembersFollow() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_followMembers_onMembersFollow (string res) {
		HSPUnityPlugin.Log("hsp_social_followMembers_onMembersFollow : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPFollowMembersCB) {

			// Member numbers are read as longs, not ints, so their width in the message must match
			// GetLongValue. A count of 0 gives an empty list.
			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPFollowMembersCB)cb).OnMembersFollow ( memberNoArr, result );
		}
	}

	/// <summary>Social.blockMembers.onMembersBlock() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_blockMembers_onMembersBlock (string res) {
		HSPUnityPlugin.Log("hsp_social_blockMembers_onMembersBlock : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPBlockMembersCB) {

			// The layout is the same as follow: a count, that many long member numbers, and then
			// the result code.
			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPBlockMembersCB)cb).OnMembersBlock ( memberNoArr, result );
		}
	}

	/// <summary>Social.unfollowMembers.onMembersUnfollow() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_unfollowMembers_onMembersUnfollow (string res) {
		HSPUnityPlugin.Log("hsp_social_unfollowMembers_onMembersUnfollow : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPUnfollowMembersCB) {

			// Only the result code follows the action id. No member list is sent back for
			// unfollow.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPUnfollowMembersCB)cb).OnMembersUnfollow ( result );
		}
	}

	/// <summary>Social.unblockMembers.onMembersUnblock() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_unblockMembers_onMembersUnblock (string res) {
		HSPUnityPlugin.Log("hsp_social_unblockMembers_onMembersUnblock : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPUnblockMembersCB) {

			// Like unfollow, only the result code follows the action id.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPUnblockMembersCB)cb).OnMembersUnblock ( result );
		}
	}

	/// <summary>Social.queryFollowingMemberCount.onMemberCountReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryFollowingMemberCount_onMemberCountReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryFollowingMemberCount_onMemberCountReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryFollowingMemberCountCB) {

			// This reads a single int count before the result code. The count is passed on even
			// when the result reports a failure.
			int count = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref count);

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryFollowingMemberCountCB)cb).OnMemberCountReceive ( count, result );
		}
	}

	/// <summary>Social.queryBlockingMemberCount.onMemberCountReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryBlockingMemberCount_onMemberCountReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryBlockingMemberCount_onMemberCountReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryBlockingMemberCountCB) {

			// This has the same layout as the following count: one int, and then the result code.
			int count = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref count);

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryBlockingMemberCountCB)cb).OnMemberCountReceive ( count, result );
		}
	}

	/// <summary>Social.queryFollowingMembers.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryFollowingMembers_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryFollowingMembers_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryFollowingMembersCB) {

			// This is a count followed by long member numbers, and the same layout is used by
			// every member-list query below.
			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryFollowingMembersCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryBlockingMembers.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryBlockingMembers_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryBlockingMembers_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryBlockingMembersCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryBlockingMembersCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryFollowers.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryFollowers_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryFollowers_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryFollowersCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryFollowersCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryMembersRecommended.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryMembersRecommended_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryMembersRecommended_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryMembersRecommendedCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryMembersRecommendedCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryMembersWithNickname.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryMembersWithNickname_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryMembersWithNickname_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryMembersWithNicknameCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryMembersWithNicknameCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryMembersPlayedGame.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryMembersPlayedGame_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryMembersPlayedGame_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryMembersPlayedGameCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryMembersPlayedGameCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryFollowingMembersPlayedGame.onMembersReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryFollowingMembersPlayedGame_onMembersReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryFollowingMembersPlayedGame_onMembersReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryFollowingMembersPlayedGameCB) {

			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryFollowingMembersPlayedGameCB)cb).OnMembersReceive ( memberNoArr, result );
		}
	}

	/// <summary>Social.queryFollowingMemberIDs.onMemberIDsReceive() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_queryFollowingMemberIDs_onMemberIDsReceive (string res) {
		HSPUnityPlugin.Log("hsp_social_queryFollowingMemberIDs_onMemberIDsReceive : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPQueryFollowingMemberIDsCB) {

			// Two lists come one after another, each with its own count. The member numbers are
			// read first and then the strings, and the two counts are not checked against each
			// other.
			List<long> memberNoArr = new List<long>();

			int memberNoArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref memberNoArrCount);

			for(int i=0;i<memberNoArrCount;i++) {
				long memberNo = 0;
				HSPUnityPlugin.GetLongValue (ref res, ref memberNo);
				memberNoArr.Add(memberNo);
			}

			// The second list starts right after the last member number. Reading it before the
			// first list would mix up the two.
			List<string> mailStringArr = new List<string> ();

			int mailStringArrCount = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref mailStringArrCount);

			for (int i = 0; i < mailStringArrCount; i++) {
				string mailString = null;
				HSPUnityPlugin.GetStringValue (ref res, ref mailString);
				mailStringArr.Add (mailString);
			}

			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPQueryFollowingMemberIDsCB)cb).OnMemberIDsReceive ( memberNoArr, mailStringArr, result );
		}
	}

	/// <summary>Social.sendRecommendingSMS.onSMSSend() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_sendRecommendingSMS_onSMSSend (string res) {
		HSPUnityPlugin.Log("hsp_social_sendRecommendingSMS_onSMSSend : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPSendRecommendingSMSCB) {

			// Only a result code follows the action id for the SMS send.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPSendRecommendingSMSCB)cb).OnSMSSend ( result );
		}
	}

	/// <summary>Social.sendRecommendingEmail.onEmailSend() relay method</summary>
	/// <param name = "res">The string value that has a call back result information from SP.</summary>
	public void hsp_social_sendRecommendingEmail_onEmailSend (string res) {
		HSPUnityPlugin.Log("hsp_social_sendRecommendingEmail_onEmailSend : "+res);
		int action = -1;
		HSPUnityPlugin.GetIntValue (ref res, ref action);
		object cb = sHandlerMap [action];
		if (cb != null && cb is HSPSocial.HSPSendRecommendingEmailCB) {

			// Only a result code follows the action id for the e-mail send.
			int _result = 0;
			HSPUnityPlugin.GetIntValue (ref res, ref _result);
			HSPResult result = new HSPResult(_result);

			((HSPSocial.HSPSendRecommendingEmailCB)cb).OnEmailSend ( result );
		}
	}

}
