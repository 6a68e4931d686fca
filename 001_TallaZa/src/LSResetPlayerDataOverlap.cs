/*
 * Confirmation dialog with title, message, OK and Cancel buttons. It exposes events for either
 * outcome. OK raises OnOk without closing. Any close without a prior OK, including the Cancel
 * button, raises OnCancel. Reset clears the handlers and the OK flag so the window can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EVVEVEX;

public class LSResetPlayerDataOverlap : SE9UIOverlap {
	#region UI components
	
	public SE9UIGrid uiButtons;
	public UISysFontLabel uiTitle;
	public UISysFontLabel uiMessage;
	public GameObject uiOkButton;
	public GameObject uiCancelButton;
	
	#endregion
	
	#region members
	private bool okButtonClicked;
	
	#endregion
	
	#region events
	public event Action<LSResetPlayerDataOverlap> OnOk;
	
	public event Action<LSResetPlayerDataOverlap> OnCancel;
	
	#endregion
	
	#region methods

	/// <summary>
	/// Creates the window and sets its text. When asked to interrupt and other windows are already
	/// shown, it hands the window to InterruptStockWindow instead of showing it directly.
	/// </summary>
	public static LSResetPlayerDataOverlap Open(string title, string message, bool interruptWindowsQueue = false)
	{
		LSResetPlayerDataOverlap window = SE9UIManager.CreateWindow<LSResetPlayerDataOverlap>(string.Empty);
		window.SetMessage(title, message);

		if (interruptWindowsQueue && SE9UIManager.AreAnyWindowsShown)
		{
			SE9UIManager.InterruptStockWindow(window);
		}
		else
		{
			window.Show(false);
		}
		
		return window;
	}
	
	public void SetMessage(string title, string message)
	{
		this.uiTitle.Text = title;
		this.uiMessage.Text = message;
	}
	
	protected override void Awake()
	{
		// OK only records the click and raises OnOk; closing is left to the handler. The recorded
		// flag stops Close from also raising OnCancel.
		UIEventListener.Get(uiOkButton).onClick += delegate(GameObject _)
		{
			this.okButtonClicked = true;
			if (this.OnOk != null)
			{
				this.OnOk(this);
			}
		};

		UIEventListener.Get(uiCancelButton).onClick += delegate(GameObject _)
		{
			Close();
		};
	}
	
	/// <summary>
	/// Hiding Cancel leaves one button, so the grid is flagged to reposition its buttons.
	/// </summary>
	public void SetCancelButtonActive(bool active)
	{
		uiCancelButton.SetActive(active);
		UpdateButtonsPosition();
	}

	protected override IEnumerator OnShow()
	{
		UpdateButtonsPosition();

		// ボタンのサイズの変化を反映させる
		UIPanel panel = this.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Refresh();
		}

		return base.OnShow();
	}
	
	public override void Close()
	{
		if (!this.okButtonClicked && this.OnCancel != null)
		{
			this.OnCancel(this);
		}
		
		base.Close();
	}

	public override void Reset()
	{
		// Both events are cleared, so a reused window does not raise the handlers of its earlier uses.
		this.OnOk = null;
		this.OnCancel = null;
		this.okButtonClicked = false;

		base.Reset();
	}
	
	void UpdateButtonsPosition()
	{
		// 横並び２個前提
		this.uiButtons.repositionNow = true;
	}
	#endregion
}
