/*
 * Side panel that shows details for a character picked from a scene object. The name is always
 * written, while level, experience, budget and movable range are filled only when the model is a
 * PlayerCharacter. Show resolves the model, toggles the NPC-only and Lewis-specific widgets, fills
 * the labels and starts a coroutine that begins sprite syncing once the sync object is active.
 * While shown, the panel listens to the resident's PropertyChanged so SetUI re-runs on every
 * change. Hide removes that subscription, stops sprite sync and halts camera scrolling.
 */
using TallaZa.Data;
using System.Collections;
using System.ComponentModel;
using UnityEngine;

public class LSPanelResident : LSPanel
{
	/// <summary>
	/// Format string for the level label, with the resident's Level substituted into {0}.
	/// </summary>
	public const string LABEL_LEVEL = "Lv.{0}";
	public const int MAX_NAME_LENGTH = 5;
	/// <summary>
	/// Shared by every StartSync call, so only the playing status is mirrored onto the panel's
	/// character sprite.
	/// </summary>
	static readonly SsSpriteItemsToSync SPREITE_ITEMS_TO_SYNC = new SsSpriteItemsToSync
	{
		playingStatus = true
	};
	
	/// <summary>
	/// Model resolved from the game object passed to Show, and kept so later clicks and the sync
	/// coroutine act on the same character.
	/// </summary>
	private ICharacter characterData;
	public ICharacter CharacterData { get { return this.characterData; } }

	[SerializeField] private LSUILabel uiName;
	[SerializeField] private LSUILabel uiLevel;

	[SerializeField] private GameObject uiExperienceBox;
	[SerializeField] private GameObject uiExperienceMsg;
	[SerializeField] private LSUILabel uiExperienceUptoNextLevel;
	[SerializeField] private ProgressBar uiExperienceUptoNextLevelBar;
	[SerializeField] private LSUILabel uiExperienceForLimitMsg;

	[SerializeField] private LSUILabel uiCurrentBudget;
	[SerializeField] private LSUILabel uiMaxBudget;
	[SerializeField] private LSUILabel uiMovableRange;

	[SerializeField] private GameObject uiClothChangeButton_NonLewis;
	[SerializeField] private GameObject uiClothChangeButton_Lewis;

	[SerializeField] private CharacterSpriteSync characterSpriteSync;
	/// <summary>
	/// Objects that are only shown for PlayerCharacter models and hidden for any other ICharacter.
	/// </summary>
	[SerializeField] private GameObject[] hiddenItemsIfNpc;

	private LSScrollManager scrollManager;

	[SerializeField] private GameObject clockPrefab;
	[SerializeField] private LSUILabel completeCountLabel;

	/// <summary>
	/// Same object as characterData when the model is a PlayerCharacter, otherwise null; every
	/// resident-only branch and the PropertyChanged subscription test this field.
	/// </summary>
	private PlayerCharacter resident;

	/// <summary>
	/// Registers the panel under its type id so LSPanelController can route Show and Hide to it.
	/// </summary>
	public override void Start ()
	{
		this.type = PanelType.ResidentPanel;
		this.scrollManager = SE9Singleton<LSScrollManager>.Instance;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(id, this);

		// Hides the panel by setting alpha to 0 about 0.1 seconds later, in HideWithDelay, instead
		// of doing it here.
		this.Invoke("HideWithDelay", 0.1f);

		// The character sprite stays hidden until StartCharacterSpriteSync finds its object active
		// during a Show.
		this.characterSpriteSync.Hide();
	}

	void HideWithDelay()
	{
		this.uiPanelAlpha = this.GetComponent<UIPanelAlpha>();
		this.uiPanelAlpha.alpha = 0;
	}

