/*
 * Turns touches on this object's collider into messages sent to target, each carrying actionId.
 * functionName1 is sent when a moving or ending touch first hits the collider. functionName2 is
 * sent when every finger has lifted, and functionName3 is sent as well if the finger travelled at
 * least distance along x or along y. Touches are raycast only against the Panel layer through that
 * layer's camera, and nothing is tracked while IsActive is false.
 */
using UnityEngine;
using TallaZa.Data;

public class LSPetActionTouchManager : MonoBehaviour
{

	public GameObject target;
	public string functionName1;
	public string functionName2;
	public string functionName3;
	public float distance = 110f;
	public int actionId;

	private Ray ray;
	private Camera panelCamera;
	private RaycastHit hit;
	private Touch touch;
	private int layerMaskPanel;
	private bool isPressed = false;
	private Vector2 tapPosition1;
	private Vector2 tapPosition2;
	private float distanceX = 0;
	private float distanceY = 0;
	bool isActive = false;
	public bool IsActive
	{
		// Setting IsActive either way also drops any press in progress and its accumulated travel.
		set
		{
			isActive = value;
			isPressed = false;
			distanceX = 0;
			distanceY = 0;
		}
		get
		{
			return isActive;
		}
	}

	void Start ()
	{
		IsActive = false;
		panelCamera = SE9UIManager.GetLayerByName("Panel").camera;
		layerMaskPanel = 1 << LayerMask.NameToLayer("Panel");
	}

	void Update()
	{
		if(IsActive && Input.touchCount > 0) {
			touch = Input.touches[0];
			ray = panelCamera.ScreenPointToRay(touch.position);

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Moved)
			{
				if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, layerMaskPanel))
				{
					if(hit.collider == gameObject.collider)
					{
						if (!isPressed)
						{
							isPressed = true;
							tapPosition1 = touch.position;
							target.SendMessage(functionName1, actionId);
						}
						else
						{
							tapPosition2 = touch.position;

							float tempX = tapPosition1.x - tapPosition2.x;
							// Travel only grows while the touch stays on the collider, adding the
							// absolute change per axis between samples; e.g. moves of 60 and 70 in
							// x sum to 130, which passes the default 110.
							distanceX += tempX < 0 ? -tempX : tempX;

							float tempY = tapPosition1.y - tapPosition2.y;
							distanceY += tempY < 0 ? -tempY : tempY;

							tapPosition1 = tapPosition2;
						}
					}
				}
			}
		}
		if(IsActive && isPressed && Input.touchCount == 0)
		{
			target.SendMessage(functionName2, actionId);
			if(distanceX >= distance || distanceY >= distance) {
				target.SendMessage(functionName3, actionId);
			}

			distanceX = 0;
			distanceY = 0;
			isPressed = false;
		}
	}

}
