/*
 * Forwards the trigger-enter, tap and click callbacks this object receives to the sendMessageTo
 * object under the same method names. If no target is set, or the target has no receiver, nothing
 * happens.
 */
using UnityEngine;

public class CharacterCollider : MonoBehaviour
{
	/// <summary>
	/// Message send to GameObject.
	/// </summary>
	public GameObject sendMessageTo;
	
	/// <summary>
	/// For PC.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		if(sendMessageTo != null) 
		sendMessageTo.SendMessage("OnTriggerEnter", collider, SendMessageOptions.DontRequireReceiver);
	}

	void OnTapDetected(TapGesture gesture)
	{
		if(sendMessageTo != null)
		sendMessageTo.SendMessage("OnTapDetected", gesture, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		if(sendMessageTo != null)
		sendMessageTo.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
	}
}
