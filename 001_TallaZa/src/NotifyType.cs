public enum NotifyType
{
    /// <summary>
    /// 建設建て中？
    /// </summary>
    BuildDeployment,

    /// <summary>
    /// 建物のLVUP可能？
    /// </summary>
    UpgadeBuilding,

    /// <summary>
    /// クラフト完成？
    /// </summary>
    CraftCreate,

    /// <summary>
    /// 回収できるお店ある？
    /// </summary>
    AllShopsGetCollectable,

    /// <summary>
    /// ハラぺこメーター無くなりそう？
    /// </summary>
    HarapekoLimit,

    /// <summary>
    /// ミッション時間切れ？
    /// </summary>
    MissionTimeOut,

    /// <summary>
    /// This member has no summary; its name is kept as is and its value depends on position.
    /// </summary>
    Mission108,

    /// <summary>
    /// ペットに関する何か
    /// </summary>
    Pet,

    /// <summary>
    ///  ログインボーナスを受け取れるかどうか？
    /// </summary>
    LoginBonus,

    /// <summary>
    /// 建物のレベルアップが完了したか
    /// </summary>
    LevelChangeBuilding,
}
