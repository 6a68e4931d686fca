using UnityEngine;

/// <summary>
/// ワークショップ画面で建物情報を表示する為のListView
/// </summary>
public class LSWorkShopListView : SE9UIListView
{
}
