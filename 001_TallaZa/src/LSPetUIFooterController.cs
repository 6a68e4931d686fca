/*
 * Handles the pet footer buttons. Hotel dismisses all windows before opening the hotel panel,
 * picture book opens on top, and diary runs a coroutine. The coroutine shows an error dialog when
 * no pet walks in the street and none has gone out. Otherwise it shows a loading animation, waits
 * half a second and requests the first diary page; it then opens the diary dialog, or the same
 * error dialog when the list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSPetUIFooterController : MonoBehaviour
{   
    public void OnPetHotelClick()
    {
        SE9UIManager.DismissAllWindow();
        LSPetHotelPanel panel = SE9UIManager.CreateWindow<LSPetHotelPanel>(string.Empty, true);
        panel.Show();
    }

    public void OnPictureBookClick()
    {
        LSPetPictureBookDialog dialog = SE9UIManager.CreateWindow<LSPetPictureBookDialog>(string.Empty, true);
        dialog.Show();
    }

    public void OnDiaryClick()
    {
        StartCoroutine(_OnDiaryClick());
    }

    private void ShowErrorDialog()
    {
        Localization loc = Localization.instance;
        LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
        dialog.SetTitle(loc.Get("pet_diary_error_title"));
        dialog.SetMessage(loc.Get("pet_diary_error_message"));
        dialog.SetDialogType(ConfirmDialogType.Simple);
        dialog.Show();
    }
    private IEnumerator _OnDiaryClick()
    {
        PetManager petManager = SE9Singleton<PetManager>.Instance;
        List<Pet> pets = petManager.GetWalkInStreetPets().ToList<Pet>();
        if( (pets == null || !pets.Any()) && !petManager.petHasGoneOut )
        {
            ShowErrorDialog();
            yield break;
        }

        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        // Sent to the API; true when no pet has gone out.
        bool petExistsInLoft = !petManager.petHasGoneOut;
        yield return new WaitForSeconds (0.5f);
        GetPetDiariesAPI api = APISingletonModel<GetPetDiariesAPI>.Instance;
        api.Call(petExistsInLoft, 1, (LSAPIResponse result, List<PlayerPetDiary> playerPetDiaries, bool hasNext) =>
        {
            if (playerPetDiaries.Any())
            {                
                LSPetDiaryDialog dialog = SE9UIManager.CreateWindow<LSPetDiaryDialog>(string.Empty, true);
                dialog.PlayerPetDiaries = playerPetDiaries;
                dialog.HasNext = hasNext;
                // Page 1 matches the page requested in the call above.
                dialog.PageCount = 1;
                dialog.Show();
            }
            else
            {
                ShowErrorDialog();
            }
            // The loading animation is dismissed after either dialog is created.
            loadingAnim.Dismiss();
        });
    }
}
