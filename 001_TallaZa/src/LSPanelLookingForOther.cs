/*
 * Panel showing one resident searching for another, taken from the Event property. Event must be
 * set before the panel is shown. Closing the panel always cancels the event.
 */
using System.Collections;
using TallaZa.Data;
using UnityEngine;

public class LSPanelLookingForOther : LSBasePanel
{
	[SerializeField]
	CharacterSprite uiSearcherSprite;

	[SerializeField]
	CharacterSpriteSync uiTargetSpriteSync;

	[SerializeField]
	LSUILabel uiSearchMessage;

	[SerializeField]
	GameObject uiCancelButton;

	/// <summary>
	/// The default setting turns on syncing of the playing status for the target's sprite.
	/// </summary>
	[SerializeField]
	SsSpriteItemsToSync targetSpriteSyncSetting = new SsSpriteItemsToSync()
	{
		playingStatus = true,
	};

	public EventLookingForOtherResident Event { get; set; }

	protected override void Awake()
	{
		base.Awake();
	}

	protected override IEnumerator OnShow()
	{
		UpdateUI();
		yield return StartCoroutine(base.OnShow());
		// The cancel handler is attached only after the base show completes. If the event is no
		// longer in session, the panel closes at once.
		UIEventListener.Get(uiCancelButton).onClick += OnCancelButtonClick;
		if (!Event.InSession)
		{
			Close();
		}
	}

	public override void Close()
	{
		base.Close();
		// The event is cancelled and the cancel handler removed every time the panel closes.
		Event.Cancel();
		UIEventListener.Get(uiCancelButton).onClick -= OnCancelButtonClick;
	}

	private void UpdateUI()
	{
		PlayerCharacter searcher = Event.Searcher;
		PlayerCharacter target = Event.Target;

		uiSearcherSprite.SetModel(Event.Searcher, true);
		uiTargetSpriteSync.StartSync(target, targetSpriteSyncSetting);
		this.uiSearchMessage.text = string.Format(Localization.instance.Get("Looking_SagasiteIruyo"), searcher.Name, target.Name);
	}

	private void OnCancelButtonClick(GameObject button)
	{
		// Only cancels the event and leaves the panel open.
		Event.Cancel();
	}
}
