/*
 * Drives one drawer of the pet hotel panel. PutPetInDrawer binds a PlayerPet, or closes the drawer
 * when the pet is null. A bound drawer shows the pet's animated sprite, or a walk or go-out
 * signboard when the pet's status is WalkInStreet. Tapping the drawer reveals action buttons, and
 * the walk and return buttons open confirmation dialogs whose OK handlers call
 * PetManager.ReplaceWalkAndHotel and raise OnRegularChanged. The parent panel is shared state: its
 * OnDrawerTapped event runs this room's button-hiding handler, its animation height settings place
 * the sprite, and each tap is forwarded to its DrawerClick. Awake must run before PutPetInDrawer,
 * since it sets up the manager, the hide handler and the sprite-refresh callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSPetHotelRoom : MonoBehaviour
{
    private const string SETTINGS_KEY_PLAYER_PET_DATA = "PLAYER_PET_DATA";
    private const string REGULAR_REPLACEMENT_DIALOG_TITLE = "Common_Confirmation";
    private const string REGULAR_REPLACEMENT_DIALOG_MESSAGE = "Regular_Replacement_Dialog_Message";
    private const string REGULAR_REPLACEMENT_GOOUT_ERROR_DIALOG_MESSAGE = "Regular_Replacement_GoOut_Error_Dialog_Message";
    /// <summary>
    /// Localization key for the message shown after a pet is sent walking; it is formatted with the
    /// pet's name.
    /// </summary>
    private const string PET_GO_TO_SEE = "PetGoToSee";

    /// <summary>
    /// Null means the drawer is empty; the drawer, walk and return handlers all return early when
    /// it is null.
    /// </summary>
    public PlayerPet PlayerPetData { get; private set; }
    [HideInInspector]
    public LSPetHotelPanel parentPanel;

    public LSUILabel petNameLabel;
    public PetSprite petSprite;
    public BoxCollider buttonCollider;
    public GameObject walkButton;
    public GameObject walkInObject;
    public UISprite personalityIcon;
    public GameObject drawerNormalPattern;
    public GameObject drawerClosePattern;
    public GameObject drawerLongPattern;
    public GameObject nameChangeButtonObject;
    public GameObject returnHotelButtonObject;

    private PetManager petManager = null;
    /// <summary>
    /// Set from the adult pet data in PutPetInDrawer and cleared by UpdateDrawerNotExist and
    /// OnDisable; sounds play only while it is non-null.
    /// </summary>
    private LSAssetBundleSoundContainer crySoundContainer = null;
    /// <summary>
    /// Hides this room's three action buttons. It is kept in a field so that OnDisable can remove
    /// the same delegate instance from the parent's OnDrawerTapped.
    /// </summary>
    private Action handler = null;

    /// <summary>
    /// Close is the empty drawer, Normal the standard one, and Long is used when the sprite is
    /// taller than the panel allows.
    /// </summary>
    private enum DrawerPattern { Close, Normal, Long }
    /// <summary>
    /// Raised with this room after a confirmed walk or return swap, once ReplaceWalkAndHotel has
    /// run.
    /// </summary>
    public event Action<LSPetHotelRoom> OnRegularChanged;

    /// <summary>
    /// True only when a pet is bound and its status is WalkInStreet; such a pet shows the signboard
    /// instead of its sprite.
    /// </summary>
    private bool IsWalk
    {
        get
        {
            return PlayerPetData != null && PlayerPetData.Status == pet_status.WalkInStreet;
        }
    }

    private void Awake()
    {
        // Every room starts in the empty, closed state until PutPetInDrawer binds a pet.
        UpdateDrawerNotExist();
        petManager = SE9Singleton<PetManager>.Instance;
        handler = () =>
        {
            walkButton.SetActive(false);
            returnHotelButtonObject.SetActive(false);
            nameChangeButtonObject.SetActive(false);
        };

        // On each animation refresh, the sprite height is the animation height times the x scale.
        // Example: scale 2 and AnimationSize.y 100 give 200; with animationMaxHeight 150 and
        // animationMoveOffSet 10, the sprite moves to y = -200 + 150 + 10 = -40 and the Long
        // drawer is used.
        petSprite.OnAnimationRefreshed += () =>
        {
            float scale = petSprite.transform.localScale.x;
            float spriteSize = (petSprite.AnimationSize * scale).y;
            // Walking pets always fall to the Normal branch, because their sprite is hidden.
            if (spriteSize > parentPanel.animationMaxHeight && !IsWalk)
            {
                SE9UnityTools.SetTransformLocalPositionY(petSprite.transform, -spriteSize + parentPanel.animationMaxHeight + parentPanel.animationMoveOffSet);
                UpdateDrawerPattern(DrawerPattern.Long);
            }
            else
            {
                SE9UnityTools.SetTransformLocalPositionY(petSprite.transform, parentPanel.animationDefaultLocalPositionY);
                UpdateDrawerPattern(DrawerPattern.Normal);
            }
        };
    }

    //Use for Initialise
    public void PutPetInDrawer(PlayerPet playerPetItem, LSPetHotelPanel parentPanel)
    {
        PlayerPetData = playerPetItem;
        this.parentPanel = parentPanel;
        // A null pet resets the drawer and skips subscribing to the panel's tap event.
        if (PlayerPetData == null)
        {
            UpdateDrawerNotExist();
            return;
        }

        // From here on, each OnDrawerTapped raised by the panel hides this room's buttons until
        // OnDisable unsubscribes.
        this.parentPanel.OnDrawerTapped += this.handler;
        PetPersonality personality = PlayerPetData.PetPersonalityItem;
        // The icon gets a sprite only when one exists. UpdateSpriteAndLabel below still activates
        // the icon in every case.
        if (personality != null)
        {
            LSSpriteImage personalitySprite = personality.PersonalitySprite;
            if (personalitySprite != null)
            {
                personalityIcon.gameObject.SetActive(true);
                personalityIcon.SetSpriteImage(personalitySprite);
            }            
        }
        UpdateSpriteAndLabel();
        PetData adultData = PlayerPetData.AdultMasterData;

        // The callback compares the loaded container with the field. It is true only if this
        // component is not destroyed and crySoundContainer still refers to that container, so it
        // is false after a clear or a rebind.
        crySoundContainer = adultData.LoadSEContainer(loadedContainer => this != null && loadedContainer == crySoundContainer);

        petNameLabel.text = PlayerPetData.Name;

        // A walking pet's pattern is set here directly. Otherwise assigning the adult data leaves
        // the pattern to the OnAnimationRefreshed callback set up in Awake.
        if (IsWalk)
        {
            UpdateDrawerPattern(DrawerPattern.Normal);
        }
        else
        {
            petSprite.Pet = adultData;
        }
    }

    /// <summary>
    /// Puts the room in its empty state: closed drawer, buttons, icon, label and signboard hidden,
    /// tap collider off, no sprite and no cry sound.
    /// </summary>
    public void UpdateDrawerNotExist()
    {
        personalityIcon.gameObject.SetActive(false);
        UpdateDrawerPattern(DrawerPattern.Close);
        walkButton.SetActive(false);
        returnHotelButtonObject.SetActive(false);
        nameChangeButtonObject.SetActive(false);
        walkInObject.SetActive(false);
        petSprite.Pet = null;
        petNameLabel.gameObject.SetActive(false);
        buttonCollider.enabled = false;
        crySoundContainer = null;
    }

    private void UpdateDrawerPattern(DrawerPattern pattern)
    {
        switch (pattern)
        {
            case DrawerPattern.Close:
                drawerNormalPattern.SetActive(false);
                drawerLongPattern.SetActive(false);
                drawerClosePattern.SetActive(true);
                break;
            case DrawerPattern.Normal:
                drawerNormalPattern.SetActive(true);
                drawerLongPattern.SetActive(false);
                drawerClosePattern.SetActive(false);
                break;
            case DrawerPattern.Long:
                drawerNormalPattern.SetActive(false);
                drawerLongPattern.SetActive(true);
                drawerClosePattern.SetActive(false);
                break;
        }
    }

    private void UpdateSpriteAndLabel()
    {
        bool isWalk = IsWalk;

        petSprite.gameObject.SetActive(!isWalk);
        walkInObject.SetActive(isWalk);

        if(isWalk)
        {
            string walkName = string.Empty;
            // Both signboard texts are for WalkInStreet pets; IsGoOut only chooses between the
            // go-out and walk wording.
            if(PlayerPetData.IsGoOut)
            {
                walkName = Localization.instance.Get("Pet_Hotel_Signboard_GoOut");
            }
            else
            {
                walkName = Localization.instance.Get("Pet_Hotel_Signboard_Walk");
            }
            // Writes into the first LSUILabel found under the signboard object.
            walkInObject.GetComponentInChildren<LSUILabel>().text = walkName;
        }

        // These are enabled for walking and hotel pets alike; the collider makes the drawer
        // tappable.
        personalityIcon.gameObject.SetActive(true);
        petNameLabel.gameObject.SetActive(true);
        buttonCollider.enabled = true; 
    }

    //ドロワー開けた
    private void DrawerClick()
    {
        // Opens a filled drawer: it notifies the panel, plays the cry, then shows the return
        // button for a walking pet or the walk button for a hotel pet. The rename button is shown
        // in both cases.
        if (PlayerPetData == null)
        {
            return;
        }

        if (parentPanel != null)
        {
            parentPanel.DrawerClick();
        }

        if (crySoundContainer != null)
        {
            crySoundContainer.Play((int)PetSEPlayType.Cry);
        }

        if (IsWalk)
        {
            returnHotelButtonObject.SetActive(true);
        }
        else
        {
            walkButton.SetActive(true);
        }

        nameChangeButtonObject.SetActive(true);
    }

    //"おさんぽ"を押した
    private void OnClick()
    {
        // Walk button handler. On OK it passes true to ReplaceWalkAndHotel, plays the hand sound,
        // raises OnRegularChanged, hides the buttons and shows a simple dialog naming the pet.
        if (PlayerPetData == null)
        {
            return;
        }
        // Captured here and read inside the OK handler to look up the name for the follow-up
        // message.
        PlayerPetSet playerPetGameInfo = LSGameManager.GameContext.Street.PlayerPets;
        Localization loc = Localization.instance;
        string dialogTitle = loc.Get(REGULAR_REPLACEMENT_DIALOG_TITLE);

        LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        string message = string.Format(loc.Get(REGULAR_REPLACEMENT_DIALOG_MESSAGE), PlayerPetData.Name);
        dialog.SetTitle(dialogTitle);
        dialog.SetMessage(message);
        dialog.OnOkClick += _ =>
        {
            // The closure reads PlayerPetData when OK is pressed, not when the dialog was built.
            petManager.ReplaceWalkAndHotel(PlayerPetData.Id, true);
            if(crySoundContainer != null)
            {
                crySoundContainer.Play((int)PetSEPlayType.Hand);
            }

            if (OnRegularChanged != null)
            {
                OnRegularChanged(this);
            }

            walkButton.SetActive(false);
            returnHotelButtonObject.SetActive(false);
            nameChangeButtonObject.SetActive(false);
            LSConfirmDialogOverlap simpleDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
            simpleDialog.SetTitle(dialogTitle);
            simpleDialog.SetMessage(string.Format(loc.Get(PET_GO_TO_SEE), playerPetGameInfo.GetPetName(PlayerPetData.Id)));
            simpleDialog.SetDialogType(ConfirmDialogType.Simple);
            simpleDialog.Show();
        };

        // Only the confirmation is shown here; the follow-up dialog comes from the OK handler.
        SE9UIManager.ShowWindow(dialog);
    }

    //ペットをホテルに戻すを押した
    private void ReturnHotelButtonOnClick()
    {
        // Return button handler. It picks one of three dialogs, and only the confirmable one
        // changes state.
        if (PlayerPetData == null)
        {
            return;
        }

        Localization loc = Localization.instance;
        // A snapshot of the walking pets, used for the return rule below.
        List<Pet> pets = petManager.GetWalkInStreetPets().ToList<Pet>();
        LSConfirmDialog confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        confirmDialog.SetTitle(loc.Get(REGULAR_REPLACEMENT_DIALOG_TITLE));

        // A pet that has gone out cannot be returned; an informational dialog with no OK handler
        // is shown instead.
        if ( PlayerPetData.IsGoOut )
        {
            confirmDialog.SetDialogType(ConfirmDialogType.Simple);
            confirmDialog.SetMessage(loc.Get("Pet_ReturnHotelDialog_GoOutErrorMessage"));
        }
        else if ( pets != null && ((pets.Count <= 1 && !petManager.petHasGoneOut ) || pets.Count <= 0) )
        {
            // Error when no pet walks, or when one pet walks and none has gone out. Example: one
            // walking pet with petHasGoneOut true passes, but with it false this branch is taken.
            confirmDialog.SetDialogType(ConfirmDialogType.Simple);
            confirmDialog.SetMessage(loc.Get("Pet_ReturnHotelDialog_ErrorMessage"));
        }
        else
        {
            confirmDialog.SetDialogType(ConfirmDialogType.Normal);
            confirmDialog.SetMessage(string.Format(loc.Get("Pet_ReturnHotelDialog_Message"), PlayerPetData.Name));
            confirmDialog.OnOkClick += _ =>
            {
                // Called with false here and with true from the walk button.
                petManager.ReplaceWalkAndHotel(PlayerPetData.Id, false);
                if (OnRegularChanged != null)
                {
                    OnRegularChanged(this);
                }

                walkButton.SetActive(false);
                returnHotelButtonObject.SetActive(false);
                nameChangeButtonObject.SetActive(false);
                LSConfirmDialog simpleDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
                simpleDialog.SetDialogType(ConfirmDialogType.Simple);
                simpleDialog.SetTitle(loc.Get(REGULAR_REPLACEMENT_DIALOG_TITLE));
                simpleDialog.SetMessage(string.Format(loc.Get("Pet_ReturnHotelResultDialog_Message"), PlayerPetData.Name));
                SE9UIManager.ShowWindow(simpleDialog);
            };
        }
        // Shown in all three cases; only the Normal dialog carries an OK handler.
        SE9UIManager.ShowWindow(confirmDialog);
    }

    void OnDisable()
    {
        // Clearing the field makes a pending sound load's callback stop matching, and the handler
        // added in PutPetInDrawer is removed below.
        crySoundContainer = null;
        if(parentPanel != null)
        {
            parentPanel.OnDrawerTapped -= this.handler;
        }
    }

    //"おなまえかえる"を押した
    private void NameChangeButtonOnClick()
    {
        // Hides the action buttons and opens the name input dialog in rename mode for the current
        // pet.
        walkButton.SetActive(false);
        returnHotelButtonObject.SetActive(false);
        nameChangeButtonObject.SetActive(false);
        LSPetNameInputDialog dialog = SE9UIManager.CreateWindow<LSPetNameInputDialog>(string.Empty, true);
        dialog.PlayerPet = PlayerPetData;
        dialog.IsRename = true;
        SE9UIManager.ShowWindow(dialog);      
    }
}
