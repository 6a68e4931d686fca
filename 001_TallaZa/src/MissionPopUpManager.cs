/*
 * Holds the candidate quest pop-ups and decides which characters show a Quest icon. Mission events
 * and scene switches only raise requiresUpdate; a scene switch also runs PopUpUpdate at once.
 * PopUpUpdate drops candidates that are finished. Only when flagged, or when the limit has
 * changed, it sorts the candidates, picks at most the limit with one per character, shows those
 * icons and hides the Quest icon on every other character, then raises OnPopUpUpdated so
 * NotifyIconManager can rebuild its targets.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// ミッションポップアップの管理
/// </summary>
public class MissionPopUpManager : SE9Singleton<MissionPopUpManager>
{
	/// <summary>
	/// Candidates stay here until they become active, completed or aborted.
	/// </summary>
	List<MissionPopUp> popUpMissionList = new List<MissionPopUp>();
    List<MissionPopUp> activePopUps = new List<MissionPopUp>();
	/// <summary>
	/// -1 means no limit has been recorded yet, which forces the first PopUpUpdate to rebuild.
	/// </summary>
	int lastPopUpLimit = -1;

	/// <summary>
	/// Scratch map from character to its chosen pop-up. It is filled and emptied within one
	/// rebuild.
	/// </summary>
	Dictionary<characters_id, MissionPopUp> workDic = new Dictionary<characters_id, MissionPopUp>();
	/// <summary>
	/// Every characters_id value, walked on each rebuild so that characters which were not chosen
	/// get hidden.
	/// </summary>
	characters_id[] allCharacters;
	bool requiresUpdate;
	PlayerMissionSet playerMissions;
	MissionManager missionManager;
	LSGameManager gameManager;

    /// <summary>
    /// ポップアップ情報が更新された時に発生するイベント
    /// </summary>
    public event Action<MissionPopUpManager> OnPopUpUpdated = delegate { };

    /// <summary>
    /// 現在表示しているポップアップ
    /// </summary>
    public ReadOnlyCollection<MissionPopUp> ActivePopUps { get { return this.activePopUps.AsReadOnly(); } }

    protected override void Awake()
	{
		// Needs the street, MissionManager and LSGameManager to exist already. OnDestroy undoes
		// these subscriptions.
		this.allCharacters = (characters_id[])Enum.GetValues(typeof(characters_id));
		this.requiresUpdate = true;

		var street = LSGameManager.GameContext.Street;
		this.playerMissions = street.PlayerMissions;
		this.missionManager = MissionManager.Instance;
		this.missionManager.OnMissionActivated += this.OnMissionActivated;
		this.missionManager.OnMissionGoal += this.OnMissionGoal;
		this.missionManager.OnClosingStageFinished += this.OnClosingStageFinished;
		this.gameManager = LSGameManager.Instance;
        this.gameManager.OnSceneSwitched += this.OnSceneSwitched;
	}
	
	public void AddMissionToPopUpList(PlayerMission item)
	{
		popUpMissionList.Add(new MissionPopUp(item));
		requiresUpdate = true;
	}

	/// <summary>
	/// ミッションのポップアップを更新する
	/// </summary>
	public void PopUpUpdate()
	{
		// Walks backwards so that RemoveAt does not skip the element after a removed one.
		for (var i = popUpMissionList.Count - 1; i >= 0; i--) 
		{
			if (popUpMissionList[i].IsActivated || popUpMissionList[i].IsCompleted || popUpMissionList[i].IsAborted) 
			{
				popUpMissionList.RemoveAt(i);
				requiresUpdate = true;
			}
		}

		var currentPopUpLimit = this.GetCurrentPopUpLimit();
		// A change in the limit forces a rebuild. For example, accepting a mission drops the limit
		// from 3 to 2.
		if (this.lastPopUpLimit < 0 || this.lastPopUpLimit != currentPopUpLimit)
		{
			this.requiresUpdate = true;
		}
		this.lastPopUpLimit = currentPopUpLimit;

        // Without a change the icons are left exactly as the last rebuild set them.
        if (!requiresUpdate) return;
		requiresUpdate = false;

        var notifyTargets = this.workDic;
        var playerCharacters = LSGameManager.GameContext.Street.PlayerCharacters;
        var popUpCount = 0;
        var isWaitingClosingStage = this.playerMissions.ExistsMissionToWaitClosingStage();
        // Sorting with MissionPopUp.CompareTo lets higher-priority candidates claim their
        // characters first.
        this.popUpMissionList.Sort();
        this.activePopUps.Clear();
		// Outside the player scene, or while a mission waits for its closing stage, nothing is
		// chosen, so the loop below hides every Quest icon.
		if (LSGameManager.IsPlayerScene && !isWaitingClosingStage)
		{
			// A character that is already claimed is skipped and does not use up the limit. NPCs
			// with status count only if the street has them as a unique resident. Example: with
			// limit 2 and sorted candidates A(char 3), B(char 3), C(char 7), A and C are shown.
			for (var i = 0; i < this.popUpMissionList.Count && popUpCount < currentPopUpLimit; i++) {
				var targetCharacter = (characters_id)this.popUpMissionList[i].Navigator_character_id;
                var addTarget = !CharacterObjectManager.IsNpcWithStatus(targetCharacter) || playerCharacters.ExistsUniqueResident(targetCharacter);
                if (addTarget && notifyTargets.ContainsKey(targetCharacter) == false)
				{
                    notifyTargets[targetCharacter] = this.popUpMissionList[i];
                    this.activePopUps.Add(this.popUpMissionList[i]);
                    popUpCount++;
				}
			}
        }

		for (var i = 0; i < allCharacters.Length; i++) {
			var characterId = allCharacters[i];
            MissionPopUp value = null;
			if (notifyTargets.TryGetValue(characterId, out value)) 
			{
				// The result of PopUp is ignored, so the candidate stays in activePopUps even if
				// its character has no object.
				value.PopUp();
			}
            else
            {
				this.HidePopUp(characterId);
            }
		}

        workDic.Clear();

        this.OnPopUpUpdated(this);
	}

	/// <summary>
	/// ポップアップする上限数を返す
	/// </summary>
	public int GetCurrentPopUpLimit()
	{
		// Five minus the active missions, floored at 0: 2 active gives 3, and 6 active gives 0.
		return Mathf.Max(5 - this.playerMissions.CountActiveMissionNum(), 0);
	}

    /// <summary>
    /// リセットする
    /// </summary>
    public void Reset()
    {
        // Only the candidates are cleared; the icons change on the next PopUpUpdate.
        this.popUpMissionList.Clear();
        this.requiresUpdate = true;
    }

    /// <summary>
    /// ミッションのポップアップを削除する
    /// </summary>
	void HidePopUp(characters_id characterId)
	{
        // Characters that have no GameObject are left untouched.
        var go = CharacterObjectManager.Instance.Get(characterId);
        if (go != null)
        {
            var controller = go.GetComponent<ResidentIconController>();
            controller.Inactivate(ResidentIconType.Quest, true);
        }
	}

    /// <summary>
    /// ミッションが開始された時に発生するイベント
    /// </summary>
    void OnMissionActivated(PlayerMission mission)
    {
        this.requiresUpdate = true;
    }

    /// <summary>
    /// マップのゴールに到達した時に発生するイベント
    /// </summary>
    void OnMissionGoal()
    {
		this.requiresUpdate = true;
    }

    /// <summary>
    /// ミッションが完了した直後に発生するイベント
    /// </summary>
    void OnClosingStageFinished(PlayerMission mission)
    {
        this.requiresUpdate = true;
    }

    /// <summary>
    /// シーンが変わった時に発生するイベント
    /// </summary>
    void OnSceneSwitched()
    {
        this.requiresUpdate = true;
        this.PopUpUpdate();
    }

    void OnDestroy()
    {
        if (this.gameManager != null)
        {
            this.gameManager.OnSceneSwitched -= this.OnSceneSwitched;
        }
        if (this.missionManager != null)
        {
            this.missionManager.OnMissionActivated -= this.OnMissionActivated;
            this.missionManager.OnMissionGoal -= this.OnMissionGoal;
            this.missionManager.OnClosingStageFinished -= this.OnClosingStageFinished;
        }
    }
}
