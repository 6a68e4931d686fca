/*
 * Keeps a player's mission records and moves each one through its states: candidate, waiting,
 * active, completed, or one of the abort states. Each constructor runs Initialize_Generated and
 * then Initialize. These build four indexes, by mission id, by status, by a
 * language-activity/status pair and by group key, and cache Context.Player. The state-change
 * methods only change Status and timestamps on entities the set already holds, and the queries
 * read those entities back through the indexes. CompleteMission also writes action logs, and it
 * raises ReleaseEvent last, once the record is fully marked completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.IO;
using Debug = UnityEngine.Debug;

public class PlayerMissionSet : ChangeableEntitySetBase<StreetContext, PlayerMission> {
	/// <summary>
	/// Raised by CompleteMission with the completed record's MissionId, after Status and
	/// CompletedDateTime have been set.
	/// </summary>
	public event Action<int> ReleaseEvent;
	private IEntityLookup<int, PlayerMission> lookupByMissionId;
	private IEntityLookup<int, PlayerMission> lookupByStatus;

	public PlayerMissionSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
		Initialize();
	}

	public PlayerMissionSet(StreetContext context, IEnumerable<PlayerMission> entities) : base(context, entities) {
		Initialize_Generated();
		Initialize();
	}

	public PlayerMissionSet(StreetContext context) : base(context) {
		Initialize_Generated();
		Initialize();
	}

	private void Initialize_Generated()
	{
		this.lookupByMissionId = this.MakeLookup<int>("MissionId", (PlayerMission x) => x.MissionId, null);
		// Status is an enum, so it is keyed as int here, and FindByStatus and FindAllByStatus cast
		// their argument the same way.
		this.lookupByStatus = this.MakeLookup<int>("Status", (PlayerMission x) => (int)x.Status, null);
	}
	/// <summary>
	/// Several records can share one mission id, so this returns the first match, or null when
	/// there is none.
	/// </summary>
	public PlayerMission FindByMissionId(int key) {
		return lookupByMissionId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerMission> FindAllByMissionId(int key) {
		return lookupByMissionId[key];
	}

	public PlayerMission FindByStatus(player_missions_status key) {
		return lookupByStatus[(int)(key)].FirstOrDefault();
	}

	public EntityLookupResult<PlayerMission> FindAllByStatus(player_missions_status key) {
		return lookupByStatus[(int)(key)];
	}

	private IEntityLookup<PlayerMissionLanguageActivityStatusPair, PlayerMission> lookupByLanguageActivityStatusPair;
	private IEntityLookup<MissionGroupKey, PlayerMission> lookupByGroupKey;
	/// <summary>
	/// Runs after Initialize_Generated in every constructor; it also caches the player whose Id
	/// AddPlayerMissions stamps on new records.
	/// </summary>
	private void Initialize()
	{
		lookupByLanguageActivityStatusPair = MakeLookup<PlayerMissionLanguageActivityStatusPair>(
			"LanguageActivityStatusPair",
			x => x.LanguageActivityStatusPair);
		lookupByGroupKey = MakeLookup<MissionGroupKey>(
			"GroupKey",
			x => x.GroupKey);

		this.player = Context.Player;
	}

	public IEnumerable<PlayerMission> FindAllByGroupKey(MissionGroupKey groupKey) {
		return lookupByGroupKey[groupKey];
	}

	public EntityLookupResult<PlayerMission> FindAllByLanguageActivityStatusPair(
		PlayerMissionLanguageActivityStatusPair languageActivityStatusPair) {
		return lookupByLanguageActivityStatusPair[languageActivityStatusPair];
	}

	private Player player;

	// active 指定は古いプログラムとの互換性のため残しています。
	public PlayerMission AddPlayerMissions(int mission_id, bool active) {
		// An unknown mission id returns null and leaves the set unchanged.
		var mission = LSGameManager.GameContext.Missions.Get(mission_id);
		if( mission == null ) return null;

		var queryMissions = GetPlayerMissionsByMissionId(mission_id);
		// Reuses the first existing record for this mission rather than adding a second one.
		var playerMission = queryMissions.FirstOrDefault();

		if( playerMission == null ) {
			var entity = new PlayerMission();
			entity.PlayerId = player.Id;
			entity.MissionId = mission_id;
			entity.Status = ( active )? player_missions_status.Active : player_missions_status.Candidate;
			entity.Created = LSDateTime.JapanNow;
			this.AddInternal(entity);

			return entity;
		}else {	//過去に失敗したか達成したミッションを、再度取得可能にする。
			// The progress fields are cleared so a reused record starts over like a new one; its
			// Id and Created are kept.
			playerMission.Status = ( active )? player_missions_status.Active : player_missions_status.Candidate;
			playerMission.MissionStartDateTime = null;
			playerMission.ContinuedDateTime = null;
			playerMission.ContinuedCount = 0;
			playerMission.ContinueExtendedSeconds = 0;
			playerMission.CompletedDateTime = null;

			return playerMission;
		}
	}

	/// <summary>
	/// A missing id throws ArgumentException here, while Activate returns null for the same case.
	/// </summary>
	public void ChangeToWaiting(int playerMissionId) {
		var playerMission = Get(playerMissionId);
		if (playerMission == null) {
			throw new ArgumentException("PlayerMission with specified id not found: " + playerMissionId);
		}

		playerMission.Status = player_missions_status.Waiting;
	}

	public PlayerMission Activate(int playerMissionId) {
		var playerMission = this.Get(playerMissionId);
		if (playerMission == null) {
			return null;
		}

		playerMission.Status = player_missions_status.Active;
		// AddPlayerMissions clears this start time, so it always reflects the latest activation.
		playerMission.MissionStartDateTime = LSDateTime.JapanNow;

		// Logging is deferred by one frame through LSGameManager.Instance; the lambda captures the
		// entity, so it logs the MissionId the record holds when the callback runs.
		SE9UnityTools.CallAfterFrames(1, () =>
		{
			var logger = APISingletonModel<LogActionAPI>.Instance;
			logger.LogMissionActivated((missions_id)playerMission.MissionId);
			logger.FlushLogs();
		}, LSGameManager.Instance);

		return playerMission;
	}

	public void CompleteMission(PlayerMission playerMission)
	{
		if (playerMission == null)
		{
			Debug.LogWarning("playerMission is null.");
			return;
		}

		// Read before the status change so the tutorial log fires only on the transition. With
		// three tutorial missions and two completed, completing the third turns false into true
		// and logs once. Completing any mission later sees true beforehand and logs nothing.
		var wasAllTutorialCompleted = AreAllTutorialMissionsCompleted();

		playerMission.Status = player_missions_status.Completed;

		if (!wasAllTutorialCompleted && AreAllTutorialMissionsCompleted()) {
			APISingletonModel<LogActionAPI>.Instance.LogTutorialCompleted();
		}

		// Logging failures are caught here, so the completion time is still stored and
		// ReleaseEvent is still raised. An IOException only produces a warning; any other
		// exception is also reported.
		try
		{
			var logActionAPI = APISingletonModel<LogActionAPI>.Instance;
			logActionAPI.LogMissionCompleted((missions_id)playerMission.MissionId);
			logActionAPI.FlushLogs();
		}
		catch (IOException ioException)
		{
			Debug.LogWarning("An IOException thrown while logging action: " + ioException);
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			LSErrorReport.OnUnexpectedException(exception, LSErrorReportType.UnexpectedException);
		}

		var nowDate = LSDateTime.JapanNow;
		playerMission.CompletedDateTime = nowDate;

		var mission = playerMission.Mission;

		if (ReleaseEvent != null) {
			int missionId = playerMission.MissionId;
			ReleaseEvent(missionId);
		}
	}

	/// <summary>
	/// The abort reason depends on how far the mission got. Candidate or Waiting means it ended
	/// before activation. Otherwise an expired deadline gives Abort_TimedOut, and any other case
	/// gives Abort_PeriodOutAfterActivated. For example, an Active record past its deadline becomes
	/// Abort_TimedOut.
	/// </summary>
	public void AbortTimeOutMission(int playerMissionId) {
		var playerMission = this.Get(playerMissionId);
		if (playerMission == null) {
			throw new ArgumentException("PlayerMission with specified id not found: " + playerMissionId);
		}

		if( playerMission.Status == player_missions_status.Candidate || 
		   playerMission.Status == player_missions_status.Waiting ) {
			playerMission.Status = player_missions_status.Abort_PeriodOrTimeOutBeforeActivated; 

		} else if( playerMission.HasDeadlineExpired ) {
			playerMission.Status = player_missions_status.Abort_TimedOut;

		} else {
			playerMission.Status = player_missions_status.Abort_PeriodOutAfterActivated;
		}
	}

	/// <summary>
	/// A missing id is ignored without error.
	/// </summary>
	public void RemoveMission(int playerMissionId) {
		var playerMission = this.Get(playerMissionId);
		if (playerMission != null) {
			RemoveInternal(playerMission);
		}
	}

	public int CountActiveMissionNum() {
		// Counts Active records through the language/status index, so only records keyed as active
		// in the current language are included.
		return (int)this.GetAllWithActiveLanguage(player_missions_status.Active).Count;
	}

	/// <summary>
	/// Waiting and Active records are counted separately through the index and then summed.
	/// </summary>
	public int CountOnProcessMissionNum() {
		return (int)this.GetAllWithActiveLanguage(player_missions_status.Waiting).Count +
		       (int)this.GetAllWithActiveLanguage(player_missions_status.Active).Count;
	}

	/// <summary>
	/// By default, records whose Mission resolves to null are dropped; pass true to keep them. The
	/// result is lazy and reflects the set at enumeration time.
	/// </summary>
	public IEnumerable<PlayerMission> GetAll(bool containsInvalidMissions = false) {
		IEnumerable<PlayerMission> q = this;
		if( ! containsInvalidMissions ) {
			q = this.Where(x => x.Mission != null);
		}

		return q;
	}

	public IEnumerable<PlayerMission> GetAll(LSUserLanguage lang, bool containsInvalidMissions = false) {
		return GetAll(containsInvalidMissions).Where(x => x.IsActiveWithLanguage(lang));
	}

	/// <summary>
	/// Every status query below goes through this helper, which always asks for
	/// IsActiveWithCurrentLanguage = true.
	/// </summary>
	public EntityLookupResult<PlayerMission> GetAllWithActiveLanguage(player_missions_status status) {
		var key = new PlayerMissionLanguageActivityStatusPair() {
			IsActiveWithCurrentLanguage = true,
			Status = status,
		};

		return FindAllByLanguageActivityStatusPair(key);
	}

	public EntityLookupResult<PlayerMission> GetCandidateMissionList() {
		return GetAllWithActiveLanguage(player_missions_status.Candidate);
	}

	public EntityLookupResult<PlayerMission> GetWaitingMissionList() {
		return GetAllWithActiveLanguage(player_missions_status.Waiting);
	}

	public EntityLookupResult<PlayerMission> GetWaitingContinueList() {
		return GetAllWithActiveLanguage(player_missions_status.WaitingContinue);
	}

	public EntityLookupResult<PlayerMission> GetActiveMissionList() {
		return GetAllWithActiveLanguage(player_missions_status.Active);
	}

	/// <summary>
	/// Scans the whole set instead of the language index, so completed records from every language
	/// are included; the flag is passed straight to IsCompleted.
	/// </summary>
	public List<PlayerMission> GetCompletedMissionList(bool treatWaitingClosingAsCompled = true) {
		var lst = new List<PlayerMission>();
		foreach (var m in this) {
			if (m.IsCompleted(treatWaitingClosingAsCompled)) {
				lst.Add(m);
			}
		}
		return lst;
	}

	public EntityLookupResult<PlayerMission> GetWaitingClosingStageMissionList()
	{
		return GetAllWithActiveLanguage(player_missions_status.WaitingClosingStage);
	}

	public bool ExistsMissionToWaitClosingStage() {
		return GetWaitingClosingStageMissionList().Any();
	}

	/// <summary>
	/// An unknown id gives false rather than throwing.
	/// </summary>
	public bool IsPlayerMissionsComplete(int playerMissionId, bool treatWaitingClosingAsCompleted = true) {
		var playerMission = this.Get(playerMissionId);
		if (playerMission == null) {
			return false;
		}

		return playerMission.IsCompleted(treatWaitingClosingAsCompleted);
	}

	public bool IsPlayerMissionsComplete(Mission mission, bool treatWaitingClosingAsCompled = true) {
		if (mission == null) {
			return false;
		}

		return this.IsPlayerMissionsCompleteByMissionId(mission.Id, treatWaitingClosingAsCompled);
	}

	public bool IsPlayerMissionsCompleteByMissionId(missions_id missions_id, bool treatWaitingClosingAsCompled = true) {
		return IsPlayerMissionsCompleteByMissionId((int)missions_id, treatWaitingClosingAsCompled);
	}

	/// <summary>
	/// Reads through Context.PlayerMissions and returns true as soon as any record for the mission
	/// id counts as completed. AreAllTutorialMissionsCompleted relies on this check.
	/// </summary>
	public bool IsPlayerMissionsCompleteByMissionId(int missionId, bool treatWaitingClosingAsCompleted = true)
	{
		var playermissions = Context.PlayerMissions.FindAllByMissionId(missionId);
		for (int i = 0; i < playermissions.Count; i++)
		{
			var playerMission = playermissions[i];
			if (playerMission.IsCompleted(treatWaitingClosingAsCompleted))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same any-record scan as the completion check, using IsAborted.
	/// </summary>
	public bool IsPlayerMissionsAbortedByMissionId(int missionId) {
		var playermissions = Context.PlayerMissions.FindAllByMissionId(missionId);
		for (int i = 0; i < playermissions.Count; i++){
			var playerMission = playermissions[i];
			if (playerMission.IsAborted()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same any-record scan, using IsFailed.
	/// </summary>
	public bool IsPlayerMissionsFailedByMissionId(int missionId) {
		var playermissions = Context.PlayerMissions.FindAllByMissionId(missionId);
		for (int i = 0; i < playermissions.Count; i++){
			var playerMission = playermissions[i];
			if (playerMission.IsFailed()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Searches only the current-language Active list and also requires IsActive on the matching
	/// record.
	/// </summary>
	public bool IsPlayerMissionsActiveByMissionId(int missionId){
		var activeMissionList = GetActiveMissionList().ToList();
		for (int i = 0; i < activeMissionList.Count; i++){
			var playerMission = activeMissionList[i];
			if (playerMission.MissionId == missionId && playerMission.IsActive()) {
				return true;
			}
		}
		return false;
	}

	public IEnumerable<PlayerMission> GetPlayerMissionsByMissionId(int missionId) {
		return FindAllByMissionId(missionId);
	}

	/// <summary>
	/// True when any record for the mission is still in play: Active, Waiting, Candidate or
	/// WaitingContinue. The mission argument must not be null.
	/// </summary>
	public bool IsMissionExistNow(Mission mission) {

		var playerMissions = this.FindAllByMissionId(mission.Id);

		return playerMissions.Any(playerMission => {
			if (playerMission.Status == player_missions_status.Active ||
				playerMission.Status == player_missions_status.Waiting ||
				playerMission.Status == player_missions_status.Candidate ||
				playerMission.Status == player_missions_status.WaitingContinue) {
				return true;
			} else {
				return false;
			}
		});
	}

	/// <summary>
	/// Each distinct tutorial mission id must have a completed record; with no tutorial
	/// navigations, All returns true.
	/// </summary>
	public bool AreAllTutorialMissionsCompleted() {
		return GetTutorialMissionIds().All(tutorialMissionId => IsPlayerMissionsCompleteByMissionId(tutorialMissionId));
	}

	/// <summary>
	/// Several navigations can point at one mission, so duplicate ids are removed.
	/// </summary>
	private IEnumerable<int> GetTutorialMissionIds() {
		return Context.TutorialNavigations
			.Select(n => n.MissionId)
			.Distinct();
	}

	/// <summary>
	/// Returns true whenever the group has any record, even if none is completed. Null completion
	/// times count as DateTime.MinValue, so one record completed at time T and one uncompleted
	/// record give T. If no record is completed, the result is MinValue.
	/// </summary>
	public bool TryGetMissionGroupLastCompletedDateTime(MissionGroupKey groupKey, out DateTime lastCompletedDateTime) {
		var playerMissions = this.FindAllByGroupKey(groupKey);

		if (playerMissions.Any()) {
			lastCompletedDateTime = playerMissions.Select(x => x.CompletedDateTime ?? DateTime.MinValue).Max();
			return true;
		} else {
			lastCompletedDateTime = DateTime.MinValue;
			return false;
		}
	}
}
