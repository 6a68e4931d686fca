/*
 * A side panel for one pet that fills its sprite, name label and buttons from the Pet component
 * passed to Show, then keeps them current. Show stores the Pet, calls the base, refreshes through
 * OnValueChanged and moves the camera in front of that object. Resuming the application runs the
 * refresh again, but only while the panel is shown. An owned pet gets one of three layouts from
 * PetManager's go-out state: return-to-hotel only, a go-out countdown with a shorten button, or a
 * go-out button. A visited pet shows only its sprite and name. Button handlers open dialogs or a
 * marble consumption wizard, and some of them hide the panel.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TallaZaInterface;
using UniRx;
using System;

public class LSPanelPet : LSPanel
{
	public PetSprite petSprite;
	public GameObject goOutPetButton;

	public GameObject hatchArea;
	public SE9CountingLabel timeLabel;
	public UILabel shortenButtonLabel;
	public LSUILabel nameLabel;

	public GameObject returnHotelButton;

	private PetManager petManager;
	
	private int shortenMarbleNum;
	private Pet pet;
	private LSScrollManager scrollManager;

	/// <summary>
	/// Registers under the id derived from its panel type so LSPanelController can find it, then
	/// subscribes to resume and caches the PetManager and LSScrollManager singletons used by the
	/// other methods.
	/// </summary>
	public override void Start()
	{
		type = PanelType.LSPanelPet;
		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);

		gameManager.OnApplicationResumed += OnApplicationResumed;

		this.petManager = SE9Singleton<PetManager>.Instance;

		scrollManager = SE9Singleton<LSScrollManager>.Instance;

		// Invoke finds HideWithDelay by its name string, so renaming that method stops the delayed
		// hide without a compile error.
		Invoke("HideWithDelay", 0.1f);
	}
	
	private void HideWithDelay() 
	{
		uiPanelAlpha = GetComponent<UIPanelAlpha>();
		uiPanelAlpha.alpha = 0;
	}

	public override void Hide()
	{
		base.Hide();
		// scrollManager is only assigned in Start, so this check covers a Hide that runs before
		// Start.
		if(scrollManager != null) 
		{
			scrollManager.StopScroll();
			scrollManager.CancelMoveCameraCoroutine();
		}
	}
	
	private void OnDestroy() 
	{
		if(gameManager != null) 
		{
			// Removes the handler added in Start so the game manager no longer calls into a
			// destroyed panel.
			gameManager.OnApplicationResumed -= OnApplicationResumed;
		}
	}
	
	private void OnApplicationResumed() 
	{
		if(IsShown) 
		{
			OnValueChanged();
		}
	}

	public override void Show(GameObject go = null)
	{
		// The pet is stored before base.Show and OnValueChanged because the refresh reads it.
		this.pet = go.GetComponent<Pet>();
		base.Show(go);
		this.OnValueChanged();
		if(go != null) 
		{
			scrollManager.MoveCameraInFrontOf(go.transform, true);
		}
	}

	public void OnValueChanged()
	{
		if(pet.IsOwner) 
		{
			var playerPet = pet.PlayerPet;
			if (playerPet != null) 
			{
				this.petSprite.Pet = playerPet.CurrentFormMasterData;
				this.nameLabel.text = playerPet.Name;
			}

			this.goOutPetButton.SetActive(false);
			this.hatchArea.SetActive(false);
			this.returnHotelButton.SetActive(true);
			// Reset on every refresh so a price from an earlier refresh does not carry over into
			// ShortenGoOutTimeOnClicked.
			shortenMarbleNum = 0;

			// While the pet has gone out, only the return-to-hotel button stays visible.
			if (petManager.petHasGoneOut)
			{
				return;
			}

			if (petManager.GetGoOutTime() > 0)
			{
				this.hatchArea.SetActive(true);

				// The price is cached here, so the wizard built in ShortenGoOutTimeOnClicked
				// charges the same number the button label shows.
				shortenMarbleNum = petManager.GetShortenGoOutTimeMarbleNum();
				shortenButtonLabel.text
					= string.Format(Localization.instance.Get("SidePanel_PetShortenGoOutTime"), shortenMarbleNum);

				StartCountDown();
				return;
			}

			this.goOutPetButton.SetActive(true);
		}
		else
		{

			// For a pet this player does not own, the data comes from the visit record and every
			// action button is hidden.
			PlayerPetVisit playerPetVisit = pet.PlayerPetVisit;
			this.petSprite.Pet = playerPetVisit.MasterPet;
			this.nameLabel.text = playerPetVisit.PetName;
			this.goOutPetButton.SetActive(false);
			this.returnHotelButton.SetActive(false);
			this.hatchArea.SetActive(false);
		}
	}

	void StartCountDown()
	{
		var time = petManager.GetGoOutTime();
		timeLabel.Value = time;
		timeLabel.StartCount();
	}

	void ShowDetailButtonOnClicked()
	{
		var panel = SE9UIManager.CreateWindow<LSPetAsobuPanel>(string.Empty);
		if (panel != null)
		{
			panel.TargetPet = this.pet;
			SE9UIManager.ShowWindow(panel);
		}
	}


	void GoOutPetButtonOnClicked()
	{
		var hsp = SE9Singleton<LSHSPManager>.Instance;
		if (hsp.LoggedInAsGuest) 
		{
			hsp.RequestMappingToLineAccount();
			return;
		}

		LSPetGoToFriendListDialog _window
			= SE9UIManager.CreateWindow<LSPetGoToFriendListDialog>(string.Empty);

		if (_window != null)
		{
			_window.TargetPlayerPet = pet.PlayerPet;
			SE9UIManager.ShowWindow(_window);
		}
	}

	void ShortenGoOutTimeOnClicked()
	{
		// Checks again that go-out time remains, because it may have run out after the panel was
		// drawn.
		if (petManager.GetGoOutTime() > 0)
		{
			var gameContext = LSGameManager.GameContext;
			var wizard
				= new LSMarbleConsumptionWizard(
					Localization.instance.Get("SidePanel_PetShortenGoOutTimeDialogTitle"),
					string.Format(
						Localization.instance.Get("Common_WoTukaukedoiiKana"),
						"[MARBLE]",
						shortenMarbleNum),
					new LSMarblePetGoOutTimeShorteningAction(gameContext, shortenMarbleNum, pet.PlayerPet)
				);

			wizard.Start();
			Hide();
		}
	}

	private void ReturnHotelButtonOnClicked()
	{
		var loc = Localization.instance;
		List<Pet> pets = petManager.GetWalkInStreetPets().ToList();
		LSConfirmDialog _window = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
		_window.SetTitle(loc.Get("Pet_ReturnHotelDialog_Title"));

		// For example, with one walking pet and no pet gone out, only a simple error dialog
		// appears and nothing is changed.
		if (pets != null && pets.Count <= 1 && !petManager.petHasGoneOut)
		{
			_window.SetDialogType(ConfirmDialogType.Simple);
			_window.SetMessage(loc.Get("Pet_ReturnHotelDialog_ErrorMessage"));

			SE9UIManager.ShowWindow(_window);
			return;
		}

		_window.SetDialogType(ConfirmDialogType.Normal);
		_window.SetMessage(string.Format(loc.Get("Pet_ReturnHotelDialog_Message"), pet.PetName));

		// On OK, the pet is swapped through ReplaceWalkAndHotel using its PlayerPet id, the panel
		// hides, and a result dialog reports the swap by the pet's name.
		_window.OnOkClick += (GameObject g)=>
		{
			petManager.ReplaceWalkAndHotel(pet.PlayerPet.Id, false);
			Hide();
			
			LSConfirmDialog finishedWindow  = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
			finishedWindow.SetDialogType(ConfirmDialogType.Simple);
			finishedWindow.SetTitle(loc.Get("Pet_ReturnHotelDialog_Title"));
			finishedWindow.SetMessage(string.Format(loc.Get("Pet_ReturnHotelResultDialog_Message"), pet.PetName));
			
			SE9UIManager.ShowWindow(finishedWindow);
		};

		SE9UIManager.ShowWindow(_window);
	}
}
