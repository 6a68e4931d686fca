/*
 * A boundary collider of the water. Anything colliding with it is sent OnZoneCollision with this
 * zone's id; Fish reverses at the sides and runs a short tilt correction at top and bottom.
 * Objects without the handler are ignored.
 */
using UnityEngine;

public class WaterZone : MonoBehaviour {
  private const string MSG = "OnZoneCollision";

  public enum ZoneId {
    Up,
    Down,
    Left,
    Right
  }

  public ZoneId zone;
  void OnCollisionEnter(Collision info) {
    info.collider.SendMessage(MSG, zone, SendMessageOptions.DontRequireReceiver);
  }
}
