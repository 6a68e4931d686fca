/*
 * Maps each resident balloon icon type to a sprite name string, and defines the event data that
 * pairs a game object with an icon type. The names are public serialized fields, so values set in
 * the inspector replace these defaults. The indexer reads a field each time it is called, so it
 * always returns that field's current value.
 */
using System;
using UnityEngine;

/// <summary>
/// 住人の吹き出し名
/// </summary>
[Serializable]
public class ResidentIconNames
{
    public string birthday = "fukidashi_birthday";
    public string hello = "fukidashi_hello";
    public string lackOfFoods = "fukidashi_food";
    public string lackOfGoods = "fukidashi_deco";
    public string lackOfLeisure = "fukidashi_play";
    public string lookingForOther = "fukidashi_character";
    public string lookingForShop = "fukidashi_shop";
    public string quest = "fukidashi_quest";
    public string thankYou = "fukidashi_thankyou";
    /// <summary>
    /// jheonHelp has the same default as quest, so both types resolve to the same name unless one
    /// field is changed.
    /// </summary>
    public string jheonHelp = "fukidashi_quest";
    /// <summary>
    /// Riding defaults to "hidden" rather than a fukidashi name.
    /// </summary>
    public string riding = "hidden";
    /// <summary>
    /// Returns the current field for the type, e.g. this[ResidentIconType.Quest] gives
    /// "fukidashi_quest" with the defaults.
    /// </summary>
    public string this[ResidentIconType type]
    {
        get
        {
            switch (type)
            {
                case ResidentIconType.Birthday:
                    return birthday;
                case ResidentIconType.Hello:
                    return hello;
                case ResidentIconType.LackOfFoods:
                    return lackOfFoods;
                case ResidentIconType.LackOfGoods:
                    return lackOfGoods;
                case ResidentIconType.LackOfLeisure:
                    return lackOfLeisure;
                case ResidentIconType.LookingForOther:
                    return lookingForOther;
                case ResidentIconType.LookingForShop:
                    return lookingForShop;
                case ResidentIconType.Quest:
                    return quest;
                case ResidentIconType.ThankYou:
                    return thankYou;
                case ResidentIconType.JheonHelp:
                    return jheonHelp;
                case ResidentIconType.Riding:
                    return riding;
                // An enum value with no case logs an error and returns an empty string instead of
                // throwing, so callers must accept an empty name.
                default:
                    SE9Logger.LogError("unknown icon type: " + type);
                    return string.Empty;
            }
        }
    }
}
/// <summary>
/// Data for icon tap events: the resident object and the tapped icon type, as used by the
/// EventHandler that ResidentMoveEvent registers with the icon controller.
/// </summary>
public class ResidentIconEventArgs : EventArgs
{
    public GameObject gameObject;
    public ResidentIconType type;
    public ResidentIconEventArgs(GameObject gameObject, ResidentIconType type)
    {
        this.gameObject = gameObject;
        this.type = type;
    }
}
