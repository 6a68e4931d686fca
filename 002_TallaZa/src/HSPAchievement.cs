/// <summary>
/// Wraps a native achievement record identified only by an integer handle, as HSPScore does; the
/// handle comes from an achievement load reply (HSPUnityPluginController).
/// </summary>
public class HSPAchievement
{
	private int mAchievementNum;

	public HSPAchievement(int achievementNum)
	{
		HSPUnityPlugin.Log(string.Concat("[HSPAchievement] HSPAchievement : ", achievementNum));
		this.mAchievementNum = achievementNum;
	}

	/// <summary>
	/// The finalizer runs on the GC thread, so it only queues the handle for release.
	/// </summary>
	~HSPAchievement()
	{
		HSPUnityPlugin.Log(string.Concat("[HSPAchievement] ~HSPAchievement : ", this.mAchievementNum));
		lock (HSPUnityPluginController.sReleaseObjectList) HSPUnityPluginController.sReleaseObjectList.Add(this.mAchievementNum);
	}

	// HSPLoadAchievementsCB
	public interface HSPLoadAchievementsCB
	{
		void OnAchievementsLoad(System.Collections.Generic.List<HSPAchievement> achievements, int num, int offset, int remainTime, int end, HSPResult result);
	}

	// HSPLoadAchievedInfoCB
	public interface HSPLoadAchievedInfoCB
	{
		void OnAchievedInfoLoad(int achievedAchievementCount, int notAchievedAchievementCount, HSPResult result);
	}

	// HSPReportAchievementCB
	public interface HSPReportAchievementCB
	{
		void OnAchievementReport(HSPResult result);
	}
}
