using UnityEngine;

/// <summary>
/// Tells when its object moves: onMoved gets the object and how far it moved since the last
/// frame (checked after every frame's updates).
/// </summary>
public class SE9MoveEventListener : MonoBehaviour
{
	public delegate void MoveDelegate(GameObject sender, Vector3 delta);

	public event MoveDelegate onMoved;

	private Vector3 lastPosition;

	/// <summary>The listener on the object, added when it has none.</summary>
	public static SE9MoveEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<SE9MoveEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<SE9MoveEventListener>();
			listener.lastPosition = go.transform.position;
		}
		return listener;
	}

	private void LateUpdate()
	{
		var position = this.transform.position;
		if (position != this.lastPosition)
		{
			var delta = position - this.lastPosition;
			this.lastPosition = position;
			if (this.onMoved != null)
			{
				this.onMoved(this.gameObject, delta);
			}
		}
	}
}
