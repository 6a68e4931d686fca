/*
 * Shows the remaining time for the player's egg or larva on a counting label. The label refreshes
 * each time the component is enabled and each time the game manager reports that the application
 * resumed. The resume subscription is added in OnEnable and removed in OnDisable and OnDestroy.
 */
using System;
using UnityEngine;
using TallaZa.Data;

public class LSPetActionIconController : MonoBehaviour
{

    public SE9CountingLabel timerLabel;

#region OnDisabled Event
    public event Action<LSStockIconController> OnDisabled;

    void OnDestroy () {
        if (gameManager != null) {
            gameManager.OnApplicationResumed -= OnValueChanged;
        }
    }
#endregion

    private LSGameManager gameManager;

    void OnEnable(){
        OnValueChanged();
        if(gameManager==null){
            gameManager = LSGameManager.Instance;
        }
        // Removing the handler before adding it keeps a single subscription if OnEnable runs again
        // with no OnDisable in between.
        gameManager.OnApplicationResumed -= OnValueChanged;

        gameManager.OnApplicationResumed += OnValueChanged;
    }

    void OnDisable ()
    {
        if (gameManager != null) {
            gameManager.OnApplicationResumed -= OnValueChanged;
        }
    }

    public void OnValueChanged()
    {

        if (timerLabel != null)
        {
            PetManager petManager = SE9Singleton<PetManager>.Instance;
            var pet = petManager.PlayerEggOrLarva;

            // Stays 0 when there is no egg or larva, or when its status is none of the four
            // listed, so the label then counts from zero.
            int remain = 0;
            if(pet!=null) {
                switch(pet.Status){
                case pet_status.Egg:
                case pet_status.Larva:
                    remain = petManager.GetActionTime();
                    break;
                case pet_status.EvolveForLarva:
                case pet_status.EvolveForPet:
                    remain = petManager.GetRemainEvolutionTime();
                    break;
                }
            }
            timerLabel.Value = remain;
            timerLabel.StartCount();
        }
    }

}
