/// <summary>
/// お披露目演出が参照してるタイミング一覧
/// </summary>
public enum OpeningAnimationTiming
{
    ///<summary>お披露目演出開始</summary>
    Start = 0,

    ///<summary>アリスが寝室に戻る直前</summary>
    BeforeAliceWakeup = 1,

    ///<summary>アリスが寝室から飛んで戻って来た時に着地した時</summary>
    AliceAwakeEnd = 2,

    ///<summary>窓が開け始める直前</summary>
    BeforeWindowOpen = 3,

    ///<summary>窓が開き切った後</summary>
    WindowOpengEnd = 4,
}
