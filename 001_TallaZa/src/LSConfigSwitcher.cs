/*
 * Picks which LSConfiguration from configs is active and keeps the chosen index in PlayerPrefs so
 * it lasts across restarts. Awake hands the current config to LSGameManager. When more than one
 * config exists, one on-screen button cycles a pending choice and a second button stores that
 * choice and resets the game.
 */
using UnityEngine;

public class LSConfigSwitcher : SE9Singleton<LSConfigSwitcher>
{
	public LSConfiguration[] configs;

	private int guiSelectedIdx;

	private string CONFIG_INDEX_KEY = "LSConfigSwitcher.ConfigIndex";

	public int CurrentConfigIndex
	{
		get
		{
			// A stored index outside the array is clamped to its last slot; for example, 5 with
			// three configs gives 2.
			return Mathf.Clamp(PlayerPrefs.GetInt(this.CONFIG_INDEX_KEY, 0), 0, this.configs.Length - 1);
		}
		set
		{
			PlayerPrefs.SetInt(this.CONFIG_INDEX_KEY, value);
			Debug.Log("Restart game to apply config switch.");
		}
	}

	public LSConfiguration CurrentConfig
	{
		get
		{
			if (this.configs == null || this.configs.Length == 0)
			{
				return null;
			}
			return this.configs[this.CurrentConfigIndex];
		}
	}

	protected override void Awake()
	{
		base.Awake();
		LSGameManager instance = LSGameManager.Instance;
		if (instance != null)
		{
			instance.config = this.CurrentConfig;
		}
		this.guiSelectedIdx = this.CurrentConfigIndex;
		// Disabling the component stops OnGUI, so the buttons appear only when there is more than
		// one config.
		if (this.configs.Length <= 1)
		{
			base.enabled = false;
			return;
		}
	}

	private void OnGUI()
	{
		int width = Screen.width;
		int height = Screen.height;
		int buttonWidth = (int)(width * 0.13f);
		int buttonHeight = (int)(height * 0.05f);
		LSConfiguration config = this.configs[this.guiSelectedIdx];
		if (GUI.Button(new Rect(width - 400, 0f, buttonWidth, buttonHeight), config.name))
		{
			// Mathf.Repeat wraps the index, so with three configs a press on index 2 goes back to
			// 0.
			this.guiSelectedIdx = (int)Mathf.Repeat(this.guiSelectedIdx + 1, this.configs.Length);
		}
		// The Switch! button is drawn only while the pending choice differs from the stored index.
		if (this.guiSelectedIdx != this.CurrentConfigIndex && GUI.Button(new Rect(width - 400 + buttonWidth, 0f, buttonWidth, buttonHeight), "Switch!"))
		{
			this.CurrentConfigIndex = this.guiSelectedIdx;
			LSGameManager instance = LSGameManager.Instance;
			instance.ResetGame(true, false, false);
		}
	}
}
