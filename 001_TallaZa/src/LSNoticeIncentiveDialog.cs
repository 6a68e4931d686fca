/*
 * Shows a notice incentive through the reward acquisition dialog, casting its type and quantity; a
 * null incentive is only logged.
 */
using UnityEngine;

using EVVEVEX;
using TallaZa.Data;

public class LSNoticeIncentiveDialog : LSRewardAcquisitionDialog {
	public static void Open(NoticeIncentive incentive) {
		if (incentive == null) {
			Debug.LogWarning("incentive is null.");
			return;
		}

		// The incentive type is converted through its integer value, so it relies on both enums
		// sharing the same numeric values.
		Open<LSNoticeIncentiveDialog>(
			(LSRewardAcquisitionDialogRewardType)(int)incentive.IncentiveType,
			(int)incentive.IncentiveQuantity
			);
	}
}
