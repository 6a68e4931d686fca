using UnityEngine;

public class LSPanelEvent : MonoBehaviour
{
	public PanelType panelType;
	public bool useWithinNGUI = false;
	public bool canEnableBuildingUtilityPanel = false;

	protected LSPanel panel;
	
	public bool isAfterConstructionOrMoveOrReplace = false;

	private void Start() {
			
	}
	
	/// <summary>
	/// Use this method to trigger the correct panel for the people who need it
	/// EX. 1 level of upgrade or 2 to have the production time of an object
	/// </summary>
	private void OnTapDetected()
	{
		if (isAfterConstructionOrMoveOrReplace)
		{
			isAfterConstructionOrMoveOrReplace = false;
		} 
		else
		{
			LSPanelController panelHandler = LSPanelController.Instance;

			var currentPanelType = panelType;
			if(canEnableBuildingUtilityPanel && panelHandler.IsBuildingUtilityPanelEnabled && LSGameManager.IsPlayerScene) {
				// After 65 seconds the utility mode switches itself off and the normal panel type
				// is used.
				if(Time.time - panelHandler.LastBuildingUtilityPanelOpenedAt > LSPanelController.MAX_UTILITY_PANEL_ENABLED_TIME) {
					panelHandler.IsBuildingUtilityPanelEnabled = false;
				} else {
					currentPanelType = PanelType.LSPanelBuildingUtility;
				}
			}

			string id = LSPanelHelper.GetId(currentPanelType);
			if (id == "Error" || id == null)
			{
				OnErrorId();
				return;
			}
			
			panel = (LSPanel)panelHandler.GetPanelWithId(id);
			// This runs before Show, even when no panel was found.
			OptionalFunction();
			if (panel != null)
			{
				panel.Show(gameObject);
			}
			else
			{
				SE9Logger.LogError(string.Format("panel with id '{0}' is not found.", id));
			}
		}

	}
	
	/// <summary>
	/// Get the production time, etc..
	/// </summary>
	public virtual void OptionalFunction() 
	{
	}
	
	private void OnErrorId() 
	{
		string str = string.Format("{0}, this panel cannot get a valid Id"
				,gameObject.name);

		SE9Logger.LogDebug(str);
	}
}
