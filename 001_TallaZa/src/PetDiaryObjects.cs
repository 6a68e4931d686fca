/*
 * Shows one pet diary entry. SetItem fills the message, pet name and deformed pet sprite, and
 * shows the item marker when the pet brought something for this entry. GetBroughtItem opens a
 * confirm dialog for that item and, on OK, gives the reward to the street, marks it received and
 * hides the marker.
 */
using UnityEngine;

public class PetDiaryObjects : MonoBehaviour
{
	const string PET_DIARY_ITEM_GET = "Pet_Diary_Item_Get";
	const string PET_DIARY_ITEM_GET_MESSAGE = "Pet_Diary_Item_Get_Message";

	public PlayerPetDiary PlayerPetDiary	{ get; private set; }

	public UISprite petDeformeSprite;
	public LSUILabel label;
	public GameObject getItems;
	public LSUILabel petNameLabel;

	public PetBroughtItem PetBroughtItem { get; private set; }

	private PlayerPetBroughtStatusSet playerPetBroughtStatusesGameInfomation;

	void Awake()
	{
		playerPetBroughtStatusesGameInfomation = LSGameManager.GameContext.Street.PlayerPetBroughtStatuses;
	}

	public void SetItem(PlayerPetDiary playerPetDiary)
	{
		// The marker is hidden first; with a null diary nothing else changes, so the previous
		// entry's properties remain.
		getItems.SetActive(false);
		if (playerPetDiary != null)
		{
			PlayerPetDiary = playerPetDiary;
			label.text = PetDiaryParser.GetParseMessage(playerPetDiary);
			petNameLabel.text = PlayerPetDiary.PetName;

			var petBroughtItem = playerPetBroughtStatusesGameInfomation.GetDiaryItem(playerPetDiary);
			if (petBroughtItem != null)
			{
				getItems.SetActive(true);
				PetBroughtItem = petBroughtItem;
			}

			// Hidden until a tribe item with a sprite is found.
			petDeformeSprite.gameObject.SetActive(false);
			var masterPetTribeItem = playerPetDiary.MasterPet.MasterPetTribeItem;
			if (masterPetTribeItem != null)
			{
				var sprite = masterPetTribeItem.DeformeSprite;
				if (sprite != null)
				{
					petDeformeSprite.SetSpriteImage(sprite, true);
					petDeformeSprite.gameObject.SetActive(true);
				}
			}
		}
	}

	private void GetBroughtItem()
    {
		// Does nothing until SetItem has stored both a diary and a brought item.
		if (PlayerPetDiary == null || PetBroughtItem == null)
			return;

		var localize = Localization.instance;
		var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		dialog.SetTitle(localize.Get(PET_DIARY_ITEM_GET));
		// The reward name and quantity are the first and second format arguments.
		dialog.SetMessage(string.Format(localize.Get(PET_DIARY_ITEM_GET_MESSAGE), PetBroughtItem.Reward.Name, PetBroughtItem.RewardQuantity));
		dialog.SetDialogType(ConfirmDialogType.Simple);
		dialog.OnOkClick += (_) =>
		{
			PetBroughtItem.Reward.Receive(LSGameManager.GameContext.Street);
			playerPetBroughtStatusesGameInfomation.ChangeToReceiveStatus(PlayerPetDiary);

			getItems.SetActive(false);
		};
		dialog.Show(false);
	}
}
