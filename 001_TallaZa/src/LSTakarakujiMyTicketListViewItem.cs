/*
 * Shows one lottery ticket owned by the player: its set number, six digit sprites, a prize badge
 * and background once the winning check is done, and textures that alternate by row position. The
 * ticket and the winning-check flag are read from the inherited Settings, and ApplySettings throws
 * when no ticket is stored.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

public class LSTakarakujiMyTicketListViewItem : SE9UIListViewItem
{
    [SerializeField] private UILabel uiSetNumber;
    [SerializeField] private UISprite[] uiNumberSprites;
    [SerializeField] private UISprite uiPrizeBadge;
    [SerializeField] private UISprite uiPrizeBackground;
    [SerializeField] private GameObject[] showAfterWinningCheck;

    [Serializable]
    private class OddEvenTextureSwitch
    {
        public UITexture uiTex;
        public Texture texForOdd;
        public Texture texForEven;
    }

    [SerializeField] private OddEvenTextureSwitch[] oddEvenSpriteSwitches;

    private PlayerTakarakujiTicket Ticket
    {
        get { return Settings["Ticket"] as PlayerTakarakujiTicket; }
    }

    private bool DoneWinningCheck
    {
        // The unboxing cast requires a bool to be stored under "DoneWinningCheck".
        get { return (bool) Settings["DoneWinningCheck"]; }
        set { Settings["DoneWinningCheck"] = value; }
    }

    [SerializeField] private LSSpriteImage[] numberIcons;

    public override void ApplySettings()
    {
        if (Ticket == null) throw new InvalidOperationException("Ticket must be set.");

        base.ApplySettings();
        uiSetNumber.text = Ticket.SetNumber;
        // The divisor starts at 100000 and drops by a factor of ten per digit, so the number is
        // always drawn as six digits.
        var digit = (int) Math.Pow(10d, 5d); //六桁
        var ticket = Ticket;
        for (var i = 0; i < 6; i++)
        {
            // Example: 123456 / 100000 % 10 gives 1 and the last pass gives 6; the number 42 is
            // drawn as 000042.
            var digitValue = ticket.Number / digit % 10;
            // numberIcons is indexed by the digit itself, so it needs entries for 0 through 9.
            var icon = numberIcons[digitValue];

            uiNumberSprites[i].SetSpriteImage(icon);

            digit = digit / 10;
        }

        UpdateWinningCheckUI();

        //アイテムの偶数奇数を見て、テクスチャを切り替える
        var siblingIndex = transform.GetSiblingIndex();
        // Sibling index 0 is the first row, so even indices take texForOdd when rows are counted
        // from one.
        var isEven = (siblingIndex % 2) == 0;
        foreach (var oddEvenSpriteSwitch in oddEvenSpriteSwitches)
        {
            if (isEven)
            {
                oddEvenSpriteSwitch.uiTex.mainTexture = oddEvenSpriteSwitch.texForOdd;
            }
            else
            {
                oddEvenSpriteSwitch.uiTex.mainTexture = oddEvenSpriteSwitch.texForEven;
            }
        }
    }

    private void UpdateWinningCheckUI()
    {
        var ticket = Ticket;
        TakarakujiPrize prize;
        // The prize is fetched only after the check is done; no prize or no check hides both the
        // badge and the background.
        if (DoneWinningCheck && ((prize = ticket.GetPrize()) != null))
        {
            //獲得できた時だけ描画する
            //ただし、Spriteが取れないケースもありうる。
            var badge = prize.BadgeSprite;
            if (badge != null)
            {
                badge.LoadWithSmartRefTo(uiPrizeBadge);
                uiPrizeBadge.enabled = true;
            }
            else
            {
                uiPrizeBadge.enabled = false;
            }

            var backGround = prize.BackgroundSprite;
            if (backGround != null)
            {
                backGround.LoadWithSmartRefTo(uiPrizeBackground);
                uiPrizeBackground.enabled = true;
            }
            else
            {
                uiPrizeBackground.enabled = false;
            }
        }
        else
        {
            //はずれ時は表示しない
            uiPrizeBadge.enabled = false;
            uiPrizeBackground.enabled = false;
        }

        //当たりチェック済みの時だけ描画するもの
        for (var i = 0; i < showAfterWinningCheck.Length; i++)
        {
            // These objects are active exactly when the winning check is done, whether or not the
            // ticket won.
            showAfterWinningCheck[i].SetActive(DoneWinningCheck);
        }
    }
}
