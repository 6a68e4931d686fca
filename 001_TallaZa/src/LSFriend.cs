/*
 * Holds one friend's identifiers (member number and player id), some per-friend state flags and a
 * display profile that the constructor resolves from one of three sources. The member number is
 * first compared with the stored own profile data. Player id 2 gets a fixed profile built from a
 * localized name. Every other friend is looked up in the friend profile manager's cache.
 * IdentityComparer treats two friends as equal when both identifiers match.
 */
using System;
using System.Collections.Generic;
using static HSPLine;

public class LSFriend
{
    public LSFriendProfile LineProfile { get; private set; }

	public bool isCanInvite;
	public bool askedForHarapekoHelpToMe;
	public bool existsHarapeko;
	public DateTime harapekoLimitTime;
	public DateTime lastHelpedDateTime; // ギフトを送った時にセットする、ギフト送った順に並び替える用
	public const int NOT_REGISTERED_PLAYER_ID = -1;
	public int playerId = NOT_REGISTERED_PLAYER_ID;
	public string hspMemberNo = string.Empty;
	public bool isLuckyFriend;
	
	public bool IsNonpu{
		get{ return playerId == 2; }  
	}

    public bool IsRegistered
    {
        get { return playerId != NOT_REGISTERED_PLAYER_ID; }
    }

    public string HashedMid
    {
        get { return hspMemberNo; }
    }

    /// <summary>
    /// The friend profile cache must be loaded before construction; if it is not, a warning is
    /// logged and LineProfile stays null. hspMemberNo and playerId are set at the end whichever
    /// branch ran.
    /// </summary>
    public LSFriend(string encryptedMid, int playerId = NOT_REGISTERED_PLAYER_ID)
    {
        // 自分のmidの場合は優先的にここから取得
        LineProfileDataManager manager = new LineProfileDataManager();
        LineProfileData lineProfileData = manager.GetLineProfileData();
        if (lineProfileData != null && lineProfileData.encryptedMidAsMemberNo == encryptedMid)
        {
            var myProfileController = SE9Singleton<LSMyProfileController>.Instance;

            if (myProfileController.IsLoadTried)
            {
                SE9Logger.LogWarning("my profile not yet loaded.");
            }
            else
            {
                this.LineProfile = myProfileController.MyGeneratedLineFriendContainer;
            }
        }
        else
        {
            if (playerId == 2)
            {
                this.LineProfile = new LSFriendProfile( new HSPLineProfile(Localization.instance.Get("Common_Nonpu"), "npc", string.Empty, string.Empty, 0));
            }
            else
            {
                var friendProfileManager = SE9Singleton<LSFriendProfileManager>.Instance;

                if (!friendProfileManager.Cached)
                {
                    UnityEngine.Debug.LogWarning("Friend profile is not yet loaded. Profile must be loaded before LSFriend constructor.");
                }
                else
                {
                    LineProfile = friendProfileManager.GetFromCache(encryptedMid);
                }
            }
        }

        this.hspMemberNo = encryptedMid;
        this.playerId = playerId;
    }

    /// <summary>
    /// Matches on playerId and hspMemberNo together. The hash XORs both hashes, with a null member
    /// number counting as 0, so friends equal under Equals always hash alike.
    /// </summary>
    public class IdentityComparer : IEqualityComparer<LSFriend>
    {

        #region IEqualityComparer<T> メンバ

        public bool Equals(LSFriend x, LSFriend y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

                return x.playerId == y.playerId && x.hspMemberNo == y.hspMemberNo;

        }

        public int GetHashCode(LSFriend obj)
        {
            return (obj.playerId.GetHashCode()) ^ (obj.hspMemberNo == null ? 0 : obj.hspMemberNo.GetHashCode());
        }

        #endregion
    }
}
