/*
 * Wraps a native profile object held by an integer handle and exposes its data through calls into
 * the plugin controller. Instance getters forward the handle and return the native value directly;
 * only the last-login date is converted, from text. The static methods work from member numbers
 * and need no instance. Asynchronous requests register their callback in the shared handler map
 * under a fresh handler number, then pass that number, with member lists copied into arrays, to
 * the native call, whose reply reaches one of the callback interfaces declared at the end.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base class of HSPMyProfile, which passes its own handle up, so these getters also work on
/// my-profile objects.
/// </summary>
public class HSPProfile {

	/// <summary>
	/// Private, so a subclass keeps its own copy of the same handle.
	/// </summary>
	private int mProfileNum;

	public HSPProfile(int profileNum) {
		HSPUnityPlugin.Log("[HSPProfile] HSPProfile : " + profileNum);
		mProfileNum = profileNum;
	}

	/// <summary>
	/// Queues the handle on the controller's release list instead of freeing it here.
	/// </summary>
	~HSPProfile() {
		HSPUnityPlugin.Log("[HSPProfile] ~HSPProfile : " + mProfileNum);
		HSPUnityPluginController.sReleaseObjectList.Add(mProfileNum);
	}

	public override string ToString() {
		HSPUnityPlugin.Log("[HSPProfile] ToString");
		return HSPUnityPluginController.hsp_profile_toString(mProfileNum);
	}

	public long GetMemberNo() {
		HSPUnityPlugin.Log("[HSPProfile] GetMemberNo");
		return HSPUnityPluginController.hsp_profile_getMemberNo(mProfileNum);
	}

	public string GetNickname() {
		HSPUnityPlugin.Log("[HSPProfile] GetNickname");
		return HSPUnityPluginController.hsp_profile_getNickname(mProfileNum);
	}

	public bool IsValid() {
		HSPUnityPlugin.Log("[HSPProfile] IsValid");
		return HSPUnityPluginController.hsp_profile_isValid(mProfileNum);
	}

	public bool IsOnlineExposed() {
		HSPUnityPlugin.Log("[HSPProfile] IsOnlineExposed");
		return HSPUnityPluginController.hsp_profile_isOnlineExposed(mProfileNum);
	}

	public DateTime GetLastLoginDate() {
		HSPUnityPlugin.Log("[HSPProfile] GetLastLoginDate");
		// The format expects exactly fourteen digits: four for the year, then two each for month,
		// day, 24-hour hour, minute and second. Any other shape makes ParseExact throw a
		// FormatException, and a null string makes it throw an ArgumentNullException.
		string lastLoginDateString = HSPUnityPluginController.hsp_profile_getLastLoginDate(mProfileNum);
		DateTime lastLoginDate = new DateTime();
		// The invariant culture keeps the Gregorian calendar, and the result's Kind is Unspecified.
		lastLoginDate = DateTime.ParseExact(lastLoginDateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return lastLoginDate;
	}

	public int GetRecentPlayedGameNo() {
		HSPUnityPlugin.Log("[HSPProfile] GetRecentPlayedGameNo");
		return HSPUnityPluginController.hsp_profile_getRecentPlayedGameNo(mProfileNum);
	}

	/// <summary>
	/// A negative handle from the native side means there is no detailed profile, so null is
	/// returned; zero or any larger number is wrapped in a new HSPDetailedProfile.
	/// </summary>
	public HSPDetailedProfile GetDetailedProfile() {
		HSPUnityPlugin.Log("[HSPProfile] GetDetailedProfile");
		int detailedProfileNum = HSPUnityPluginController.hsp_profile_getDetailedProfile(mProfileNum);
		if (detailedProfileNum < 0) {
			return null;
		}
		return new HSPDetailedProfile(detailedProfileNum);
	}

	public string GetProfileImageURL(bool isThumbnail) {
		HSPUnityPlugin.Log("[HSPProfile] GetProfileImageURL");
		return HSPUnityPluginController.hsp_profile_getProfileImageURL(mProfileNum, isThumbnail);
	}

	/// <summary>
	/// Static overload that works from a member number with no loaded profile, through a separate
	/// native entry point.
	/// </summary>
	public static string GetProfileImageURL(long memberNo, bool isThumbnail) {
		HSPUnityPlugin.Log("[HSPProfile] GetProfileImageURL");
		return HSPUnityPluginController.hsp_profile_getProfileImageURL2(memberNo, isThumbnail);
	}

	/// <summary>
	/// The list is copied in order into a long array because the native call takes an array; an
	/// empty list sends an empty array. The URLs arrive later through OnProfileImageUrlsReceive.
	/// </summary>
	public static void RequestProfileImageUrls(List<long> memberNos, bool isThumbnail, HSPRequestProileImageUrlsCB callback) {
		HSPUnityPlugin.Log("[HSPProfile] RequestProfileImageUrls");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		long[] memberNosArray = new long[memberNos.Count];
		int memberNosIndex = 0;
		foreach (long ll in memberNos) {
			memberNosArray[memberNosIndex] = ll;
			memberNosIndex++;
		}
		HSPUnityPluginController.hsp_profile_requestProfileImageUrls(memberNosArray, isThumbnail, thisCallbackNum);
	}

	/// <summary>
	/// Same copy-to-array step; the profiles come back as HSPProfile objects through
	/// OnProfilesLoad.
	/// </summary>
	public static void LoadProfiles(List<long> memberNos, HSPLoadProfilesCB callback) {
		HSPUnityPlugin.Log("[HSPProfile] LoadProfiles");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		long[] memberNosArray = new long[memberNos.Count];
		int memberNosIndex = 0;
		foreach (long ll in memberNos) {
			memberNosArray[memberNosIndex] = ll;
			memberNosIndex++;
		}
		HSPUnityPluginController.hsp_profile_loadProfiles(memberNosArray, thisCallbackNum);
	}

	/// <summary>
	/// The reply maps each member number to an int game number and is delivered through
	/// OnCurrentGameNosReceive.
	/// </summary>
	public static void QueryCurrentGameNos(List<long> memberNos, HSPQueryCurrentGameNosCB callback) {
		HSPUnityPlugin.Log("[HSPProfile] QueryCurrentGameNos");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		long[] memberNosArray = new long[memberNos.Count];
		int memberNosIndex = 0;
		foreach (long ll in memberNos) {
			memberNosArray[memberNosIndex] = ll;
			memberNosIndex++;
		}
		HSPUnityPluginController.hsp_profile_queryCurrentGameNos(memberNosArray, thisCallbackNum);
	}

	/// <summary>
	/// Asynchronous counterpart of GetDetailedProfile: it asks the native side to load the details
	/// and reports through OnDetailedProfileLoad instead of returning them.
	/// </summary>
	public void LoadDetailedProfile(HSPLoadDetailedProfileCB callback) {
		HSPUnityPlugin.Log("[HSPProfile] LoadDetailedProfile");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_profile_loadDetailedProfile(mProfileNum, thisCallbackNum);
	}

	// HSPLoadDetailedProfileCB
	public interface HSPLoadDetailedProfileCB {
		void OnDetailedProfileLoad(HSPDetailedProfile detailedProfile, HSPResult result);
	}

	// HSPLoadProfilesCB
	public interface HSPLoadProfilesCB {
		void OnProfilesLoad(List<HSPProfile> profiles, HSPResult result);
	}

	// HSPQueryCurrentGameNosCB
	public interface HSPQueryCurrentGameNosCB {
		void OnCurrentGameNosReceive(Dictionary<long, int> gameNoMap, HSPResult result);
	}

	// HSPRequestProileImageUrlsCB
	public interface HSPRequestProileImageUrlsCB {
		void OnProfileImageUrlsReceive(List<string> imageUrls, HSPResult result);
	}

}
