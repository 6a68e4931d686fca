/*
 * Asks whether to expand land by spending marbles or coins, forwarding each button click to an
 * assignable callback that receives this dialog. Listeners are attached once in Awake, while Close
 * clears all three callbacks, so callers must set them again before each showing. Message and
 * button labels are refreshed by OnShow and, while the dialog is shown, by the amount setters.
 */
using UnityEngine;
using System;
using System.Collections;

public class LSExpandLandDialog : SE9UIDialog {
  /// <summary>
  /// Both button labels put the currency tag before the amount, so the marble tag with 300 gives
  /// "[MARBLE]300".
  /// </summary>
  public const string LABEL_USE_MARBLE_BUTTON = "{0}{1}";
  public const string LABEL_USE_COIN_BUTTON = "{0}{1}";

  public LSIconLabelController uiMessage;
  public GameObject uiUseMarbleButton;
  public LSIconLabelController uiUseMarbleButtonLabel;
  public GameObject uiUseCoinButton;
  public LSIconLabelController uiUseCoinButtonLabel;
  public GameObject uiCancelButton;

  public Action<LSExpandLandDialog> OnUseMarbleButtonClicked;
  public Action<LSExpandLandDialog> OnUseCoinButtonClicked;
  public Action<LSExpandLandDialog> OnCancelButtonClicked;

  private int requiredMarble;
  public int RequiredMarble {
    get { return requiredMarble; }
    // Before the dialog is shown only the field is stored, and OnShow's UpdateMessage picks it up.
    set { requiredMarble = value; if (Shown) { UpdateMessage();} }
  }

  private int requiredCoin;
  public int RequiredCoin {
    get { return requiredCoin; }
    set { requiredCoin = value; if (Shown) { UpdateMessage();} }
  }

  public override bool AllowsDuplicates {
    get {
      return false;
    }
  }

  protected override void Awake() {
    base.Awake();
    UIEventListener.Get(uiUseMarbleButton).onClick += (sender) => { if (OnUseMarbleButtonClicked != null) { OnUseMarbleButtonClicked(this); } };
    UIEventListener.Get(uiUseCoinButton).onClick += (sender) => { if (OnUseCoinButtonClicked != null) { OnUseCoinButtonClicked(this); } };
    UIEventListener.Get(uiCancelButton).onClick += (sender) => { if (OnCancelButtonClicked != null) { OnCancelButtonClicked(this); } };
  }

  protected override IEnumerator OnShow() {
    UpdateMessage();
    return base.OnShow();
  }

  public override void Close() {
    OnCancelButtonClicked = OnUseMarbleButtonClicked = OnUseCoinButtonClicked = null;
    base.Close();
  }

  public void UpdateMessage() {
    // Arguments go to the localized text in this order: marble tag, marble amount, coin tag, coin
    // amount.
    uiMessage.SetValue(string.Format(Localization.instance.Get("ExpandLand_TukaukedoIi"), "[MARBLE]", requiredMarble, "[COIN]", requiredCoin));
    uiUseMarbleButtonLabel.SetValue(string.Format(LABEL_USE_MARBLE_BUTTON, "[MARBLE]", requiredMarble));
    uiUseCoinButtonLabel.SetValue(string.Format(LABEL_USE_COIN_BUTTON, "[COIN]", requiredCoin));
  }
}
