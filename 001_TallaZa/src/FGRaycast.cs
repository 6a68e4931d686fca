/*
 * On each primary mouse press, casts a ray from the Camera3D camera through the cursor against the
 * chosen layers and reports a river hit or a miss to the fishing manager. Taps are ignored while
 * the manager's SwipePriority is set or the active street has no FishField building. A hit also
 * plays a side-dependent sound and moves the target transform to the hit point plus offsetVector,
 * and the last hit point is drawn as a red gizmo in the scene view.
 */
using UnityEngine;

public class FGRaycast : MonoBehaviour
{
    public LayerMask layer;
    public Transform targetTransform;
    public Vector3 offsetVector;
    public FishGameManager manager;

    Ray ray;
    RaycastHit hit;
    Camera cam3D;
    Vector3 hitPointDebug;

    void Start()
    {
        cam3D = GameObject.FindWithTag("Camera3D").camera;
    }

    void LateUpdate()
    {
        if (cam3D == null)
            return;

        //スワイプで別の処理をしている場合はこのスクリプト使用しない
        if (manager.SwipePriority)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // 釣り場をもってない場合抜ける
            if (LSGameManager.GameContext.ActiveStreet.PlayerBuildings.CountByBuildingId(buildings_id.FishField) == 0)
            {
                return;
            }

            Vector3 pos = Input.mousePosition;
            ray = cam3D.ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer))
            {
                this.hitPointDebug = hit.point;
                if (targetTransform != null)
                {
                    manager.OnTapRiver(hit.point);

                    // 方向を切り替えて釣りできるようになったので
                    // 便宜的に左右で効果音変える
                    if (targetTransform.localPosition.x > 900.0f)
                    {
                        SoundManager.Instance.PlaySe(SoundManager.SeType.se32);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySe(SoundManager.SeType.se33);
                    }
                    targetTransform.position = hit.point + offsetVector;
                }
            }
            else
            {
                this.manager.OnTapOutOfRiver();
            }
        }
    }

    #region ON_SCENE_VIEW
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(this.hitPointDebug, 0.05f);
    }
    #endregion
}
