/*
 * On each left mouse press, casts a ray from the main camera against entityLayer and sends
 * OnTapDetected to the collider hit. Only when no entity is hit does it cast from the StaticUI
 * camera against panelLayer, and it dismisses the current panel if that ray misses too. A tap on a
 * panel therefore leaves the panel open, and a tap on an entity never reaches the panel check.
 */
using UnityEngine;

public class Raycaster : MonoBehaviour 
{
	private const string PANEL_MESSAGE = "OnTapDetected";
	
	public LayerMask entityLayer;
	public LayerMask panelLayer;
	private Camera mainCamera;
	private Camera panelCamera;

	// Use this for initialization
	void Start() 
	{
		mainCamera = Camera.main;
		
		panelCamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("StaticUI")).camera;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (Input.GetMouseButtonDown(0))
		{
			Ray entityRay = mainCamera.ScreenPointToRay(Input.mousePosition);
			Ray panelRay = panelCamera.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hitInfo;
			
			if (Physics.Raycast(entityRay, out hitInfo, Mathf.Infinity, entityLayer))
			{
				hitInfo.collider.SendMessage(PANEL_MESSAGE, SendMessageOptions.DontRequireReceiver);
			}
			
			//If the raycast has no intercept with the panel
			else if (!Physics.Raycast(panelRay, out hitInfo, Mathf.Infinity, panelLayer))
			{
				LSPanelController.Instance.DismissCurrent();
			}
			
			Debug.DrawRay(entityRay.origin, entityRay.direction * 100F, Color.red, 0.2F, true);
			Debug.DrawRay(panelRay.origin, panelRay.direction * 100F, Color.green, 0.2F, true);
		}
	}
}
