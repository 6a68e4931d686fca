/// <summary>
/// Pulls the dragged camera back inside its bounds, zeroing the offset on any axis whose drag scale
/// is 0. It moves at once or by a world-space spring of strength 13 that ignores time scale, and
/// returns whether it moved.
/// </summary>
public class LSUIDraggableCamera : UIDraggableCamera
{
  public override bool ConstrainToBounds(bool immediate) {
    if(mTrans != null && rootForBounds != null) {
      var constrainOffset = CalculateConstrainOffset();
      if (scale.x == 0f) {
        constrainOffset = new UnityEngine.Vector3(0f, constrainOffset.y, constrainOffset.z);
      }
      if (scale.y == 0f) {
        constrainOffset = new UnityEngine.Vector3(constrainOffset.x, 0f, constrainOffset.z);
      }
      if (constrainOffset.magnitude > 0f) {
        if (immediate) {
          mTrans.position -= constrainOffset;
        } else {
          var spring = SpringPosition.Begin(gameObject, mTrans.position - constrainOffset, 13f);
          spring.ignoreTimeScale = true;
          spring.worldSpace = true;
        }
        return true;
      }
    }
    return false;
  }
}
