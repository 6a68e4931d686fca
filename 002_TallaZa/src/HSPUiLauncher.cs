/*
 * Wraps the native UI-launch calls behind a lazily created singleton. Each method logs and
 * forwards to a static HSPUnityPluginController entry point. It passes an HSPUiUri as its integer
 * handle and wraps returned handles in new HSPUiUri objects.
 */
using UnityEngine;

public class HSPUiLauncher
{
	public interface HSPUiEventListener
	{
		void OnShow();

		void OnHide();

		void OnClose();
	}

	private static HSPUiLauncher sInstance = null;

	public static HSPUiLauncher GetInstance()
	{
		if (HSPUiLauncher.sInstance == null)
		{
			HSPUiLauncher.sInstance = new HSPUiLauncher();
		}
		return HSPUiLauncher.sInstance;
	}

	public bool Launch(HSPUiUri uiUri)
	{
		HSPUnityPlugin.Log("[HSPUiLauncher] Launch : " + uiUri);
		// A null URI yields false without reaching native code; otherwise the native result is
		// returned.
		return !(uiUri == null) && HSPUnityPluginController.hsp_uiLauncher_launch(uiUri.mUiUriNum);
	}

	public HSPUiUri GetCurrentView()
	{
		HSPUnityPlugin.Log("[HSPUiLauncher] GetCurrentView");
		return new HSPUiUri(HSPUnityPluginController.hsp_uiLauncher_getCurrentView());
	}

	public void CloseAllView()
	{
		HSPUnityPlugin.Log("[HSPUiLauncher] CloseAllView");
		HSPUnityPluginController.hsp_uiLauncher_closeAllView();
	}

	public bool IsShow()
	{
		HSPUnityPlugin.Log("[HSPUiLauncher] IsShow");
		return HSPUnityPluginController.hsp_uiLauncher_isShow();
	}

	public void addUiEventListener(HSPUiLauncher.HSPUiEventListener listener)
	{
		HSPUnityPlugin.Log("[HSPUiLauncher] addUiEventListener");
		// Listeners go into a static collection on the controller that every caller shares.
		HSPUnityPluginController.sUiEventListnerSet.Add(listener);
	}
}
