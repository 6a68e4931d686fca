/*
 * Row for a mission library group that shows the group name, the story-ticket icon and the
 * required ticket count. It shows the open or release button depending on whether the player owns
 * a record for the group. It hides itself when that record is disabled or when any requirement
 * fails. Release asks for confirmation with the held count, then either spends the tickets and
 * unlocks the group, or opens the short-of-materials dialog with a marble exchange. Open asks the
 * parent panel to list the group's libraries, using the record cached by the last ApplySettings.
 */
using System;
using TallaZa.Data;
using EVVEVEX.Promise;
using System.Linq;
using UnityEngine;

public class LSMissionLibraryGroupsListViewItem : SE9UIListViewItem
{
    public LSUILabel groupNameLabel;
    public GameObject releaseButton;
    public GameObject openButton;
    public LSUILabel ticketCountLabel;
    public UISprite ticketIcon;

    PlayerMissionLibraryGroup playerMissionLibrary;

    /// <summary>
    /// Bound for the ticket icon after pixel-perfect sizing: 30 by 30.
    /// </summary>
    private Vector2 maxSpriteSize = new Vector2(30, 30);

    public MissionLibraryGroup missionLibraryGroupItem
    {
        get { return (MissionLibraryGroup) Settings["MISSION_LIBRARY_GROUP_DATA"]; }
    }


    public override void ApplySettings()
    {
        base.ApplySettings();

        groupNameLabel.text = missionLibraryGroupItem.Name;

        var ticketId = LSGameManager.GameContext.MissionLibrarySettings.StoryTicketItemId;

        var ticket = LSGameManager.GameContext.Items.Get(ticketId);
        if (ticket != null)
        {
            ticketIcon.atlas = ticket.Sprite.Atlas;
            ticketIcon.spriteName = ticket.Sprite.Name;
            // The sprite is first set to native size, then AdjustSpriteSize keeps it within
            // maxSpriteSize.
            ticketIcon.MakePixelPerfect();

            SE9UnityTools.AdjustSpriteSize(ticketIcon, maxSpriteSize);
        }

        playerMissionLibrary = LSGameManager.GameContext.Street.PlayerMissionLibraryGroups.Get(missionLibraryGroupItem);
        // No player record means the group is still locked, so only release is offered.
        if (playerMissionLibrary == null)
        {
            openButton.SetActive(false);
            releaseButton.SetActive(true);
        }
        else
        {
            openButton.SetActive(true);
            releaseButton.SetActive(false);
            
            // A disabled group hides the whole row and returns before the count label and
            // requirement checks.
            if(playerMissionLibrary.Disabled)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        var gameContext = LSGameManager.GameContext;
        // Where is lazy, so the filter is evaluated by the foreach below.
        var requireList = gameContext.MissionLibraryRequires.Where(x => x.MissionLibraryGroupId == missionLibraryGroupItem.Id);

        ticketCountLabel.text = missionLibraryGroupItem.RequiredNumberOfStoryTickets.ToString();

        // Any single unmet requirement hides the row; nothing in ApplySettings turns the row
        // active again.
        foreach (var requireItem in requireList)
        {
            if(!requireItem.IsRequires())
                gameObject.SetActive(false);
        }
    }

    private void ReleaseButtonTap()
    {
        var ConfirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();

        var ticketId = LSGameManager.GameContext.MissionLibrarySettings.StoryTicketItemId;
        var ticket = LSGameManager.GameContext.Items.Get(ticketId);
        // Holding no ticket master data gives a count of 0.
        var itemCount = ticket != null ? LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(ticket.Id) : 0;

        if (ticket != null)
        {
            var localization = Localization.instance;
            // Placeholders: {0} is the group name, {1} the ticket name, {2} the required count.
            var message = " \n" + string.Format(localization.Get("Mission_Library_Unlock_Kakunin"), missionLibraryGroupItem.Name, ticket.Name, missionLibraryGroupItem.RequiredNumberOfStoryTickets.ToString());
            var count = "\n\n" + string.Format(localization.Get("PremiumGacha_GachaTicketQuantity"), itemCount);

            ConfirmDialog.SetTitle(localization.Get("Common_Confirmation"));
            ConfirmDialog.SetMessage(message + count);
            ConfirmDialog.SetDialogType(ConfirmDialogType.Normal);

            // itemCount was captured when the dialog was built, and OK does not read it again.
            ConfirmDialog.OnOkClick += (_) =>
            {
                // Example: required 3 with 5 held spends 3; with 2 held, the shortage dialog opens
                // instead.
                if (itemCount >= missionLibraryGroupItem.RequiredNumberOfStoryTickets)
                {
                    try
                    {
                        PlayerItemSet cache = LSGameManager.GameContext.Street.PlayerItems;
                        //チケット消費
                        cache.DecrementItem(ticket, missionLibraryGroupItem.RequiredNumberOfStoryTickets, PlayerHadItemUsedType.Other);

                        LSGameManager.GameContext.Street.PlayerMissionLibraryGroups.Create(missionLibraryGroupItem);

                        APISingletonModel<LogActionAPI>.Instance.LogReleaseMissionLibraryGroup(missionLibraryGroupItem);

                        // Re-running ApplySettings finds the new record and swaps release for
                        // open.
                        ApplySettings();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                {
                    var window = SE9UIManager.CreateWindow<LSShortOfMaterialsDialog>();
                    var context = LSGameManager.GameContext;
                    // The dialog supplies the item, the short quantity and the marble cost; the
                    // action is tagged BuyStoryTicket for this ticket id.
                    LSShortOfMaterialsDialog.CreateMarbleActionDelegate action =
                        (item, shortQuantity, reqMarble) =>
                        new LSMarbleItemExchangeAction(context, reqMarble, item, shortQuantity, LSMarbleItemExchangeActionPurposeType.BuyStoryTicket, ticketId)
                        ;
                    window.Initialize(ticket, missionLibraryGroupItem.RequiredNumberOfStoryTickets, action);
                    window.Show();
                }


            };
            SE9UIManager.ShowWindow(ConfirmDialog);
        }
        else
        {
            // No dialog is shown when the ticket master data is missing.
            Debug.LogError("ticket null");
        }
    }

    private void OpenMissionLibrariesTap()
    {
        LSMissionLibrariesPanel parentPanel = SE9UIManager.GetShownWindow<LSMissionLibrariesPanel>();
        if (parentPanel != null)
        {
            if(playerMissionLibrary != null && !playerMissionLibrary.Disabled)
                parentPanel.ShowMissionLibraries(missionLibraryGroupItem.Id,
                                             missionLibraryGroupItem.Name);
        }
    }
}
