/*
 * Each frame, a coroutine started from Start moves this object to the x of the object tagged
 * Camera3D, keeping its own y and z; OnDisable stops it.
 */
using UnityEngine;
using System.Collections;

public class ConstrainToCamera : MonoBehaviour
{
    private IEnumerator Start()
    {
        Transform cam3d = GameObject.FindWithTag("Camera3D").transform;
        Transform cachedTransform = transform;
        while (true)
        {
            if (cam3d)
            {
                cachedTransform.position = new Vector3(
                    cam3d.position.x, cachedTransform.position.y, cachedTransform.position.z);
            }
            yield return null;
        }
    }
    void OnDisable()
    {
        this.StopAllCoroutines();
    }
}
