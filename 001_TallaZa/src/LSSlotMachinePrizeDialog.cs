/*
 * Shows slot machine winnings, one dialog per winning symbol, with the prize's icon, its name, and
 * its quantity multiplied by the number of lines that symbol won. OpenMulti sets each dialog's
 * symbol, line count and bet before showing it, and OnShow turns these into the prize display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa;
using TallaZa.SlotMachine;
using UnityEngine;

public class LSSlotMachinePrizeDialog : SE9UIDialog {

  public LSSlotMachinePrizeDialog.UIPrize uiPrize;
  public LSSpriteImage spriteHeart;
  public LSSpriteImage spriteCoin;
  public LSSpriteImage spriteMarble;

  private SlotMachineSymbol wonSymbol;
  private int lineCount;
  private int betCount;

  public static IEnumerator OpenMulti(IEnumerable<BetLine> wonLines, int betCount) {
    // Example: three winning lines, two on one symbol and one on another, open two dialogs with
    // line counts 2 and 1. Before making the next dialog, the loop waits until the current one is
    // opened and no longer stocked, or has been destroyed.
    foreach (var wonLineGroup in wonLines.GroupBy(x => x.WinningSymbol)) {
      var self = SE9UIManager.CreateWindow<LSSlotMachinePrizeDialog>();
      self.wonSymbol = wonLineGroup.Key;
      self.lineCount = wonLineGroup.Count();
      self.betCount = betCount;
      self.Show(false);
      while (self != null && (self.IsStocked || self.State != SE9UIWindowState.Opened)) {
        yield return null;
      }
    }

  }

  /// <summary>
  /// This method has no yield, so its body runs as soon as OnShow is called, and it then returns
  /// the base coroutine.
  /// </summary>
  protected override IEnumerator OnShow() {
    var prize = wonSymbol.GetPrize(betCount);
    ISpriteImage spriteImage = null;
    switch (prize.RewardType) {
    case LSReceivableRewardType.Coin:
      spriteImage = spriteCoin;
      break;
    case LSReceivableRewardType.Heart:
      spriteImage = spriteHeart;
      break;
    case LSReceivableRewardType.Marble:
      spriteImage = spriteMarble;
      break;
    case LSReceivableRewardType.Item:
      var itemReward = (LSReceivableItemReward)prize;
      // An item reward without an item logs a warning and leaves the sprite image null.
      if (itemReward.Item == null) {
        Debug.LogWarningFormat("item is null.");
        break;
      }
      spriteImage = itemReward.Item.Sprite;
      break;
    default:
      Debug.LogFormat("unknown type: {0}", prize.RewardType);
      break;
    }

    ISpriteImageExtension.SetSpriteImage(uiPrize.uiSprite, spriteImage);
    uiPrize.uiName.text = prize.Name;
    uiPrize.uiQuantity.text = (prize.Quantity * lineCount).ToString();

    var uiSpriteScaler = uiPrize.uiSprite.GetComponent<LSUISpriteScaler>();
    uiSpriteScaler.Resize();

    return base.OnShow();
  }

  [Serializable]
  public class UIPrize {

    public GameObject container;
    public UISprite uiSprite;
    public UILabel uiName;
    public UILabel uiQuantity;

    public void SetActive(bool active) {
      container.gameObject.SetActive(active);
    }

  }
}
