/*
 * Shows short messages in a top panel, one at a time, from a static queue. EnqueueMessage adds a
 * message and calls ProcessQueue. ProcessQueue creates a panel only while the game is Playing and
 * no such panel is shown. Each panel closes itself after its lifetime, and Close calls
 * ProcessQueue again, which chains through the queue. A static listener empties the queue whenever
 * the game state changes to anything other than Playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LSPanelTopMessage : SE9UIOverlap {
	const string INVOKE_NAME_CLOSE = "Close";

	#region members
	
	/// <summary>
	/// Shared by every panel instance and by the static methods; it holds messages waiting for the
	/// current panel to close.
	/// </summary>
	static Queue<MessageEntry> messageQueue = new Queue<MessageEntry>();
	static Action<LSGameState> stateChangedListener;

	[SerializeField] LSIconLabelController LSUILabel;

	#endregion

	#region properties
	
	/// <summary>
	/// Seconds before the panel closes itself. A value of zero or less disables the automatic
	/// close.
	/// </summary>
	public float LifeTimeSeconds { get; set; }
	
	#endregion

	#region implements SE9UIOverlap
	
	protected override IEnumerator OnShow()
	{
		yield return StartCoroutine(base.OnShow());

		if (this.LifeTimeSeconds > 0f)
		{
			Invoke(INVOKE_NAME_CLOSE, LifeTimeSeconds);
		}
	}
	
	public override void Close()
	{
		base.Close(false, false);
		// The pending timed close is cancelled and the lifetime cleared, so a reused panel does
		// not carry over the old timer.
		CancelInvoke(INVOKE_NAME_CLOSE);
		LifeTimeSeconds = 0f;
		
		// Showing the next queued message here is what moves the queue along after each panel
		// closes.
		LSPanelTopMessage.ProcessQueue();
	}
	
	#endregion
	
	#region methods
	
	/// <summary>
	/// Runs once per type load and subscribes the listener for the life of the process.
	/// </summary>
	static LSPanelTopMessage()
	{
		if (stateChangedListener == null)
		{
			// NOTE: ゲーム開始直後にプレイヤーに見せるに不自然なタイミングでメッセージが表示されないように
			stateChangedListener = delegate(LSGameState state)
			{
				if (state != LSGameState.Playing)
				{
					messageQueue.Clear();
				}
			};
		}
		
		LSGameManager.OnGameStateChanged += stateChangedListener;
	}
	
	public static void EnqueueMessage(string msg, float seconds)
	{
		messageQueue.Enqueue(new MessageEntry(msg, seconds));
		ProcessQueue();
	}
	
	static void ProcessQueue()
	{
		if (messageQueue.Count == 0)
		{
			return;
		}
		
		if (LSGameManager.GameState != LSGameState.Playing)
		{
			return;
		}
		
		// Only dequeues when no panel is showing. Otherwise the message waits until the shown
		// panel's Close calls ProcessQueue.
		if (!SE9UIManager.WindowIsShown<LSPanelTopMessage>(false))
		{
			MessageEntry entry = messageQueue.Dequeue();
			LSPanelTopMessage.ShowMessage(entry);
		}
		
		return;
	}
	
	static void ShowMessage(MessageEntry entry)
	{
		LSPanelTopMessage panel = 
			SE9UIManager.CreateWindow<LSPanelTopMessage>(string.Empty);
		panel.SetMessage(entry.message);
		panel.LifeTimeSeconds = entry.seconds;
		panel.Show(false);
		
		return;
	}

	public void SetMessage(string msg)
	{
		this.LSUILabel.SetValue(msg);
	}
	
	#endregion
	
	#region inner classes
	
	private class MessageEntry 
	{
		public string message;
		public float seconds;

		public MessageEntry(string message, float seconds)
		{
			this.message = message;
			this.seconds = seconds;
		}
	}
	
	#endregion
}
