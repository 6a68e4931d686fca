/// <summary>
/// Drag panel whose Update override is empty, so base Update never runs.
/// </summary>
public class LSTestDragPanel : SE9UIDragPanel
{
  private void Start() {
  }

  protected override void Update() {
  }
}
