/*
 * Shows the player's marbles against a required amount and switches the background sprite between
 * enough and short. Initialize stores the amount and refreshes the labels by default.
 */
using UnityEngine;
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;

public class LSUIShortOfMarbleMaterial : MonoBehaviour
{
    public LSUILabel uiCurrentQuantity;
    public LSUILabel uiRequiredQuantity;
    public UISprite uiBackground;
    public string backgroundSpriteIfEnough;
    public string backgroundSpriteIfShort;

    public int RequiredQuantity { get; set; }

    public void Initialize(int requiredQuantity, bool update = true)
    {
        this.RequiredQuantity = requiredQuantity;

        if (update)
        {
            this.UpdateUI();
        }
    }

    public void UpdateUI()
    {
        var player = LSGameManager.GameContext.Player;

        this.uiCurrentQuantity.text = player.Marble.ToString();
        this.uiRequiredQuantity.text = this.RequiredQuantity.ToString();
        // Marble is cast to int before comparing, and short means strictly below the requirement,
        // so an equal count gets the enough sprite.
        this.uiBackground.spriteName = ((int)player.Marble < this.RequiredQuantity) ? this.backgroundSpriteIfShort : this.backgroundSpriteIfEnough;
    }
}
