/*
 * Shows how many residents meet a level condition out of a total, with a localized explanation and
 * an animated progress bar.
 */
using UnityEngine;

public class UpgradeInfoController : MonoBehaviour
{
	private const float PROGRESSBAR_ANIMATION_SEC = 0.3f;

	private const string TOTAL_RESIDENT_NUM_FORMAT = "/ {0}";

	public ProgressBar progressBar;
	public LSUILabel clearResidentNumLabel;
	public LSUILabel totalResidentNumLabel;
	public LSUILabel clearConditionExplanationLabel;

	public void Initialize()
	{
		// Starts the bar at zero, so the first SetInfo animates from empty.
		this.progressBar.progressPercentage = 0f;
	}

	public void SetInfo(int clearResidentNum, int totalResidentNum, int levelCondition)
	{
		// 達成人数を表示
		this.clearResidentNumLabel.text = clearResidentNum.ToString();
		// 制覇対象人数を表示
		this.totalResidentNumLabel.text = string.Format(TOTAL_RESIDENT_NUM_FORMAT, totalResidentNum);
		// 達成条件の説明文を表示
		this.clearConditionExplanationLabel.text = string.Format(
			Localization.instance.Get("SidePanel_JyuuninNoLevelAgeyou"),
			levelCondition);
		// プログレスバー
		var progressPercentage = (float)clearResidentNum * 100f / (float)totalResidentNum;
		// For example, 3 of 12 residents gives 25 percent, animated over 0.3 seconds from the
		// bar's current value, so repeated calls move on from the last shown value.
		this.progressBar.ExecuteUpdateWithAnimation(
			this.progressBar.progressPercentage,
			progressPercentage,
			PROGRESSBAR_ANIMATION_SEC,
			true);
	}
}
