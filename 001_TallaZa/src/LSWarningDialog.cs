/*
 * Shows a warning with a top and a bottom message. CreateAndShow creates the window, fills both
 * texts and shows it, and the close handler closes it.
 */
using System.Collections;

public class LSWarningDialog : SE9UIDialog {
  private LSUILabel mTopMessageLabel;
  private LSUILabel mBottomMessageLabel;

  public static void CreateAndShow(string title, string msg) {
    var window = SE9UIManager.CreateWindow<LSWarningDialog>();
    window.TopMessage = title;
    window.BottomMessage = msg;
    window.Show();
  }

  /// <summary>
  /// Both properties read and write the labels cached in Awake, so they work only after Awake has
  /// run.
  /// </summary>
  public string TopMessage { get { return mTopMessageLabel.text; } set { mTopMessageLabel.text = value; } }
  public string BottomMessage { get { return mBottomMessageLabel.text; } set { mBottomMessageLabel.text = value; } }

  protected override void Awake() {
    var t = transform.Find("TopMessage");
    mTopMessageLabel = t.GetComponent<LSUILabel>();
    this.TopMessage = string.Empty;

    t = transform.Find("BottomMessage");
    mBottomMessageLabel = t.GetComponent<LSUILabel>();
    this.BottomMessage = string.Empty;
  }

  protected override IEnumerator OnShow() {
    yield return StartCoroutine(base.OnShow());
  }

  private void Close_Click(UnityEngine.GameObject sender) {
    this.Close();
  }
}
