/*
 * Time-zone changer that stacks two NGUI UITextures. The back texture uses backShaderName and
 * shows the previous zone's image. The front texture uses a transparent shader and fades in the
 * new zone's image over it. Both are created in Start before base.Start registers the component,
 * and the front one sits 0.001 lower on Z.
 */
using UnityEngine;

public class TextureChangerByTimeZone : ImageChangerByTimeZoneBase
{
	const string FADING_IN_SHADER = "Unlit/Transparent Colored";
	[SE9ResourcePath]
    public string[] textureSchedules;
	[SerializeField] private int baseZ;
	[SerializeField] private UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	[SerializeField] private string backShaderName = "Unlit/Texture";

    private UITexture activeTexture;
	private UITexture fadingInTexture;

	protected override void Start()
	{
		activeTexture = this.PrepareTexture("activeTexture", backShaderName, baseZ + 0.001f);
		fadingInTexture = this.PrepareTexture("fadingInTexture", FADING_IN_SHADER, baseZ + 0.000f);

		base.Start();
	}

	private UITexture PrepareTexture(string name, string shaderName, float z)
	{
		var obj = NGUITools.AddChild(this.gameObject);
		obj.name = name;
		var tex = obj.AddComponent<UITexture>();
		tex.pivot = this.pivot;
		obj.transform.localPosition = new Vector3(0, 0, z);
		tex.shader = Shader.Find(shaderName);
		return tex;
	}

    protected override int GetNumSchedules()
    {
        return textureSchedules.Length;
    }

    protected override void RefreshAlpha(float factor)
    {
        fadingInTexture.alpha = factor;
        activeTexture.alpha = 1.0f;
	}

	protected override void SwitchImage(int timeZoneIdx)
    {
        // Previous zone index, wrapping around: zone 0 with 4 textures gives 3.
        var scheduleIdx = (timeZoneIdx + textureSchedules.Length - 1) % textureSchedules.Length;
        activeTexture.mainTexture = LoadTexture(scheduleIdx);
        fadingInTexture.mainTexture = LoadTexture(timeZoneIdx);
	}

	private Texture2D LoadTexture(int idx)
	{
		return LSInjectableResources.Load<Texture2D>(textureSchedules[idx]);
	}
}
