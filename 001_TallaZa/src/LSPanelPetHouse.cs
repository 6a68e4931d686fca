/*
 * A right-side panel for the pet house. Each refresh first resets its buttons. It then shows at
 * most one of an evolve countdown, an action countdown, a free-egg button or a buy-egg button,
 * chosen from PetManager's egg-or-larva record and egg counts. The same refresh fills a go-out
 * block when the street has its own pet visit and PetManager reports the pet as gone out. The
 * refresh runs on Show, and on application resume and PetManager parameter changes while the panel
 * is shown. One shorten button serves both timers: its UIButtonMessage target name is switched so
 * a click reaches the matching handler, and that handler charges the price cached during the
 * refresh.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TallaZaInterface;
using UniRx;
using System;

public class LSPanelPetHouse : LSRightPanelBase {
	
	public GameObject showDetailButton;
	public GameObject getEggButton;
	public GameObject hatchArea;
	public GameObject buyEggButton;

	public UILabel timeInfoLabel;
	public SE9CountingLabel timeLabel;
	public UILabel shortenButtonLabel;
	public UIButtonMessage shortenButtonMessage;
	public UILabel buyEggButtonLabel;
	public GameObject openHotelButton;
	public GameObject openDiaryButton;
	public GameObject focusButton;

	public GameObject goOutInfoObject;
	public GameObject goOutInfoArea;
	public GameObject lostInfoArea;
	public LSUILabel goOutPetNameLabel;
	public UISysFontLabel goOutUserNameLabel;
	public LSUILabel goOutTimeLabel;
	public UISprite petSprite;

	private PetManager petManager;
	private LSScrollManager scrollManager;
	private int shortenMarbleNum;

	public override void Start()
	{
		type = PanelType.LSPanelPetHouse;
		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);

		gameManager.OnApplicationResumed += OnApplicationResumed;

		this.petManager = SE9Singleton<PetManager>.Instance;
		// Parameter changes reuse the resume handler, so any change redraws the panel, but only
		// while it is shown.
		this.petManager.OnParameterChanged += OnApplicationResumed;
		scrollManager = SE9Singleton<LSScrollManager>.Instance;

		base.Start();
	}

	private void OnDestroy()
	{
		if (gameManager != null)
		{
			gameManager.OnApplicationResumed -= OnApplicationResumed;
		}
		
		if (petManager != null) 
		{
			// Both subscriptions made in Start are removed so neither source calls into a
			// destroyed panel.
			petManager.OnParameterChanged -= OnApplicationResumed;
		}
	}
	
	private void OnApplicationResumed()
	{
		if (IsShown)
		{
			this.OnValueChanged();
		}
	}

	public override void Show(GameObject go = null)
	{
		base.Show(go);
		this.OnValueChanged();
	}

	/// <summary>
	/// Defaults come first: only the detail button is visible and the cached price is 0. The
	/// branches below then turn on at most one extra area.
	/// </summary>
	public void OnValueChanged()
	{
		showDetailButton.SetActive(true);
		getEggButton.SetActive(false);
		hatchArea.SetActive(false);
		buyEggButton.SetActive(false);
		shortenMarbleNum = 0;
		var player = petManager.PlayerEggOrLarva;

		if (player != null) 
		{
			// An evolving egg or larva takes precedence; the action timer is considered only for
			// other statuses.
			if (player.Status == pet_status.EvolveForLarva || player.Status == pet_status.EvolveForPet)
			{
				// <卵ふ化時間取得>
				this.hatchArea.SetActive(true);

				this.timeInfoLabel.text = Localization.instance.Get("SidePanel_PetHatchTime");
				shortenMarbleNum = petManager.GetShortenEvolveTimeMarbleNum();
				shortenButtonLabel.text
					= string.Format(Localization.instance.Get("SidePanel_PetShortenEvolveTime"), shortenMarbleNum);
				// Points the shared shorten button at the evolve handler; the action branch points
				// it at OnShortenActionTime instead.
				this.shortenButtonMessage.functionName = "OnShortenEvolveTime";

				StartEvolveCountDown();
			}
			else
			{
				var ev
					= petManager.GetActiveEvent();
			
				// The action countdown needs both an active event and a positive action time;
				// otherwise an existing egg or larva adds nothing beyond the defaults.
				if (ev != null && 0 < petManager.GetActionTime()) 
				{
					// <ペットアクション時間取得>
					this.hatchArea.SetActive(true);
					
					this.timeInfoLabel.text = Localization.instance.Get("SidePanel_PetActionTime");
					shortenMarbleNum = petManager.GetShortenActionTimeMarbleNum();
					shortenButtonLabel.text
						= string.Format(Localization.instance.Get("SidePanel_PetShortenActionTime"), shortenMarbleNum);
					this.shortenButtonMessage.functionName = "OnShortenActionTime";
					
					StartActionCountDown();
				}
			}
		}
		else 
		{
			// With no egg or larva, free eggs are offered before paid ones; when both counts are
			// 0, no egg button appears.
			if (0 < petManager.GetRestFreeEggsNum())
			{
				// <無料の卵を取る場合>
				getEggButton.SetActive(true);
			}
			else if (0 < petManager.GetRestEggsNum())
			{
				// <卵は残っているが，今日獲得した卵は全て獲得済み>
				buyEggButton.SetActive(true);

				var ev = petManager.GetActiveEvent();
				// The price text is only written when an event is active; otherwise the label
				// keeps whatever text it had before.
				if (ev != null) 
				{
					buyEggButtonLabel.text
						= string.Format(Localization.instance.Get("SidePanel_PetBuyEggButton"), ev.EggMarblePrice);
				}
			}
		}

		var context = LSGameManager.GameContext.Street;

		bool doGoOut = false;
		// The go-out block needs a visit owned by the context street, the gone-out flag and the
		// owned pet found by the visit's id. If any of these is missing, doGoOut stays false and
		// the block is hidden.
		PlayerPetVisit pv = LSGameManager.GameContext.Street.PlayerPetVisits.GetOwnedByContextStreet(true);
		if (pv != null && SE9Singleton<PetManager>.Instance.petHasGoneOut) 
		{
			PlayerPet own = context.PlayerPets.Get(pv.PlayerPetId);

			if (own != null)
			{
				doGoOut = true;
				
				goOutPetNameLabel.text = own.Name;
				own.AdultMasterData.MasterPetTribeItem.MasterDeformeSpriteItem
					.LoadWithSmartRefTo(petSprite);

				// A lost pet shows the lost area in place of the return time and friend name.
				if (pv.AlreadyLost) 
				{
					goOutInfoArea.SetActive(false);
					lostInfoArea.SetActive(true);
				}
				else 
				{
					DateTime end = pv.EndDatetime;
					int targetH = end.Hour;
					int targetM = end.Minute;
					// Rounds the end time to the half hour. Minutes 15 to 45 become :30, minutes
					// under 15 become :00, and minutes 46 to 59 become :00 of the next hour,
					// wrapping at 24. For example, 10:14 gives 10:00, 10:45 gives 10:30 and 23:50
					// gives 0:00.
					if (targetM >= 15 && 45 >= targetM) 
					{
						targetM = 30;
					}
					else 
					{
						if (45 <= targetM) 
						{
							targetH = (targetH + 1) % 24;
						}
						targetM = 0;
					}
					// The destination player's name comes from the friend cache, with the
					// localized unknown-player text used as the fallback.
					string name = SE9Singleton<LSFriendManager>.Instance.GetFriendNameFromCacheByPlayerId(
						playerId: pv.VisitDestinationPlayerId,
						fallbackName: Localization.instance.Get("Common_UnknownPlayer"));
					goOutUserNameLabel.Text = "「" + name + "」";
					// The hour is not padded and the minutes always have two digits, so the label
					// reads like "9:00" or "9:30".
					goOutTimeLabel.text = targetH.ToString() + ":" + string.Format("{0:00}", targetM);
					goOutInfoArea.SetActive(true);
					lostInfoArea.SetActive(false);
				}
			}
		}
		
		goOutInfoObject.SetActive(doGoOut);
	}

	void OnPetSeekButtonOnClicked()
	{
		LSGoFriendAndInviteListDialog _window = SE9UIManager.CreateWindow<LSGoFriendAndInviteListDialog>(string.Empty);
		// The friend list dialog is shown with forceClose set to false.
		_window.forceClose = false;
		SE9UIManager.ShowWindow(_window);
	}

	void StartActionCountDown()
	{
		var time = petManager.GetActionTime();
		timeLabel.Value = time;
		timeLabel.StartCount();
	}
	
	void StartEvolveCountDown()
	{
		// Seeds the shared counting label with the remaining evolution time and starts it;
		// StartActionCountDown does the same with the action time.
		var time = petManager.GetRemainEvolutionTime();
		timeLabel.Value = time;
		timeLabel.StartCount();
	}

	void ShowDetailButtonOnClicked()
	{
		var panel = SE9UIManager.CreateWindow<LSPetRenkinPanel>(string.Empty);
		if (panel != null)
		{
			SE9UIManager.ShowWindow(panel);
		}
	}

	void GetEggButtonOnClicked()
	{
		// Without an active event, this only shows a notice dialog. With one, the free-egg process
		// starts only if free eggs remain.
		if (petManager.GetActiveEvent() == null) 
		{
			LSConfirmDialog _window 
				= SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
			_window.SetTitle(Localization.instance.Get("Pet_Inactive_Title"));
			_window.SetMessage(Localization.instance.Get("Pet_Inactive_Message"));
			_window.SetDialogType(ConfirmDialogType.Simple);
			_window.Show();
			return;
		}

		if (0 < petManager.GetRestFreeEggsNum())
		{
			petManager.StartFreeEggGetProcess();
		}
	}

	public override void Hide()
	{
		base.Hide();
		scrollManager.StopScroll();
		scrollManager.CancelMoveCameraCoroutine();
	}

	void OnBuyEggWithMarble()
	{
		var ev = petManager.GetActiveEvent();
		// Nothing happens without an active event, and the panel stays open.
		if (ev == null) 
		{
			return;
		}

		petManager.StartChargedEggBuyProcess();

		Hide();
	}

	void OnShortenEvolveTime()
	{
		PlayerPet own = petManager.PlayerEggOrLarva;
		var gameContext = LSGameManager.GameContext;
		var wizard
			= new LSMarbleConsumptionWizard(
				Localization.instance.Get("SidePanel_PetShortenEvolveDialogTitle"),
				string.Format(
					Localization.instance.Get("Common_WoTukaukedoiiKana"),
					"[MARBLE]",
					shortenMarbleNum),
				new LSMarblePetEvolveTimeShorteningAction(gameContext, shortenMarbleNum)
			);

		wizard.Start();
		// The panel hides right after the wizard starts, without waiting for its result.
		Hide();
	}

	void OnShortenActionTime()
	{
		// ペットアクション時間を縮小します．

		PlayerPet own = petManager.PlayerEggOrLarva;
		var gameContext = LSGameManager.GameContext;
		var wizard
			= new LSMarbleConsumptionWizard(
				Localization.instance.Get("SidePanel_PetShortenActionDialogTitle"),
				string.Format(
					Localization.instance.Get("Common_WoTukaukedoiiKana"),
					"[MARBLE]",
					shortenMarbleNum),
				new LSMarblePetActionTimeShorteningAction(gameContext, shortenMarbleNum, own)
			); 

		wizard.Start();
		Hide();
	}

	void ShowHotelButtonOnClicked()
	{
		LSPetHotelPanel _window
			= SE9UIManager.CreateWindow<LSPetHotelPanel>(string.Empty);

		if (_window != null)
		{
			SE9UIManager.ShowWindow(_window);
			Hide();
		}
	}

	void ShowDiaryButtonOnClicked()
	{
		// Runs as a coroutine because the handler waits and then calls an API with a callback.
		this.StartCoroutine(this._ShowDiaryButtonOnClicked());
	}

	void ShowErrorDialog()
	{
		var loc = Localization.instance;

		var dialoge
			= SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);

		dialoge.SetTitle(loc.Get("pet_diary_error_title"));
		dialoge.SetMessage(loc.Get("pet_diary_error_message"));
		dialoge.SetDialogType(ConfirmDialogType.Simple);
		dialoge.Show();
	}

	IEnumerator _ShowDiaryButtonOnClicked()
	{
		var myStreetInfo = LSGameManager.GameContext.Street;
		List<Pet> pets = petManager.GetWalkInStreetPets().ToList();
		// Shows the error dialog without any API call when no pet walks in the street and none has
		// gone out.
		if ((pets == null || !pets.Any())
			&& !petManager.petHasGoneOut)
		{
			ShowErrorDialog();
			yield break;
		}

		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
		// The API is told the pet is in the loft exactly when the gone-out flag is false.
		bool petExistsInLoft = !petManager.petHasGoneOut;
		// The loading animation appears first, then there is a 0.5 second wait before the request
		// is sent.
		yield return new WaitForSeconds(0.5f);

		// Requests page 1 of the diaries. A non-empty result opens the diary dialog with page
		// count 1 and the hasNext flag; an empty one shows the error. The loading animation is
		// dismissed in both cases.
		APISingletonModel<GetPetDiariesAPI>.Instance.Call(
			petExistsInLoft: petExistsInLoft,
			pageNo: 1,
			callback: (result, playerPetDiaries, hasNext) =>
			{
				if(playerPetDiaries.Any())
				{
					LSPetDiaryDialog _window = SE9UIManager.CreateWindow<LSPetDiaryDialog>(string.Empty);
					_window.PlayerPetDiaries = playerPetDiaries;
					_window.HasNext = hasNext;
					_window.PageCount = 1;
					Hide();
					_window.Show();
				}
				else
				{
					ShowErrorDialog();
				}
				loadingAnim.Dismiss();
			});
	}

	/// <summary>
	/// Does nothing without a focus pet. Otherwise it stops scrolling, cancels any earlier camera
	/// move, and yields until the camera is in front of that pet.
	/// </summary>
	IEnumerator FocusButtonClick()
	{
		Pet pet = petManager.GetFocusPet();
		if (pet == null) 
		{
			yield break;
		}
		
		this.scrollManager.StopScroll();
		this.scrollManager.CancelMoveCameraCoroutine();
		yield return this.scrollManager.MoveCameraInFrontOf(pet.transform, true);
	}
}
