/*
 * Shows a title and message with optional OK and close callbacks; the layer order captured in
 * Awake is put back on every Close, which undoes any change made to it while the dialog was open.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

// 汎用的なエラー表示ダイアログ。
public class LSErrorDialog : SE9UIDialog
{
  public LSUILabel titleLabel;
  public LSUILabel messageLabel;
  public System.Action OnOkClick;
  public System.Action OnCloseClick;
  private int originalLayerOrder;

  protected override void Awake()
  {
    base.Awake();
    originalLayerOrder = this.GetLayer().order;
  }

  protected override IEnumerator OnShow()
  {
    yield return StartCoroutine(base.OnShow());
  }

  public void SetTitle(string title)
  {
    titleLabel.text = title;
  }

  public void SetMessage(string message)
  {
    messageLabel.text = message;
  }

  private void Ok_Click(GameObject sender)
  {
    Close();
    // Close runs before the callback; once a callback has run, both callbacks are cleared so a
    // reused dialog doesn't fire old handlers.
    if (this.OnOkClick != null) { OnOkClick (); CallbackReset (); }
  }

  private void Close_Click(GameObject sender)
  {
    Close();
    if (this.OnCloseClick != null) { OnCloseClick(); CallbackReset(); }
  }

  private void CallbackReset()
  {
    OnOkClick = null;
    OnCloseClick = null;
  }

  public override void Close()
  {
    GetLayer().order = originalLayerOrder;
    base.Close();
  }
}
