/// <summary>
/// Wraps a native my-profile object that is identified by an integer handle. The same handle is
/// passed to the base profile, so the inherited getters and the ones here read the same native
/// object. Getters forward the handle and return the native answer directly. Each load, report or
/// confirm call follows one pattern: take a fresh handler number from the controller, store the
/// callback under it in the shared handler map when one is given, then pass that number to the
/// native call. The result comes back later through the matching callback interface declared below,
/// while change listeners live in a separate shared set.
/// </summary>
public class HSPMyProfile : HSPProfile {

	/// <summary>
	/// The native handle is the only state this class keeps, and every instance method here sends
	/// it to the controller.
	/// </summary>
	private int mMyProfileNum;

	/// <summary>
	/// Takes a handle that already exists on the native side; nothing is allocated here and the
	/// number is not checked.
	/// </summary>
	public HSPMyProfile(int myProfileNum) : base(myProfileNum) {
		HSPUnityPlugin.Log("[HSPMyProfile] HSPMyProfile : " + myProfileNum);
		mMyProfileNum = myProfileNum;
	}

	/// <summary>
	/// When the object is garbage collected, the handle is appended to the controller's shared
	/// release list rather than freed here, so freeing is left to whatever code drains that list.
	/// </summary>
	~HSPMyProfile() {
		HSPUnityPlugin.Log("[HSPMyProfile] ~HSPMyProfile : " + mMyProfileNum);
		HSPUnityPluginController.sReleaseObjectList.Add(mMyProfileNum);
	}

	/// <summary>
	/// Uses the my-profile native formatter rather than the base one, so the text comes from the
	/// native side, not from fields of this class.
	/// </summary>
	public override string ToString() {
		HSPUnityPlugin.Log("[HSPMyProfile] ToString");
		return HSPUnityPluginController.hsp_myProfile_toString(mMyProfileNum);
	}

	public string GetDrametorID() {
		HSPUnityPlugin.Log("[HSPMyProfile] GetDrametorID");
		return HSPUnityPluginController.hsp_myProfile_getDrametorID(mMyProfileNum);
	}

	public bool UseAddressBook() {
		HSPUnityPlugin.Log("[HSPMyProfile] UseAddressBook");
		return HSPUnityPluginController.hsp_myProfile_useAddressBook(mMyProfileNum);
	}

	public string GetPhoneNo() {
		HSPUnityPlugin.Log("[HSPMyProfile] GetPhoneNo");
		return HSPUnityPluginController.hsp_myProfile_getPhoneNo(mMyProfileNum);
	}

	/// <summary>
	/// Static because the listener goes into the controller's shared set, not into this object, so
	/// it is not tied to the life of any one profile instance.
	/// </summary>
	public static void AddMyProfileChangeListener(HSPChangeMyProfileListener listener) {
		HSPUnityPlugin.Log("[HSPMyProfile] AddMyProfileChangeListener");
		HSPUnityPluginController.sChangeMyProfileListenerSet.Add(listener);
	}

