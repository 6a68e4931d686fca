/*
 * Assigns the loaded Mesh to the MeshFilter's sharedMesh and clears both mesh and sharedMesh when
 * references are removed; OnValidate looks up the MeshFilter that RequireComponent guarantees.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class LSMeshScheduler : LSAssetLoader<Mesh>
{
	public MeshFilter meshFilter;
	
	public override void Load(bool force = false)
	{
		base.Load(force);

		meshFilter.sharedMesh = asset;
	}

	public override void RemoveReferences()
	{
		base.RemoveReferences();

		if (meshFilter != null) 
			meshFilter.sharedMesh = meshFilter.mesh = null;
	}
	
	/// <summary> Inspector 変更時に必要に応じて参照を探す.</summary>
	public override void OnValidate()
	{
		base.OnValidate();

		if (meshFilter == null) meshFilter = GetComponent<MeshFilter>();
	}
}
