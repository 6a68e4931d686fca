/// <summary>
/// Wraps one score held on the native side, identified by the number passed to the constructor.
/// Every getter, and ToString, passes that number to a matching native call and returns its answer.
/// When the garbage collector finalizes the object, the number is queued on sReleaseObjectList.
/// </summary>
public class HSPScore
{
	private int mScoreNum;

	public HSPScore(int scoreNum)
	{
		HSPUnityPlugin.Log(string.Concat("[HSPScore] HSPScore : ", scoreNum));
		this.mScoreNum = scoreNum;
	}

	~HSPScore()
	{
		HSPUnityPlugin.Log(string.Concat("[HSPScore] ~HSPScore : ", this.mScoreNum));
		// Runs on the collector's finalizer thread at no fixed time; this only adds the number to
		// the shared list and calls no native release function here.
		HSPUnityPluginController.sReleaseObjectList.Add(this.mScoreNum);
	}

	public double GetScore()
	{
		HSPUnityPlugin.Log("[HSPScore] GetScore");
		return HSPUnityPluginController.hsp_score_getScore(this.mScoreNum);
	}

	public string GetExtraData()
	{
		HSPUnityPlugin.Log("[HSPScore] GetExtraData");
		return HSPUnityPluginController.hsp_score_getExtraData(this.mScoreNum);
	}

	public int GetGrade()
	{
		HSPUnityPlugin.Log("[HSPScore] GetGrade");
		return HSPUnityPluginController.hsp_score_getGrade(this.mScoreNum);
	}

	public int GetChangeGrade()
	{
		HSPUnityPlugin.Log("[HSPScore] GetChangeGrade");
		return HSPUnityPluginController.hsp_score_getChangeGrade(this.mScoreNum);
	}

	public long GetMemberNo()
	{
		HSPUnityPlugin.Log("[HSPScore] GetMemberNo");
		return HSPUnityPluginController.hsp_score_getMemberNo(this.mScoreNum);
	}

	public override string ToString()
	{
		HSPUnityPlugin.Log("[HSPScore] ToString");
		return HSPUnityPluginController.hsp_score_toString(this.mScoreNum);
	}
}
