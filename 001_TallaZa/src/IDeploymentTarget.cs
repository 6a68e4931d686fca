using UnityEngine;

/// <summary>
/// 配置中のオブジェクト。配置用のボタンやパネル (LSDeploymentTargetFollower, LSDecoControllButton) が追いかける。
/// </summary>
public interface IDeploymentTarget
{
	/// <summary>置かれるレーン</summary>
	BuildingLaneType LaneType { get; }

	/// <summary>占める区画の数</summary>
	int SectionWidth { get; }

	Transform transform { get; }
}
