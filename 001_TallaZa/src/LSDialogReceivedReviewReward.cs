/*
 * Grants the player's review reward each time this overlay closes, then closes normally.
 */
using UnityEngine;

public class LSDialogReceivedReviewReward : SE9UIOverlap {

  public override void Close() {
    Player player = LSGameManager.GameContext.Player;
    player.AcquireReviewReward();
    base.Close();
  }
}
