/*
 * Editor debug drawing: a sphere in color and radius, plus green up, red right and blue forward
 * rays three radii long. FishDetector turns it red on detection.
 */
using UnityEngine;

public class HelperGizmos : MonoBehaviour {
  public float radius = 1f;
  public Color color = Color.red;

  private void OnDrawGizmos() {
    Gizmos.color = color;
    Gizmos.DrawSphere(transform.position, radius);
    Gizmos.color = Color.green;
    Gizmos.DrawRay(transform.position, transform.up * radius * 3);
    Gizmos.color = Color.red;
    Gizmos.DrawRay(transform.position, transform.right * radius * 3);
    Gizmos.color = Color.blue;
    Gizmos.DrawRay(transform.position, transform.forward * radius * 3);
  }
}
