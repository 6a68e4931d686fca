/*
 * Relays OnClick and OnTapDetected messages received by its own object to a target object, with
 * each relay turned on by its own flag.
 */
using UnityEngine;

/// <summary>
/// OnClickを別のUIに転送するためのクラス。
/// </summary>
public class LSForwardTapEvent : MonoBehaviour {
    /// <summary>
    /// イベントの実行対象にするゲームオブジェクト。
    /// </summary>
    public GameObject target = null;
    
    /// <summary>
    /// このゲームオブジェクトに設定されたOnClickイベントが発生した場合にtargetに対しOnClickをsendMessageするか。
    /// </summary>
    public bool       onClick = false;

    /// <summary>
    /// OnTapDetectedイベントが発生した場合にsendMessageするか
    /// </summary>
    public bool       onTapDetected = false;

    /// <summary>
    /// OnClickを転送する。
    /// </summary>
    private void OnClick()
    {
        if( this.onClick && this.target != null)
        {
            // DontRequireReceiver keeps SendMessage from logging an error when the target has no
            // matching method.
            this.target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Private is enough because Unity finds these methods by name when the messages arrive.
    /// </summary>
    private void OnTapDetected()
    {
        if( this.onTapDetected && this.target != null)
        {
            this.target.SendMessage ("OnTapDetected", SendMessageOptions.DontRequireReceiver);
        }
    }
}
