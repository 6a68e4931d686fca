/// <summary>
/// Exposes a fixed game number and game name through read-only static properties; nothing here
/// changes either value.
/// </summary>
public class LSHSPGameInfomation
{
    //管理番号
    private static int m_iGameNo = 10255;

    //ゲーム名
    private static string m_strGameName = "SJLGGARDEN";

    public static int GameNo
    {
        get
        {
            return LSHSPGameInfomation.m_iGameNo;
        }
    }

    public static string GameName
    {
        get
        {
            return LSHSPGameInfomation.m_strGameName;
        }
    }
}
