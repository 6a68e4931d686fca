/*
 * Shows the Jheon character speaking one localized line chosen by ConversationType, typed out once
 * the show animation ends. The first tap finishes the typing, and a tap after typing is done
 * closes the panel.
 */
using System.Collections;
using UnityEngine;

public class LSJheonConversationPanel : LSBasePanel
{
    public CharacterSprite uiJheonSprite;
    public LSAutoType uiMessageTyper;

    Character jheonData;

    public LSJheonConversationType ConversationType
    {
        get;
        set;
    }

    protected override void Awake()
    {
        jheonData = LSGameManager.GameContext.Characters.Get(characters_id.Jheon);
    }

    protected override IEnumerator OnShow()
    {
        // The text is cleared before the show animation so the previous message does not appear
        // while the panel opens.
        uiMessageTyper.ResetText();

        // The character sprite is set only when Awake found Jheon's data; otherwise it keeps
        // whatever model it had.
        if (jheonData != null)
        {
            uiJheonSprite.SetModel(jheonData);
        }

        yield return StartCoroutine(base.OnShow());
        uiMessageTyper.ShowText(Localization.instance.Get(GetMessageKey()));
    }

    void OnTap()
    {
        if (uiMessageTyper.IsTypeFinished)
        {
            Close();
        }
        else
        {
            uiMessageTyper.ForceFinishTyping();
        }
    }

    string GetMessageKey()
    {
        switch (ConversationType)
        {
            case LSJheonConversationType.RequestHelp:
                return "JheonHelp_Message";
            case LSJheonConversationType.ReceiveReward:
                return "JheonReward_Message";
            default:
                return string.Empty;
        }
    }
}
