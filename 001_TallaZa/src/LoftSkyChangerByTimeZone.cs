/*
 * Time-zone changer that draws a quad with its own mesh and material and lets the shader blend two
 * textures. PrepareMesh must run before base.Start, because registering can call SwitchImage and
 * RefreshAlpha, and both write to the material. SwitchImage puts the previous zone's texture in
 * _BlendedTex and the new zone's texture in _BlendingTex. The fade then drives _Factor from 0 to
 * 1.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class LoftSkyChangerByTimeZone : ImageChangerByTimeZoneBase
{
	[SE9ResourcePath(typeof(Texture2D))]
	public string[] textureSchedules;
	public Shader shader;
	public float uvBegin = 0.0f;
	public float uvEnd = 1.0f;
	public bool useScheduledResource = true;
	
	private Mesh mesh;
	private Material material;

	protected override void Start()
	{
		this.PrepareMesh();

		base.Start();
	}

	private void PrepareMesh()
	{
		// A unit-wide quad hanging below the origin: x runs from -0.5 to 0.5 and y from 0 to -1.
		var verts = new Vector3[]{
			new Vector3(0.5f, 0.0f, 0.0f),
			new Vector3(0.5f, -1.0f, 0.0f),
			new Vector3(-0.5f, -1.0f, 0.0f),
			new Vector3(-0.5f, 0.0f, 0.0f)
		};

		var tris = new int[] { 0, 1, 2, 0, 2, 3 };

		var uvs = new Vector2[]{
			new Vector2(1.0f, uvEnd),
			new Vector2(0.0f, uvBegin),
			new Vector2(0.0f, uvBegin),
			new Vector2(1.0f, uvEnd)
		};

		mesh = new Mesh();
		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		var mf = GetComponent<MeshFilter>();
		mf.sharedMesh = mesh;

		material = new Material(shader);
		var mr = GetComponent<MeshRenderer>();
		mr.sharedMaterial = material;
	}

    protected override void RefreshAlpha(float factor)
    {
        material.SetFloat("_Factor", factor);
    }

    protected override int GetNumSchedules()
    {
        return textureSchedules.Length;
    }

    protected override void SwitchImage(int timeZoneIdx)
	{
		// Previous zone, wrapping around: with 5 textures, zone 0 gives (0 + 5 - 1) % 5 = 4.
		var idx = (timeZoneIdx + textureSchedules.Length - 1) % textureSchedules.Length;
		material.SetTexture("_BlendedTex", LoadTexture(idx));
		material.SetTexture("_BlendingTex", LoadTexture(timeZoneIdx));
	}

	private Texture2D LoadTexture(int idx)
	{
		var pth = textureSchedules[idx];
		if (useScheduledResource) {
			return LSInjectableResources.Load<Texture2D>(pth);
		} else {
			return Resources.Load<Texture2D>(pth);
		}
	}
}