	/// <summary>
	/// Static because no my-profile instance is needed to start the load; the profile is handed to
	/// the callback's OnMyProfileLoad instead of being returned.
	/// </summary>
	public static void LoadMyProfile(HSPLoadMyProfileCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] LoadMyProfile");
		// A number is taken even when callback is null, because the native call always needs one;
		// with no callback, nothing is registered under that number.
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			// Registered before the native call, so the callback is already in the map when the
			// request is issued.
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_loadMyProfile(thisCallbackNum);
	}

	public void ReportNickname(string nickname, HSPReportNicknameCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportNickname");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_reportNickname(mMyProfileNum, nickname, thisCallbackNum);
	}

	public void ReportTodayWords(string todayWords, HSPReportTodayWordsCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportTodayWords");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_reportTodayWords(mMyProfileNum, todayWords, thisCallbackNum);
	}

	public void UploadProfileImage(HSPUploadProfileImageCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] UploadProfileImage");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_uploadProfileImage(mMyProfileNum, thisCallbackNum);
	}

	public void DeleteProfileImage(HSPDeleteProfileImageCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] DeleteProfileImage");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_deleteProfileImage(mMyProfileNum, thisCallbackNum);
	}

	/// <summary>
	/// This overload sends only the phone number; the one below also sends an email address through
	/// a separate native entry point, and both report through HSPRequestCertificationNoCB.
	/// </summary>
	public void RequestCertificationNo(string phoneNo, HSPRequestCertificationNoCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] RequestCertificationNo");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_requestCertificationNo(mMyProfileNum, phoneNo, thisCallbackNum);
	}

	public void RequestCertificationNo(string phoneNo, string email, HSPRequestCertificationNoCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] RequestCertificationNo");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_requestCertificationNo2(mMyProfileNum, phoneNo, email, thisCallbackNum);
	}

	/// <summary>
	/// The certification number travels as an int, so a code typed with leading zeros, such as
	/// 012345, is sent as 12345.
	/// </summary>
	public void ReportPhoneNo(int certificationNo, HSPReportPhoneNoCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportPhoneNo");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_reportPhoneNo(mMyProfileNum, certificationNo, thisCallbackNum);
	}

	/// <summary>
	/// Year, month and day are forwarded as given with no range check, so a value such as month 13
	/// is left to the native side to accept or reject.
	/// </summary>
	public void ReportBirthDate(int year, int month, int day, HSPReportBirthDateCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportBirthDate");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_reportBirthDate(mMyProfileNum, year, month, day, thisCallbackNum);
	}

	public void ReportGender(HSPDetailedProfile.HSPGender gender, HSPReportGenderCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportGender");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		// The cast sends the enum's underlying number, so renumbering or reordering HSPGender
		// members changes what the native side receives.
		HSPUnityPluginController.hsp_myProfile_reportGender(mMyProfileNum, (int)gender, thisCallbackNum);
	}

	public void ReportIdpID(HSPDetailedProfile.HSPIDPCode idpCode, string id, HSPReportIdpIDCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportIdpID");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		// Sends the identity-provider code as its enum number together with the id string; the
		// same cast rule applies as for gender.
		HSPUnityPluginController.hsp_myProfile_reportIdpID(mMyProfileNum, (int)idpCode, id, thisCallbackNum);
	}

	public void ReportGameUserData(string gameUserData, HSPReportGameUserDataCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ReportGameUserData");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_reportGameUserData(mMyProfileNum, gameUserData, thisCallbackNum);
	}

	/// <summary>
	/// Passes the chosen flag; whether the change took effect is known only from OnConfirm, since
	/// nothing is returned.
	/// </summary>
	public void ConfirmToExposeOnline(bool confirm, HSPConfirmToExposeOnlineCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ConfirmToExposeOnline");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_confirmToExposeOnline(mMyProfileNum, confirm, thisCallbackNum);
	}

	public void ConfirmToExposeAge(bool confirm, HSPConfirmToExposeAgeCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ConfirmToExposeAge");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_confirmToExposeAge(mMyProfileNum, confirm, thisCallbackNum);
	}

	public void ConfirmToExposeGender(bool confirm, HSPConfirmToExposeGenderCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ConfirmToExposeGender");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_confirmToExposeGender(mMyProfileNum, confirm, thisCallbackNum);
	}

	/// <summary>
	/// The only confirm call that is scoped by an identity provider, sent as the enum's underlying
	/// number.
	/// </summary>
	public void ConfirmToExposeIdpID(HSPDetailedProfile.HSPIDPCode idpCode, bool confirm, HSPConfirmToExposeIdpIDCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ConfirmToExposeIdpID");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_confirmToExposeIdpID(mMyProfileNum, (int)idpCode, confirm, thisCallbackNum);
	}

	public void ConfirmToUseAddressbook(bool confirm, HSPConfirmToUseAddressbookCB callback) {
		HSPUnityPlugin.Log("[HSPMyProfile] ConfirmToUseAddressbook");
		int thisCallbackNum = HSPUnityPluginController.getHandlerNum();
		if (callback != null) {
			HSPUnityPluginController.sHandlerMap.Add(thisCallbackNum, callback);
		}
		HSPUnityPluginController.hsp_myProfile_confirmToUseAddressbook(mMyProfileNum, confirm, thisCallbackNum);
	}

	// HSPChangeMyProfileListener
	public interface HSPChangeMyProfileListener {
		/// <summary>
		/// Each member covers one profile property. OnMyProfileAllPropertiesChange,
		/// OnMyProfileImageChange, OnMyProfileIdpIDChange and OnMyProfileExposeIdpIDChange carry no
		/// value, so a listener has to read the profile again to see the new state.
		/// </summary>
		void OnMyProfileAllPropertiesChange();
		void OnMyProfileNicknameChange(string nickname);
		void OnMyProfileTodayWordsChange(string todayWords);
		void OnMyProfileImageChange();
		void OnMyProfilePhoneNoChange(string phoneNo);
		/// <summary>
		/// Receives an age, not the year, month and day that ReportBirthDate sends.
		/// </summary>
		void OnMyProfileBirthDateChange(int age);
		void OnMyProfileGenderChange(HSPDetailedProfile.HSPGender gender);
		void OnMyProfileIdpIDChange();
		void OnMyProfileGameUserDataChange(string gameUserData);
		void OnMyProfileExposeOnlineChange(bool expose);
		void OnMyProfileExposeAgeChange(bool expose);
		void OnMyProfileExposeGenderChange(bool expose);
		void OnMyProfileExposeIdpIDChange();
		void OnMyProfileUseAddressBookChange(bool use);
	}

	// HSPConfirmToExposeAgeCB
	public interface HSPConfirmToExposeAgeCB {
		void OnConfirm(HSPResult result);
	}

	// HSPConfirmToExposeGenderCB
	public interface HSPConfirmToExposeGenderCB {
		void OnConfirm(HSPResult result);
	}

	// HSPConfirmToExposeIdpIDCB
	public interface HSPConfirmToExposeIdpIDCB {
		void OnConfirm(HSPResult result);
	}

	// HSPConfirmToExposeOnlineCB
	public interface HSPConfirmToExposeOnlineCB {
		void OnConfirm(HSPResult result);
	}

	// HSPConfirmToUseAddressbookCB
	public interface HSPConfirmToUseAddressbookCB {
		void OnConfirm(HSPResult result);
	}

	// HSPDeleteProfileImageCB
	public interface HSPDeleteProfileImageCB {
		void OnDelete(HSPResult result);
	}

	// HSPLoadMyProfileCB
	public interface HSPLoadMyProfileCB {
		/// <summary>
		/// The only callback in this file that delivers an object alongside the result; the others
		/// carry just an HSPResult.
		/// </summary>
		void OnMyProfileLoad(HSPMyProfile myProfile, HSPResult result);
	}

	// HSPReportBirthDateCB
	public interface HSPReportBirthDateCB {
		void OnReport(HSPResult result);
	}

	// HSPReportGameUserDataCB
	public interface HSPReportGameUserDataCB {
		void OnReport(HSPResult result);
	}

	// HSPReportGenderCB
	public interface HSPReportGenderCB {
		void OnReport(HSPResult result);
	}

	// HSPReportIdpIDCB
	public interface HSPReportIdpIDCB {
		void OnReport(HSPResult result);
	}

	// HSPReportNicknameCB
	public interface HSPReportNicknameCB {
		void OnReport(HSPResult result);
	}

	// HSPReportPhoneNoCB
	public interface HSPReportPhoneNoCB {
		void OnReport(HSPResult result);
	}

	// HSPReportTodayWordsCB
	public interface HSPReportTodayWordsCB {
		void OnReport(HSPResult result);
	}

	// HSPRequestCertificationNoCB
	public interface HSPRequestCertificationNoCB {
		/// <summary>
		/// Named OnReport like the report callbacks, but it serves both RequestCertificationNo
		/// overloads.
		/// </summary>
		void OnReport(HSPResult result);
	}

	// HSPUploadProfileImageCB
	public interface HSPUploadProfileImageCB {
		void OnUpload(HSPResult result);
	}

}
