/*
 * Replaces each material's main texture with an array texture sharing its name prefix, at start or
 * on OnTextureSwitch.
 */
using UnityEngine;
using System.Collections;

public class LSTextureSwicth : MonoBehaviour
{
	public bool immediateSwitch;
	public Texture2D[] textures;
	
	void Start()
	{
		if(immediateSwitch)
		{
			OnTextureSwitch();
		}
	}
	
	public void OnTextureSwitch()
	{
		StartCoroutine("Switch");
	}
	
	IEnumerator Switch()
	{
		Material[] mats = renderer.materials;
		foreach(Material mat in mats)
		{
			// Example: "wall_a" gives prefix "wall", and the first array texture starting with
			// "wall" replaces it; no match leaves the material unchanged.
			string matnameSplitted = GetFirstFromSplit(mat.mainTexture.name, '_');
			foreach(Texture2D tex in textures)
			{
				if(tex.name.StartsWith(matnameSplitted))
				{
					mat.mainTexture = tex;
					break;
				}
			}
		}
		yield return null;
	}
	
	private string GetFirstFromSplit(string input, char delimiter)
	{
		int index = input.IndexOf(delimiter);
		return (index != -1) ? input.Substring(0,index) : input;
	}
}
