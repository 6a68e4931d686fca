/*
 * A trigger that stops any rigidbody entering it and deactivates the entering collider's game
 * object.
 */
using UnityEngine;

public class CharacterStopper : MonoBehaviour
{
	private void OnTriggerEnter(Collider obj)
	{
		if (obj.rigidbody != null)
		{
			obj.rigidbody.useGravity = false;
			obj.rigidbody.velocity = Vector3.zero;
			obj.rigidbody.angularVelocity = Vector3.zero;
		}
		obj.gameObject.SetActive(false);
	}

}
