/*
 * Spawns copies of every prefab in the list under a parent when the component awakes, one at a
 * time. A coroutine instantiates each prefab, renames it, reparents it, optionally resets its
 * scale and local position, and then waits instantiateTime seconds before the next one.
 */
using UnityEngine;
using System.Collections;

public class PrefabContainer : MonoBehaviour
{
    public GameObject[] prefabs;

    public GameObject parentGameObject;

    public float instantiateTime;
    public bool resetScale = true;
    public bool resetPosition = true;
    public Vector3 position = Vector3.zero;


    void Awake()
    {
        // The coroutine is started by its method name as a string, so renaming
        // CreateInstanceInScene breaks this call without a compile error.
        StartCoroutine("CreateInstanceInScene");
    }

    private IEnumerator CreateInstanceInScene()
    {
        if (parentGameObject == null)
        {
            parentGameObject = this.gameObject;
        }

        foreach (GameObject p in prefabs)
        {            
            GameObject instance = Instantiate(p) as GameObject;
            // Reusing the prefab's name drops the "(Clone)" suffix that Unity adds to instantiated
            // copies.
            instance.name = p.name;
            instance.transform.parent = parentGameObject.transform;

            if (resetScale)
            {
                instance.transform.localScale = Vector3.one;
            }

            if (resetPosition)
            {
                instance.transform.localPosition = position;
            }
            yield return new WaitForSeconds(instantiateTime);
        }
    }
}
