/*
 * Animates a mesh as a wave. Start snapshots the original vertices. Every frame, each vertex above
 * yLocalSpaceLimit is shifted by a sine of time, its position and the speed, frequency and
 * amplitude fields, while the rest stay at their original place.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class VertexWave : MonoBehaviour {
  public float yLocalSpaceLimit;

  private Mesh mesh;
  private Vector3[] baseHeight;

  public float speed = 1f;
  public float amplitude = 0.05f;
  public float frequency = 4f;

  void Start() {
    // MeshFilter.mesh gives this renderer its own mesh instance, so other objects sharing the
    // asset are not rewritten.
    mesh = GetComponent<MeshFilter>().mesh;
    if (baseHeight == null) {
      baseHeight = mesh.vertices;
    }
  }

  void Update() {
    var max = baseHeight.Length;
    var newVerticies = new Vector3[max];

    for (int i = 0; i < max; i++) {
      var v = baseHeight[i];

      if (v.y > yLocalSpaceLimit) {
        // Summing the coordinates gives each vertex its own phase, so the surface ripples instead
        // of moving as one. The offset stays within ±amplitude of the base height.
        var offset = baseHeight[i].x + baseHeight[i].y + baseHeight[i].z;
        v.y += Mathf.Sin((Time.time * speed + offset) * frequency) * amplitude;
      } else {
        v = baseHeight[i];
      }
      newVerticies[i] = v;
    }

    mesh.vertices = newVerticies;
  }
}
