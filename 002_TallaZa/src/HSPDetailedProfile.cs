/// <summary>
/// Wraps one native detailed profile, identified by the number given to the constructor, and passes
/// that number with every controller call. The object holds no profile data, so each getter reads
/// from the native side at call time. When the garbage collector finalizes the wrapper, the number
/// is queued in sReleaseObjectList for the native object to be released later. Enum results are
/// plain casts of native integers, while the punishment end date and the played-game list are
/// decoded from strings here.
/// </summary>
public class HSPDetailedProfile
{
	public enum HSPRelationType
	{
		/// <summary>
		/// Both relation getters cast native numbers by position: NONE is 0 and BLOCK is 2.
		/// </summary>
		HSP_RELATIONTYPE_NONE,
		HSP_RELATIONTYPE_FOLLOW,
		// block.
		HSP_RELATIONTYPE_BLOCK
	}
	
	public enum HSPGender
	{
		// unknown.
		HSP_GENDER_UNKNOWN,
		// male.
		HSP_GENDER_MALE,
		// female.
		HSP_GENDER_FEMALE,

		/// <summary>
		/// Alias of value 0, so a native 0 matches either name.
		/// </summary>
		Unknown = HSP_GENDER_UNKNOWN,
	}
	
	public enum HSPPunishmentType
	{
		// today words.
		HSP_PUNISHTYPE_TODAYWORDS,
		// profile image.
		HSP_PUNISHTYPE_PROFILEIMAGE
	}
	
	public enum HSPIDPCode
	{
		// ME2DAY.
		HSP_IDP_ME2DAY,
		// TWITTER.
		HSP_IDP_TWITTER,
		// FACEBOOK.
		HSP_IDP_FACEBOOK
	}

	/// <summary>
	/// Handle passed to every native call; it is set once in the constructor and never changes.
	/// </summary>
	private int mDetailedProfileNum;

	public HSPDetailedProfile(int detailedProfileNum)
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] HSPDetailedProfile : " + detailedProfileNum);
		mDetailedProfileNum = detailedProfileNum;
	}
	
	~HSPDetailedProfile()
	{
		HSPUnityPlugin.Log("[HSPDetailedProfile] ~HSPDetailedProfile : " + mDetailedProfileNum);
		// Runs on the garbage collector's schedule, not at a fixed point, and only queues the
		// number; the actual release happens wherever that list is processed.
		HSPUnityPluginController.sReleaseObjectList.Add(mDetailedProfileNum);
	}
	
	public override string ToString()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] ToString");
		return HSPUnityPluginController.hsp_detailedProfile_toString (mDetailedProfileNum);
	}
	
	public bool IsAdmin()
	{
	    HSPUnityPlugin.Log ("[HSPDetailedProfile] IsAdmin");
	    return HSPUnityPluginController.hsp_detailedProfile_isAdmin(mDetailedProfileNum);
	}
	
	public HSPRelationType GetRelationTypeFromMe()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetRelationTypeFromMe");
		return (HSPRelationType)HSPUnityPluginController.hsp_detailedProfile_getRelationTypeFromMe (mDetailedProfileNum);
	}
	
	public HSPRelationType GetRelationTypeToMe()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetRelationTypeToMe");
		return (HSPRelationType)HSPUnityPluginController.hsp_detailedProfile_getRelationTypeToMe (mDetailedProfileNum);
	}

	public bool IsNicknameChanged()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] IsNicknameChanged");
		return HSPUnityPluginController.hsp_detailedProfile_isNicknameChanged (mDetailedProfileNum);
	}
	
	public int GetAge()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetAge");
		return HSPUnityPluginController.hsp_detailedProfile_getAge (mDetailedProfileNum);
	}
	
	public HSPGender GetGender()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetGender");
		return (HSPGender)HSPUnityPluginController.hsp_detailedProfile_getGender (mDetailedProfileNum);
	}

	public string GetTodayWords()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetTodayWords");
		return HSPUnityPluginController.hsp_detailedProfile_getTodayWords (mDetailedProfileNum);
	}

	public bool IsAgeExposed()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] IsAgeExposed");
		return HSPUnityPluginController.hsp_detailedProfile_isAgeExposed (mDetailedProfileNum);
	}
	
	public bool IsGenderExposed()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] IsGenderExposed");
		return HSPUnityPluginController.hsp_detailedProfile_isGenderExposed (mDetailedProfileNum);
	}
	
	public int GetPunishmentCount(HSPPunishmentType type)
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetPunishmentCount");
		return HSPUnityPluginController.hsp_detailedProfile_getPunishmentCount (mDetailedProfileNum, (int)type);
	}
	
	public System.DateTime GetPunishmentEndDate(HSPPunishmentType type)
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetPunishmentEndDate");
		string endDateValue = HSPUnityPluginController.hsp_detailedProfile_getPunishmentEndDate (mDetailedProfileNum, (int)type);
		System.DateTime endDate = new System.DateTime();
		// The native string must be exactly fourteen digits giving year, month, day, hour, minute
		// and second in that order. Any other text makes ParseExact throw FormatException, and
		// null throws ArgumentNullException. The result's Kind is Unspecified.
		endDate = System.DateTime.ParseExact(endDateValue, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		return endDate;
	}
	
	public bool IsIdpIDExposed(HSPIDPCode code)
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] IsIdpIDExposed");
		return HSPUnityPluginController.hsp_detailedProfile_isIdpIDExposed (mDetailedProfileNum, (int)code);
	}
	
	public string GetIdpID(HSPIDPCode code)
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetIdpID");
		return HSPUnityPluginController.hsp_detailedProfile_getIdpID (mDetailedProfileNum, (int)code);
	}

	public System.Collections.Generic.List<int> GetPlayedGameNoList()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetPlayedGameNoList");
		System.Collections.Generic.List<int> playedGameNoList = new System.Collections.Generic.List<int>();
		// The string holds a count followed by that many game numbers. GetIntValue receives s by
		// reference, so each read works on what the previous one left. A count of 2 makes the loop
		// read two more values; a count of 0 or less gives an empty list.
		string s = HSPUnityPluginController.hsp_detailedProfile_getPlayedGameNoList(mDetailedProfileNum);
		int playedGameNoListSize = 0;
		HSPUnityPlugin.GetIntValue(ref s, ref playedGameNoListSize);
		for (int i=0; i<playedGameNoListSize; i++) {
			int playedGameNo = 0;
			HSPUnityPlugin.GetIntValue(ref s, ref playedGameNo);
			playedGameNoList.Add(playedGameNo);
		}
		return playedGameNoList;
	}
	
	public string GetGameUserData()
	{
		HSPUnityPlugin.Log ("[HSPDetailedProfile] GetGameUserData");
		return HSPUnityPluginController.hsp_detailedProfile_getGameUserData (mDetailedProfileNum);
	}
}
