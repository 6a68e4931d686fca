/// <summary>
/// Asks native code for a UI URI handle for an action; -1 becomes null, and any other handle
/// becomes an HSPUiUri.
/// </summary>
public class HSPUiFactory
{
	public HSPUiFactory()
	{
	}

	public static HSPUiUri GetUiUri(string action)
	{
		HSPUnityPlugin.Log(string.Concat("[HSPUiFactory] GetUiUri : ", action));
		int uiUriHandle = HSPUnityPluginController.hsp_uiFactory_getUiUri(action);
		if (uiUriHandle == -1)
		{
			return null;
		}
		HSPUiUri pUiUri = new HSPUiUri(uiUriHandle);
		return pUiUri;
	}
}
