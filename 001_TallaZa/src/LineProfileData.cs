/// <summary>
/// Holds the saved profile fields; TryCheckNeedOfHSPMemberNoFix returns false only when
/// HSPCore.GetInstance() is null, and sets its flag only outside the editor, for a non-guest whose
/// member number equals sno and whose hashed member number equals encryptedMidAsMemberNo.
/// </summary>
public class LineProfileData
{
    public string encryptedMidAsMemberNo;
    public string sno;
    public HSPDetailedProfile.HSPGender gender;
    public int age = 0;
    /// <summary>
    /// -1 marks the player type as unset; IsValidProfileSaved rejects it.
    /// </summary>
    public int playerType = -1;

    public LineProfileData ()
    {

    }
    
    public bool TryCheckNeedOfHSPMemberNoFix(out bool needsToFixHSPMemberNo)
    {
        needsToFixHSPMemberNo = false;
        if (UnityEngine.Application.isEditor) {
            return true;
        }
        HSPCore hspCore = HSPCore.GetInstance();
        if (hspCore == null) {
            return false;
        }
        string hspMemberNo = hspCore.GetMemberNo().ToString();
        if (hspMemberNo != sno) {
            return true;
        }
        LSHSPManager lshspManager = LSHSPManager.Instance;
        if (lshspManager.LoggedInAsGuest) {
            return true;
        }
        string saveDataEncryptedMid = LSHSPUtil.HashMid(hspMemberNo);
        needsToFixHSPMemberNo = saveDataEncryptedMid == encryptedMidAsMemberNo;
        return true;
    }
}
