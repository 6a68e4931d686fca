/*
 * Wraps one player mission as a candidate quest icon on the mission's navigator character. The
 * constructor caches the mission id and the navigator id, and the status properties read the
 * player mission live each time they are called. PopUp finds the navigator's GameObject, turns on
 * its Quest icon and routes a tap on it to the mission's opening conversation. CompareTo gives the
 * display priority: route type first, then, for different group types, the group completed most
 * recently, then SortNo.
 */
using System;
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// ミッションの登録通知アイコンのオブジェクト
/// </summary>
public class MissionPopUp : IComparable<MissionPopUp>
{
	private PlayerMission playerMission;
	private Mission targetMission;
	ResidentIconController iconController;

	public MissionPopUp(PlayerMission playerMission)
	{
		this.playerMission = playerMission;

		targetMission = playerMission.Mission;
		if (targetMission != null) 
		{
			Mission_id = targetMission.Id;
		}
		var mission = LSGameManager.GameContext.Missions.Get(Mission_id);
		// A mission with no navigator gets id 0.
		Navigator_character_id = (mission.NavigatorCharacterId == null) ? 0 : mission.NavigatorCharacterId.Value;
	}

	public int Mission_id
	{
		private set;
		get;
	}

	public int Navigator_character_id
	{
		private set;
		get;
	}

	public bool IsActivated
	{
		get { return this.playerMission.Status == player_missions_status.Active; }
	}

    public bool IsCompleted
    {
		// A mission also counts as completed while MissionManager reports it as waiting at its
		// goal.
		get { return (this.playerMission.IsCompleted(true) || MissionManager.Instance.IsWaitingGoal(playerMission)); }
    }

    public bool IsAborted
    {
        get { return this.playerMission.IsAborted(); }
    }

	public Mission Mission
	{
		get { return LSGameManager.GameContext.Missions.Get(Mission_id); }
	}

	/// <summary>
	/// ポップアップする
	/// </summary>
	public bool PopUp()
	{
		// Reads the navigator from the mission captured in the constructor. When no GameObject
		// exists for that character, no icon changes and false is returned.
		var naviCharObj = GetNaviCharacter(targetMission.NavigatorCharacterId.Value);
		if (naviCharObj != null)
		{
            this.iconController = naviCharObj.GetComponent<ResidentIconController>();
			this.iconController.Activate(ResidentIconType.Quest);
			this.iconController.SetTappedDelegate(ResidentIconType.Quest, this.TapIconCallback);
			return true;
		}
		return false;
	}

	public bool IsEqual(PlayerMission item)
	{
		// Both sides are cast to object, so any == overload on PlayerMission is bypassed and only
		// the same instance matches.
		return ((object)this.playerMission) == ((object)item);
	}

	/// <summary>
	/// ナビキャラのGameObjectを取得
	/// </summary>
	GameObject GetNaviCharacter(int character_id)
	{
        Character chara = LSGameManager.GameContext.Characters.Get(character_id);
        return CharacterObjectManager.Instance.Get(chara);
	}

    /// <summary>
    /// アイコンがタップされた時のコールバック
    /// </summary>
    private void TapIconCallback(object controller, ResidentIconEventArgs e)
    {
        LSGameManager.Instance.missionManager.ShowMissionOpeningConversation(this.playerMission);
    }

    /// <summary>
    /// System.IComparable<MissionPopUp>の実装
    /// </summary>
	public int CompareTo(MissionPopUp other)
	{
		// A null other sorts after this one.
		if (other == null) 
		{
			return -1;
		}
		
		var otherMission = other.targetMission;
		
		if (object.ReferenceEquals(this.targetMission, otherMission))
		{
			return 0;
		}
		
		// A candidate without a mission sorts after one that has a mission.
		if (this.targetMission == null) 
		{
			return 1;
		}
		
		if (otherMission == null) 
		{
			return -1;
		}
		
		if (this.targetMission.RouteType != otherMission.RouteType)
		{
			return this.targetMission.RouteType.CompareTo(otherMission.RouteType);
		}
		
		// When group types differ, the group completed later comes first because the comparison is
		// negated. If this group finished after the other, CompareTo returns positive, which
		// becomes negative. With no street, no missions or equal dates, the order falls through to
		// SortNo.
		if (this.targetMission.GroupType != otherMission.GroupType) {
			var street = LSGameManager.GameContext.Street;
			var missions = street != null ? street.PlayerMissions : null;
			if (missions != null) {
				DateTime date1;
				DateTime date2;
				missions.TryGetMissionGroupLastCompletedDateTime(this.targetMission.GroupKey, out date1);
				missions.TryGetMissionGroupLastCompletedDateTime(otherMission.GroupKey, out date2);
				
				if (date1 != date2) {
					return -date1.CompareTo(date2);
				}
			}
		}
		
		// Ascending SortNo decides the remaining ties.
		return this.targetMission.SortNo.CompareTo(otherMission.SortNo);
	}
}
