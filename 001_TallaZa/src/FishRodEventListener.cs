/*
 * Moves a chain segment's hinge spring target: -3 by default when the rod is in water, 0 when out.
 */
using UnityEngine;

public class FishRodEventListener : MonoBehaviour {
  public float targetPositionOutWater = 0f;
  public float targetPositionInWater = -3f;

  private void OnTargetPosition(bool hasEntered) {
    var f = !hasEntered ? targetPositionOutWater : targetPositionInWater;
    // JointSpring is a struct, so it is copied, changed and written back.
    var spring = hingeJoint.spring;
    spring.targetPosition = f;
    hingeJoint.spring = spring;
  }
}
