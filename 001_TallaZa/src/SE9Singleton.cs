/*
 * Gives each component type T one shared instance, which is found in the scene or created on a new
 * GameObject the first time it is asked for. Later copies remove themselves in Awake.
 */
using UnityEngine;

// Behaviour which should only be instantiated once.
public class SE9Singleton<T> : SE9MonoBehaviour where T : SE9MonoBehaviour
{
    public static T Instance
    {
        get
        {
            if (instance == null) {
                instance = FindObjectOfType(typeof(T)) as T;
                if (instance == null) {
                    string className = typeof(T).ToString();
                    var instanceObject = new GameObject(className);
                    instance = instanceObject.AddComponent(typeof(T)) as T;
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // Reading Instance here can pick up this very component when nothing was cached yet. If
        // another copy was cached first, only this component is destroyed, not its GameObject.
        if (Instance != this)
        {
            SE9Logger.LogWarning(string.Format("{0} is already instantiated!", typeof(T)));
            Destroy(this);
            return;
        }
    }

    void OnApplicationQuit()
    {
        Destroy(instance);
    }

    private static T instance;
}
