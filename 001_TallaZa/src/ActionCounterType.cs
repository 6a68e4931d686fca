/// <summary>
/// ActionCounterSender が数える操作の種類。
/// </summary>
public enum ActionCounterType
{
	SCENE_CHANGE,	// 街の移動
}
