/*
 * List view of stamp rewards, with a helper that glides the draggable camera sideways to a given
 * item. AddItem wraps each StampReward in a settings table under STAMP_REWARD. MoveCameraInFrontOf
 * starts the glide coroutine by name and returns it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ilsdialog_gacha_stamp_charge_miniで見えるリストビューはこいつ
/// </summary>
public class LSGachaStampChargeListView : SE9UIDialogListView
{
    public const string ITEM_SETTINGS_KEY_STAMP_REWARD = "STAMP_REWARD";

    public const string MOVE_CAMERA_SETTINGS_KEY_TRANSFORM = "transform";

    public LSGachaStampChargeListView()
    {
    }

    public LSGachaStampChargeListDialog ParentDialog { get; set; }

    protected override void Start()
    {
        base.Start();
        // ParentDialog must be assigned before Start, otherwise an error is logged.
        if (ParentDialog == null) {
            SE9Logger.LogError("ParentDialog not set!!");
            return;
        }
    }

    public SE9UIListViewItem AddItem(StampReward stampReward, bool autoReposition)
    {
        Hashtable hash;
        hash = new Hashtable();
        hash[ITEM_SETTINGS_KEY_STAMP_REWARD] = stampReward;
        return AddItem(hash, autoReposition);
    }

    public Coroutine MoveCameraInFrontOf(Transform trans) {
        Hashtable settings = new Hashtable();
        settings.Add(MOVE_CAMERA_SETTINGS_KEY_TRANSFORM, trans);
        return StartCoroutine("_MoveCameraInFrontOf", settings);
    }
    private IEnumerator _MoveCameraInFrontOf(Hashtable setting) {
        var dCamera = GetDraggableLayer().GetDraggableCamera().transform;
        var velocity = 0.0f;
        // Starts at infinity so the loop can't end before the first step.
        float delta = float.PositiveInfinity;
        var trans = (Transform)(setting[MOVE_CAMERA_SETTINGS_KEY_TRANSFORM]);

        float timeCount = 0.0f;
        // Each frame damps local x toward the target's local x with 0.1 s smoothing. It stops once
        // a frame moves the camera by zero in world x, or after more than one second in total.
        while (true) {
            if (delta == 0.0f) {
                break;
            }
            if (timeCount > 1) {
                break;
            }
            var oldX = dCamera.position.x;
            var xPosition = Mathf.SmoothDamp(dCamera.localPosition.x, trans.localPosition.x, ref velocity, 0.1f);
            var newLocalPos = new Vector3(xPosition, dCamera.localPosition.y, dCamera.localPosition.z);
            dCamera.localPosition = newLocalPos;

            var newX = dCamera.position.x;
            delta = Mathf.Abs(newX - oldX);
            timeCount += Time.deltaTime;
            yield return null;
        }
    }
}
