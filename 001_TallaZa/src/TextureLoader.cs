/*
 * Loads a Texture2D from Resources into the UITexture on the same object when enabled and clears
 * mainTexture when disabled, running Start first from Load and Unload so the UITexture is found
 * before OnEnable's load.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TextureLoader : MonoBehaviour
{
	public string texturePath;
	
	private UITexture uiTex;
	private Texture2D tex;
	private bool started = false;
	
	public bool loadOnEnable = true;
	public bool unloadOnDisable = true;

	void Start()
	{
		if (started) return;
		started = true;

		uiTex = uiTex ?? GetComponent<UITexture>();
		
		// 最初から description で non-active になっている場合、
		// テクスチャ設定が保存されてしまうのを防ぐため
		if (! gameObject.activeInHierarchy && uiTex != null)
			uiTex.mainTexture = null;
	}

	void OnEnable()
	{
		if (loadOnEnable) {
			LoadTexture();
		}
	}
	
	void OnDisable()
	{
		if (unloadOnDisable) {
			UnloadTexture();
		}
	}
	
	public void LoadTexture()
	{
		if (! started) Start();
		if (string.IsNullOrEmpty(texturePath)) return;
		
		tex = Resources.Load(texturePath, typeof(Texture2D)) as Texture2D;

		if (uiTex != null)
		{
			uiTex.mainTexture = tex;
		}
	}
	
	public void UnloadTexture()
	{
		if (! started) Start();

		// Unlike loading, clearing depends neither on texturePath nor on a texture having been
		// loaded.
		if (uiTex != null)
		{
			uiTex.mainTexture = null;
		}
		
		tex = null;
	}
	
	private void OnValidate()
	{
		// この処理は、Unityエディタ内での非実行時に行われる.
		// ただし OnDisable によってテクスチャがオフになったオブジェクトは、
		// uiTex シリアライズフィールドが null になっている可能性があるために、
		// 先に OnDisable によってリソースをロードしなおす.
		if (gameObject.activeInHierarchy)
		{
			// Unloading first means an emptied texturePath leaves the UITexture without a texture
			// instead of keeping the old one.
			UnloadTexture();
			LoadTexture();
		}
	}
}