	public override void Show (GameObject go)
	{
		// Looks up the data model bound to the scene object; if no model is bound, the method
		// stops here.
		this.characterData = CharacterObjectManager.Instance.GetModel<ICharacter>(go);
		if (this.characterData == null)
		{
			SE9Logger.LogError("unknown character game object");
			return;
		}
		
		// The panel's own game object is passed as null because the character lookup has already
		// been done from go.
		base.Show(null);

		// The as-cast yields null for non-player characters, which turns off the resident-only UI
		// and the change subscription.
		this.resident = this.characterData as PlayerCharacter;
		this.SwitchItemsVisibility();
		this.SetUI();

		// The sprite object may not be active in the hierarchy yet, so syncing is left to a
		// coroutine that polls each frame.
		this.StartCoroutine(this.StartCharacterSpriteSync());

		// Scrolls the camera to the selected character; Hide cancels this movement if the panel
		// closes first.
		this.scrollManager.MoveCameraInFrontOf(go.transform, true);

		if (this.resident != null)
		{
			// Hide removes this handler, and because resident is cleared there, each Show adds at
			// most one subscription per resident.
			this.resident.PropertyChanged += this.Resident_PropertyChanged;
		}
	}

	public override void Hide ()
	{		
		if (this.resident != null)
		{
			this.resident.PropertyChanged -= this.Resident_PropertyChanged;
			this.resident = null;
		}

		// Stops and hides the sprite so the next Show can start a fresh sync for a different
		// character.
		this.characterSpriteSync.StopSync();
		this.characterSpriteSync.Hide();

		// Start assigns scrollManager; this check covers a Hide that runs before Start.
		if (this.scrollManager != null)
		{
			this.scrollManager.StopScroll();
			this.scrollManager.CancelMoveCameraCoroutine();
		}

		base.Hide();
	}
	
	private void SetUI()
	{
		if (this.resident != null)
		{
			// A resident that needs a home but has none closes the panel. Hide clears the resident
			// field, so the resident block below is skipped and only the name is written.
			if (!this.resident.CanBeHomeLess && this.resident.Home == null)
			{
				this.Hide();
			}
		}

		this.uiName.text = this.CharacterData.Name;

		if (this.resident != null)
		{
			this.uiLevel.text = string.Format(LABEL_LEVEL, this.resident.Level);

			// Experience
			if (this.resident.IsReachingToMaxLevel)
			{
				// Max Level
				this.uiExperienceBox.SetActive(true);
				// At max level, the experience box stays visible but shows only the limit message.
				this.uiExperienceUptoNextLevel.gameObject.SetActive(false);
				this.uiExperienceMsg.gameObject.SetActive(false);
				this.uiExperienceForLimitMsg.gameObject.SetActive(true);
			}
			else if (this.resident.HasNextLevel)
			{
				this.uiExperienceBox.SetActive(true);
				this.uiExperienceUptoNextLevel.gameObject.SetActive(true);
				this.uiExperienceMsg.gameObject.SetActive(true);
				this.uiExperienceForLimitMsg.gameObject.SetActive(false);

				// Example: Experience 30 with ExperienceForNextLevel 120 shows 90 remaining and a
				// bar at 100*30/120 = 25 percent.
				int chara = this.resident.Experience;
				int limitOfChara = this.resident.ExperienceForNextLevel;
				this.uiExperienceUptoNextLevel.text = (limitOfChara - chara).ToString();
				// The float cast on the divisor makes the percentage keep its fraction instead of
				// being truncated by integer division.
				this.uiExperienceUptoNextLevelBar.progressPercentage = 100 * chara / (float)limitOfChara;
			}
			else
			{
				// Unknown
				this.uiExperienceBox.SetActive(false);
			}

			// Budget			
			float chara2 = this.resident.Budget;
			float max = this.resident.MaxBudget;

			this.uiCurrentBudget.text = chara2.ToString();
			this.uiMaxBudget.text = max.ToString();

			// 移動可能距離
			this.uiMovableRange.text = string.Format(Localization.instance.Get("SidePanel_Masu"), this.resident.MovableRange);
		}
	}

