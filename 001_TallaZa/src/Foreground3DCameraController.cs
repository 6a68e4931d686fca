/*
 * Registers itself as the shared Instance in Awake; once Initialize caches the main 3D camera's
 * transform, LateUpdate copies only its position, leaving rotation untouched.
 */
using UnityEngine;

/// <summary>
/// 控制前景 3D 相机：在 LateUpdate 时将自身位置同步到主 3D 相机
/// </summary>
public class Foreground3DCameraController : MonoBehaviour
{
    public static Foreground3DCameraController Instance
    {
        get;
        private set;
    }

    private Transform uiroot3dCamera = null;
    private void Awake()
    {
        Instance = this;
    }

	public void Initialize()
	{
		uiroot3dCamera =LSGameManager.Instance.main3dCamera.transform;
	}

    private void LateUpdate()
    {
        // Null until Initialize runs, so nothing moves before then.
        if (uiroot3dCamera != null)
        {
            transform.position = uiroot3dCamera.position;
        }
    }
}
