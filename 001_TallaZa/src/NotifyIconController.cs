/*
 * Handles the left and right notify icon clicks by moving the camera to the nearest off-screen
 * target on that side. Left picks the left target with the largest local x and right picks the
 * right target with the smallest, since these sit closest to the camera. Empty lists return early,
 * and the move runs as a coroutine on this component.
 */
using System.Linq;
using UnityEngine;

public class NotifyIconController : MonoBehaviour
{
    private void OnLeftIconClick()
    {
        var manager = NotifyIconManager.Instance;
        if (manager == null || manager.LeftTargets.Count == 0) return;
        
        var t = manager.LeftTargets.OrderBy(w => w.transform.localPosition.x).LastOrDefault().transform;
        if (t != null)
        {
            StartCoroutine(manager.MoveCamera(t));            
        }
    }

    private void OnRightIconClick()
    {
        var manager = NotifyIconManager.Instance;
        if (manager == null || manager.RightTargets.Count == 0) return;

        var t = manager.RightTargets.OrderBy(w => w.transform.localPosition.x).FirstOrDefault().transform;
        if (t != null)
        {
            StartCoroutine(manager.MoveCamera(t));
        }
    }
}
