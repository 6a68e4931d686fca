/// <summary>
/// Wraps one native Facebook profile by its handle number, forwarding each read to the controller
/// with that number and logging the returned value after the call. As in HSPDetailedProfile,
/// finalization queues the number in sReleaseObjectList for native release.
/// </summary>
public class HSPFacebookProfile
{
	private int mfacebookProfileNum;

	public HSPFacebookProfile(int facebookProfileNum)
	{
		HSPUnityPlugin.Log("[HSPFacebookProfile] HSPFacebookProfile : " + facebookProfileNum);
		mfacebookProfileNum = facebookProfileNum;
	}
	
	~HSPFacebookProfile()
	{
		HSPUnityPlugin.Log("[HSPFacebookProfile] ~HSPFacebookProfile : " + mfacebookProfileNum);
		// Runs whenever the garbage collector finalizes this object, so the handle is queued at no
		// fixed time.
		HSPUnityPluginController.sReleaseObjectList.Add(mfacebookProfileNum);
	}
	
	public override string ToString()
	{
		string facebookProfile = HSPUnityPluginController.hsp_facebookProfile_toString(mfacebookProfileNum);
		HSPUnityPlugin.Log("[HSPFacebookProfile] ToString : " + facebookProfile);
		return facebookProfile;
	}
	
	public string GetFacebookId()
	{
		string facbookId = HSPUnityPluginController.hsp_facebookProfile_getFacebookId(mfacebookProfileNum);
		HSPUnityPlugin.Log("[HSPFacebookProfile] GetFacebookId : " + facbookId);
		return facbookId;
	}
	
	public long GetMemberNo()
	{
		long memberNo = HSPUnityPluginController.hsp_facebookProfile_getMemberNo(mfacebookProfileNum);
		HSPUnityPlugin.Log("[HSPFacebookProfile] GetMemberNo : " + memberNo);
		return memberNo;
	}
	
	public bool IsMyFriend()
	{
		bool isMyFriend = HSPUnityPluginController.hsp_facebookProfile_isMyFriend(mfacebookProfileNum);
		HSPUnityPlugin.Log("[HSPFacebookProfile] IsMyFriend : " + isMyFriend);
		return isMyFriend;
	}
}
