/// <summary>
/// Names of the 3D layers that NGUI cameras draw: the town's foreground and the UI camera's own
/// 3D layer (LayerMask.NameToLayer takes them).
/// </summary>
public static class NGUIDepthConstants
{
	public const string LAYER_NAME_FOREGROUND_3D = "Foreground3D";
	public const string LAYER_NAME_UICAMERA_3D = "UICamera3D";
}
