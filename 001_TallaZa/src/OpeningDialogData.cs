/*
 * Serializable data for the opening dialog: a list of narrated lines, each with its narrator, an
 * id and a localization key for its text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class NarationDialogData
{
    public enum NaratorType
    {
        Story,
        Lewis,
        Alice,
    };
    public NaratorType  narator ;
    public int id ;
    public string text = "Enter text...";
}

public class OpeningDialogData : UnityEngine.ScriptableObject
{
    public List<NarationDialogData> dialogs = new List<NarationDialogData>();
}
