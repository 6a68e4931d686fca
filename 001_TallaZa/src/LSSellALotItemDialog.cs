/*
 * Offers to sell 5, 10, 50, 100 or all of one player item, and enables only the fixed-count
 * buttons the stock can cover. SetDialog must run first, because every click handler closes the
 * dialog and then sells the stored item through the item panel's confirm-and-sell step.
 */
using System.Collections;
using UnityEngine;

public class LSSellALotItemDialog : SE9UIDialog {

  private const string ACTIVE_BUTTON_SPRITE = "btn_orange";
  private const string DEACTIVE_BUTTON_SPRITE = "btn_orange_on";

  public UISprite[] sellButtons;
  public BoxCollider[] sellButtonColiders;

  private PlayerItem playerItem;
  /// <summary>
  /// SetDialog indexes this array, sellButtons and sellButtonColiders by the same i. sellButtons
  /// must not be longer than this array, and sellButtonColiders must not be shorter than
  /// sellButtons.
  /// </summary>
  private int[] sellNums = new int[]{5, 10, 50, 100};

  protected override IEnumerator OnShow() {

    yield return StartCoroutine(base.OnShow());
  }

  public void SetDialog(PlayerItem item) {
    playerItem = item;

    for (var i = 0; i < sellButtons.Length; i++) {
      // Example: a Quantity of 30 enables the 5 and 10 buttons, and switches the 50 and 100
      // buttons to "btn_orange_on" with their colliders off.
      if (playerItem.Quantity < sellNums[i]) {
        ButtonActiveSwitching(sellButtons[i], sellButtonColiders[i], false);        
      } else {
        ButtonActiveSwitching(sellButtons[i], sellButtonColiders[i], true);
      }
    }
  }

  public void ButtonActiveSwitching(UISprite sprite, BoxCollider colider, bool active) {
    if (active) {
      sprite.spriteName = ACTIVE_BUTTON_SPRITE;
    } else {
      sprite.spriteName = DEACTIVE_BUTTON_SPRITE;
    }
    colider.enabled = active;
  }

  private void Sell5ButtonOnClicked() {
    Close();
    LSPanelItems.Instance.ConfirmAndSell(playerItem, 5);
  }

  private void Sell10ButtonOnClicked() {
    Close();
    LSPanelItems.Instance.ConfirmAndSell(playerItem, 10);
  }

  private void Sell50ButtonOnClicked() {
    Close();
    LSPanelItems.Instance.ConfirmAndSell(playerItem, 50);
  }

  private void Sell100ButtonOnClicked() {
    Close();
    LSPanelItems.Instance.ConfirmAndSell(playerItem, 100);
  }

  private void SellAllButtonOnClicked() {
    Close();
    LSPanelItems.Instance.ConfirmAndSell(playerItem, playerItem.Quantity);
  }
}
