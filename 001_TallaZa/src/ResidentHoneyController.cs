using UnityEngine;

/// <summary>
/// Hides the honey sprite on the resident's head whenever the resident's in-house status changes,
/// in either direction.
/// </summary>
public class ResidentHoneyController : MonoBehaviour
{
	[SerializeField]
	private UISprite honeyOnHead;

	private void Start()
	{
		CharacterMoveControllerBase component = GetComponent<CharacterMoveControllerBase>();
		component.InHouseStatusChanged += delegate
		{
			((Behaviour)honeyOnHead).enabled = false;
		};
	}
}
