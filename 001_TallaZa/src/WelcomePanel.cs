/*
 * Welcome panel for a newly arrived resident. Before the base show runs, it puts the resident's
 * name into the title and message, holds the character sprite on a fixed frame, and picks a
 * localized character line. Once showing finishes, it plays a sound effect. Marc and Chloe get
 * their own message keys, and every other resident gets a random key from the shared list.
 */
using UnityEngine;
using System.Collections;

public class WelcomePanel : SE9UIPanel
{
	[SerializeField]
	private LSUILabel uiTitle;
	[SerializeField]
	private LSUILabel uiMessage;
	[SerializeField]
	private LSUILabel uiCharacterMessage;
	[SerializeField]
	private CharacterSprite characterSprite;
	[SerializeField]
	private float animationFrame;
	public NewResidentMessage messageContainer;

	public PlayerCharacter NewResident { get; set; }

	protected override IEnumerator OnShow()
	{
		// The UI is filled before the base show runs, so the panel appears with the new resident's
		// text; NewResident must be set before showing.
		this.SetUI();
		yield return StartCoroutine(base.OnShow());
		SoundManager.Instance.PlaySe(SoundManager.SeType.se22);
	}

	private void SetUI()
	{
		string name = this.NewResident.Name;
		uiTitle.text = Localization.instance.Get("BuildingLevelUp_Youkoso") + name + "！";
		uiMessage.text = name + " " + Localization.instance.Get("BuildingLevelUp_Yattekitayo");
		characterSprite.SetModel(NewResident, true);
		// Setting the frame and then pausing holds the sprite in one still pose instead of letting
		// it animate.
		characterSprite.Frame = animationFrame;
		characterSprite.Pause();
		string messageKey = null;
		if(this.NewResident is PlayerUniqueCharacterTableItem)
		{
			switch((this.NewResident as PlayerUniqueCharacterTableItem).CharacterId)
			{
				case characters_id.Marc:
					messageKey = messageContainer.marcMessage;
					break;
				case characters_id.Chloe:
					messageKey = messageContainer.chloeMessage;
					break;
			}
		}
		// Also covers a unique character other than Marc or Chloe, which falls back to a random
		// key.
		if(messageKey == null)
		{
			messageKey = SE9Utility.PickRandom(messageContainer.messages);
		}
		uiCharacterMessage.text = Localization.instance.Get(messageKey);
	}

	public override void Close()
	{
		base.Close();
	}

	public void OnOKClick()
	{
		this.Close();
	}
}
