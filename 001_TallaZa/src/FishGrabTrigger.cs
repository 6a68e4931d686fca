/*
 * Runs once. It builds a child named Detector at this object's position, shifted by offsetPosition
 * x and y, and gives it a trigger sphere of radius, a kinematic rigidbody, the oTag tag and the
 * oLayer layer. It then removes this component; the debug sphere is added only in the editor.
 */
using UnityEngine;

// HACK this class used to create a dynamically object to handle local position in ss sprite
public class FishGrabTrigger : MonoBehaviour {
  public Vector3 offsetPosition;
  public float radius = 0.1f; // radius for grab
  public string oTag = "Fish";
  public string oLayer = "Water";

  void Start () {
    var o = new GameObject("Detector");
    o.transform.position = transform.position;
    o.transform.parent = transform;

    var p = o.transform.position;
    p.x += offsetPosition.x;
    p.y += offsetPosition.y;
    o.transform.position = p;

    HelperGizmos helper;
    if (Application.isEditor) {
      helper = o.AddComponent<HelperGizmos>();
      helper.color = new Vector4(0F, 0F, 1F, 0.4F);
      helper.radius = radius;
    }

    var trigger = o.AddComponent<SphereCollider>();
    trigger.isTrigger = true;
    trigger.radius = radius;
    
    // Kinematic so the trigger follows its parent instead of being moved by physics.
    var rb = o.AddComponent<Rigidbody>();
    rb.isKinematic = true;
    rb.useGravity = false;

    o.tag = oTag;
    o.layer = LayerMask.NameToLayer(oLayer);

    DestroyObject(this);
  }
}
