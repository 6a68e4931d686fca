/*
 * Loads one asset of type T from assetPath, through LSInjectableResources or Resources.Load
 * depending on useScheduledResource, at the lifecycle point chosen by loadTrigger, and drops the
 * reference on disable. Awake, Start and OnEnable each pass their trigger to LoadIf, which calls
 * Load only on a match. The started and enabledOnce flags let OnEnableIfStartedOtherwiseOnStart
 * load once per enable. Subclasses override Load and RemoveReferences to push the asset into, or
 * clear it from, a component on the same object.
 */
using UnityEngine;

/// <summary>asset の生成・消滅制御を取り扱う.</summary>
/// <remarks>
/// editor 拡張している都合で 上記用途を GameObject に追加したコンポーネント経由で制御したい構成にしている.
/// </remarks>
public class LSAssetLoader<T> : MonoBehaviour where T : Object
{
	public enum LoadTriggers
	{
		None = 0x00,
		OnAwake,
		OnStart,
		OnEnable,
		OnEnableIfStartedOtherwiseOnStart,
	}

	[SerializeField, SE9ResourcePath] private string assetPath;
	protected T asset;
	protected bool started = false;
	protected bool enabledOnce = false;

	public LoadTriggers loadTrigger = LoadTriggers.OnEnableIfStartedOtherwiseOnStart;

	public bool useScheduledResource = true;
	public bool removeReferencesOnDisable = true;

	/// <summary>アセットのパス.</summary>
	public string AssetPath
	{
		get { return assetPath; }
		set
		{
			if (assetPath != value)
			{
				// A path change only drops the current reference; nothing is fetched until the
				// next Load, which then proceeds because asset is null.
				if (asset != null)
					RemoveReferences();		// 挙動は未確認。

				assetPath = value;
			}
		}
	}

	/// <summary>アセットの読み込み.</summary>
	/// <param name="force">既にアセット読み込まれている場合、再読み込みするか.</param>
	public virtual void Load(bool force = false)
	{
		if (!force && asset != null) return;
		
		// An empty or null path gives a null asset rather than a failed load, so subclasses go on
		// to assign null to their target.
		if (string.IsNullOrEmpty(assetPath))
			asset = null;
		else if (useScheduledResource)
			asset = LSInjectableResources.Load<T>(assetPath);
		else
			asset = Resources.Load<T>(assetPath);
	}

	/// <summary>参照を削除する.</summary>
	public virtual void RemoveReferences()
	{
		asset = null;
	}

	#region Unity Event Receiver (override them as you need)

	protected virtual void Awake()
	{
		if (Application.isEditor)	// editorの前回状態が保存/再現される挙動への対策
			RemoveReferences();

		LoadIf(LoadTriggers.OnAwake);
	}

	protected virtual void Start()
	{
		started = true;

		LoadIf(LoadTriggers.OnStart);

		if (enabledOnce)
			LoadIf(LoadTriggers.OnEnableIfStartedOtherwiseOnStart);
	}

	protected virtual void OnEnable()
	{
		enabledOnce = true;

		LoadIf(LoadTriggers.OnEnable);

		// Unity calls OnEnable before Start, so on the first enable started is still false and
		// Start makes the call; on every later re-enable started is true and the call happens
		// here.
		if (started)
			LoadIf(LoadTriggers.OnEnableIfStartedOtherwiseOnStart);
	}

	protected virtual void OnDisable()
	{
		if (removeReferencesOnDisable)
			RemoveReferences();
	}

	#endregion End of Unity Event Receiver

	#region User's internal logic (you can call them if necessary)

	protected virtual void LoadIf(LoadTriggers trigger)
	{
		// LoadIf is never called with None, so loadTrigger None turns off all automatic loading
		// and only explicit Load calls fetch the asset.
		if (loadTrigger == trigger)
			Load(); // unity3d 的には sharedMaterial 参照初期化の早さが必要なもののみ Awake 調達する. 不用意にアセットを取り出して余計なものをメモリに持たない方針.
	}

	/// <summary>Unity エディタの Inspector の内容が変化したときに呼ばれるイベント.</summary>
	public virtual void OnValidate()
	{
	}

	#endregion End of User's internal logic
}
