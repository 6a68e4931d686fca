/*
 * Loads an SsAnimation from Resources into the SsSprite on the same object when enabled and clears
 * it, with the renderer's material, when disabled. Start is guarded by the started flag so Load
 * and Unload can run it first, because OnEnable precedes Start and the sprite must be looked up
 * before use.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SsAnimationLoader : MonoBehaviour
{
	public string animationPath;

	private SsSprite sprite;
	private SsAnimation anim;
	private bool started = false;
	
	public bool loadOnEnable = true;
	public bool unloadOnDisable = true;
	
	void Start()
	{
		if (started) return;
		started = true;
	
		sprite = sprite ?? GetComponent<SsSprite>();
		
		// 最初から description で non-active になっている場合、
		// アニメーション設定が保存されてしまうのを防ぐため
		if (! gameObject.activeInHierarchy)
		{
			if (sprite != null)
				sprite.Animation = null;
			
			if (renderer != null)
				renderer.material = null;
		}
	}

	void OnEnable()
	{
		if (loadOnEnable) {
			LoadSsAnimation();
		}
	}
	
	void OnDisable()
	{
		if (unloadOnDisable) {
			UnloadSsAnimation();
		}
	}
	
	private void LoadSsAnimation()
	{
		if (! started) Start();
		if (string.IsNullOrEmpty(animationPath)) return;

		anim = Resources.Load(animationPath, typeof(SsAnimation)) as SsAnimation;

		if (sprite != null)
		{
			sprite.Animation = anim;
		}
	}
	
	private void UnloadSsAnimation()
	{
		if (! started) Start();

		// Only an animation this component loaded is cleared; if nothing was loaded, the sprite
		// and material are left alone.
		if (anim == null) return;

		if (sprite != null)
		{
			sprite.Animation = null;
		}
		
		if (renderer != null)
		{
			renderer.material = null;
		}
		
		anim = null;
	}
	
	private void OnValidate()
	{
		// この処理は、Unityエディタ内での非実行時に行われる.
		// ただし OnDisable によって SsAnimation が解放されたオブジェクトは、
		// anim シリアライズフィールドが null になっている可能性があるために、
		// 先に OnDisable によってリソースをロードしなおす.
		if (gameObject.activeInHierarchy)
		{
			LoadSsAnimation();
		}
	}
}
