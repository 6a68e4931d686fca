/// <summary>
/// Dialog whose Update override is empty, so base Update never runs.
/// </summary>
public class LSTestDialog : SE9UIDialog {

  private void Start() {
  }

  protected override void Update() {
  }
}
