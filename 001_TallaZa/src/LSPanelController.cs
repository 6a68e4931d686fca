/*
 * Keeps a lazily found or created single instance that maps panel ids to panels and re-raises each
 * registered LSPanel's open and close events as its own. GetPanelWithId hides the previous current
 * panel and makes the found one current without showing it. Callers such as LSPanelEvent show it
 * afterwards, and DismissCurrent hides and clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LSPanelController : MonoBehaviour
{
	/// <summary>
	/// In seconds. LSPanelEvent compares Time.time minus LastBuildingUtilityPanelOpenedAt with this
	/// value to decide whether the utility panel still replaces a building's own panel.
	/// </summary>
	public const float MAX_UTILITY_PANEL_ENABLED_TIME = 65.0f;
	
	private Dictionary<string, TallaZaInterface.IPanel> panelCollection = new Dictionary<string, TallaZaInterface.IPanel>();
	private static LSPanelController instance;
	private TallaZaInterface.IPanel currentPanelInUse;
	
	public event System.Action<TallaZaInterface.IPanel> OnPanelOpened;

	public event System.Action<TallaZaInterface.IPanel> OnPanelClosed;

	public static LSPanelController Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType(typeof(LSPanelController)) as LSPanelController;
			
			if (instance == null)
			{
				var singleton = new GameObject("LSPanelController");
				instance = singleton.AddComponent<LSPanelController>() as LSPanelController;
			}
			
			return instance;
		}
	}
	
	private void OnApplicationQuit()
	{
		Destroy(instance);
	}
	
	public TallaZaInterface.IPanel CurrentInUse
	{
		get { return currentPanelInUse; }
	}

	public bool IsBuildingUtilityPanelEnabled { get; set; }
	public float LastBuildingUtilityPanelOpenedAt { get; set; }

	public void RegisterPanel(string id, TallaZaInterface.IPanel panel)
	{
		// A second registration under an existing id is ignored, so the first panel keeps the id
		// and only its events are forwarded.
		if (panelCollection.ContainsKey(id) == false)
		{
			panelCollection.Add(id, panel);

			if(panel is LSPanel) {

				var lsPanel = (LSPanel)panel;
				lsPanel.OnPanelOpened += _ => {
					if(OnPanelOpened != null) {
						OnPanelOpened(panel);
					}
				};
				lsPanel.OnPanelClosed += _ => {
					if(OnPanelClosed != null) {
						OnPanelClosed(panel);
					}
				};
			}
		}
	}
	
	/// <summary>
	/// Give the availability of a panel object with the id passed
	/// </summary>
	public TallaZaInterface.IPanel GetPanelWithId(string id)
	{
		TallaZaInterface.IPanel panel;
		if (panelCollection.TryGetValue(id, out panel))
		{
			if (currentPanelInUse != null)
			{
				currentPanelInUse.Hide();
			}
			currentPanelInUse = panel;
			return panel;
		}
		
		return null;
	}
	
	/// <summary>
	/// Hide the current panel visible
	/// </summary>
	public void DismissCurrent()
	{
		if (currentPanelInUse == null)
		{
			return;
		}
		
		var mono = currentPanelInUse as UnityEngine.Object;
		// A destroyed Unity object compares equal to null through Unity's overloaded operator. In
		// that case this returns without hiding anything and leaves currentPanelInUse set.
		if(currentPanelInUse is UnityEngine.Object && mono == (UnityEngine.Object)null)
			return;
		
		TallaZaInterface.IPanel panel = currentPanelInUse;
		panel.Hide();
		currentPanelInUse = null;
	}
	
	private void OnDisable()
	{
		DismissCurrent();
	}
}
