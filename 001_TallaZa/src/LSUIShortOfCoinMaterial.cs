/*
 * Shows the player's coins against a required amount and picks a background sprite for enough or
 * short. A click while short closes open windows and list views and opens the coin exchange menu.
 * Initialize stores the amount and refreshes the labels by default.
 */
using UnityEngine;
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;

public class LSUIShortOfCoinMaterial : MonoBehaviour
{
    public LSUILabel uiCurrentQuantity;
    public LSUILabel uiRequiredQuantity;
    public UISprite uiBackground;
    public string backgroundSpriteIfEnough;
    public string backgroundSpriteIfShort;

    public int RequiredQuantity { get; set; }
    public bool IsCoinEnough
    {
        // Read live from the player on every access, so it reflects coins gained after Initialize.
        // An equal amount counts as enough.
        get
        {
            var player = LSGameManager.GameContext.Player;
            return (player.Coin >= this.RequiredQuantity);
        }
    }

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

        this.uiCurrentQuantity.text = player.Coin.ToString();
        this.uiRequiredQuantity.text = this.RequiredQuantity.ToString();
        this.uiBackground.spriteName = (!this.IsCoinEnough) ? this.backgroundSpriteIfShort : this.backgroundSpriteIfEnough;
    }

    private void OnClick()
    {
        if (!this.IsCoinEnough)
        {
            SE9UIManager.DismissAllWindow();
            SE9UIManager.DismissAllListView();
            LSShopMenuMainPanel.ShowCoinExchangeMenu();
        }
    }
}
