/*
 * Each frame, resizes the attached BoxCollider to the mesh's local bounds and centre, with depth
 * fixed at 1.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(BoxCollider))]
public class SE9ColliderFitterToRenderedMesh : MonoBehaviour
{
    MeshFilter meshFilter;
    BoxCollider collider;

    void Awake() {
        meshFilter = GetComponent<MeshFilter>();
        collider = GetComponent<BoxCollider>();
    }

    void Update() {
        UpdateColliderSize();
    }

    public void UpdateColliderSize() {
        if (collider == null) {
            return;
        }

        var bounds = meshFilter.sharedMesh.bounds;
        var size = bounds.size;

        // Forcing the depth to 1 means a flat mesh with zero z extent still gets a box with
        // volume.
        size.z = 1;
        collider.size = size;
        collider.center = bounds.center;
    }
}