	/// <summary>
	/// Delegates to the parameterless SetUI, which reads the stored resident field rather than this
	/// argument.
	/// </summary>
	void SetUI(PlayerCharacter resident)
	{
		this.SetUI();
	}

	private void SwitchItemsVisibility()
	{
		// True when a model is present and it is not a PlayerCharacter; hiddenItemsIfNpc objects
		// are then deactivated.
		bool forResident = this.characterData != null && !(this.characterData is PlayerCharacter);

		// The clock widget is off by default and turned back on only in the Lewis branch below.
		clockPrefab.SetActive(false);
		for (var i = 0; i < this.hiddenItemsIfNpc.Length; i++)
		{
			this.hiddenItemsIfNpc[i].SetActive(!forResident);
		}
		// For a Character with the Lewis id, the label shows how many clock dials are completed on
		// the current street.
		if (this.characterData is Character && (this.characterData as Character).CharacterId == characters_id.Lewis) {
			var streetContext = LSGameManager.GameContext.Street;

			this.completeCountLabel.text = LSGameManager.GameContext.ClockDials.CountCompleted(streetContext).ToString();
			this.clockPrefab.SetActive(true);
		}

		// The Lewis id picks its own cloth-change button; any other model gets the generic one.
		if (this.characterData is INpc && (this.characterData as INpc).CharacterId == characters_id.Lewis)
		{	uiClothChangeButton_Lewis.SetActive(true);
			uiClothChangeButton_NonLewis.SetActive(false);
		}
		else
		{	uiClothChangeButton_Lewis.SetActive(false);
			uiClothChangeButton_NonLewis.SetActive(true);
		}
	}

	/// <summary>
	/// Polls once per frame while the panel is shown. It starts the sync and shows the sprite the
	/// first time the sync object is active in the hierarchy, then exits. If the panel hides first,
	/// the loop just ends.
	/// </summary>
	private IEnumerator StartCharacterSpriteSync()
	{
		while (this.IsShown)
		{
			if (this.characterSpriteSync.gameObject.activeInHierarchy)
			{
				this.characterSpriteSync.StartSync(this.characterData, SPREITE_ITEMS_TO_SYNC);
				this.characterSpriteSync.Show();
				
				break;
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Closes this panel before opening the clock window on top.
	/// </summary>
	private void OnClockClick()
	{
		this.Hide();
		Debug.Log("onclockclick");
		var clockPanel = SE9UIManager.CreateWindow<LSClockPanel>(string.Empty, true);
		SE9UIManager.ShowWindow(clockPanel, false, true);
	}

	/// <summary>
	/// Picks the cloth-change target by checking the model type in a fixed order. A
	/// PlayerUniqueCharacterTableItem uses its CustomPart, a Character uses the street's per-id
	/// custom parts (created on first use), and a PlayerCharacter is used directly.
	/// </summary>
	private void OnClothChangeClick()
	{	
		if (this.CharacterData != null)
		{	
			var clothChangePanel = SE9UIManager.CreateWindow<LSClothChangePanel>(string.Empty, true);
			var streetContext = LSGameManager.GameContext.ActiveStreet;

			IClothChangeTarget customPart;
			if (this.CharacterData is PlayerUniqueCharacterTableItem)
			{
				customPart = (this.characterData as PlayerUniqueCharacterTableItem).CustomPart;
			}
			else if (this.CharacterData is Character)
			{
				customPart = streetContext.PlayerNpcCustomParts.GetOrCreate((this.CharacterData as Character).CharacterId);
			}
			else if (this.CharacterData is PlayerCharacter)
			{
				customPart = (PlayerCharacter)this.CharacterData;
			}
			else
			{
				// Any other model type leaves the created panel unconfigured and never shown.
				return;
			}

			clothChangePanel.Resident = customPart;
			clothChangePanel.Show(false);
		}
	}

	/// <summary>
	/// Rebuilds every label on each property change of the resident, whichever property raised it.
	/// </summary>
	private void Resident_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		this.SetUI();
	}
}
