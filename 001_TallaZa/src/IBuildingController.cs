using UnityEngine;

/// <summary>
/// 街に置かれた建物オブジェクト (建物・壁紙・床・ピン) のコントローラー。
/// 建物をタップしたときのサイドパネル (LSPanelBuildingUtility など) から使う。
/// </summary>
public interface IBuildingController
{
	/// <summary>このオブジェクトが表す建物のデータ</summary>
	PlayerBuilding PlayerBuilding { get; }

	/// <summary>置かれているレーン</summary>
	BuildingLaneType LaneType { get; }

	/// <summary>サイドパネルが開いた</summary>
	void OnSidePanelShow();

	/// <summary>サイドパネルが閉じた</summary>
	void OnSidePanelHide();

	GameObject gameObject { get; }

	Transform transform { get; }
}
