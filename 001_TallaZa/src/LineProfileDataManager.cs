/*
 * Saves and loads one LineProfileData record in the file line_profile.xml through SE9SaveManager.
 * Each call makes its own SE9SaveManager and nothing is cached, so every read loads the file
 * again. Both public readers pass false to LoadProfileData, so they return null when no profile
 * can be loaded.
 */
using System;

public class LineProfileDataManager
{
    private const string SAVE_FILE_NAME = "line_profile.xml";

    public LineProfileDataManager ()
    {
    }

    public LineProfileData GetLineProfileData()
    {
        return LoadProfileData(false);
    }

    public bool IsValidProfileSaved()
    {
        LineProfileData profile = LoadProfileData(false);
        if (profile == null)
        {
            return false;
        }
        // A profile counts as valid only when both identifier strings are non-empty and playerType
        // has been changed from its default of -1.
        if (string.IsNullOrEmpty(profile.encryptedMidAsMemberNo) || string.IsNullOrEmpty(profile.sno) || profile.playerType == -1)
        {
            return false;
        }
        return true;
    }

    public void Save(string hspMemberNo, string sno, int playerType, int age=0, HSPDetailedProfile.HSPGender gender=default(HSPDetailedProfile.HSPGender))
    {
        LineProfileData profile = new LineProfileData();
        // The hspMemberNo argument is stored as given in encryptedMidAsMemberNo; this method does
        // not hash it.
        profile.encryptedMidAsMemberNo = hspMemberNo;
        profile.sno = sno;
        profile.playerType = playerType;
        profile.age = age;
        profile.gender = gender;
        Save(profile);
    }

    public void Save(LineProfileData profile)
    {
        SE9SaveManager saveManager = new SE9SaveManager();
        saveManager.Save<LineProfileData>(profile, SAVE_FILE_NAME);
    }

    private LineProfileData LoadProfileData (bool createNewIfNone)
    {
        SE9SaveManager saveManager = new SE9SaveManager ();
        LineProfileData profile = null;
        try
        {
            profile = saveManager.Load<LineProfileData>(SAVE_FILE_NAME, createNewIfNone);
        }
        catch(Exception e)
        {
            // A failed load is logged and swallowed, leaving profile null for the caller.
            UnityEngine.Debug.LogError(e);
        }
        if (createNewIfNone && (profile == null)) {
            profile = new LineProfileData();
        }
        return profile;
    }
}
