/*
 * Controls the single bubble icon over a resident. Many icon types can be active at once, but only
 * the active type that comes first in the priority list is shown. The icon object is taken from a
 * shared pool on first need and returned when the resident is destroyed. Each LateUpdate projects
 * a point above the sprite from the main 3D camera into the 2D icon camera and hides the icon when
 * it is off screen. Taps call only the handlers for the type being shown, so a handler for a
 * hidden type waits until that type is the one shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResidentIconController : MonoBehaviour
{
	/// <summary>
	/// A point in the sprite's local space, above the character, that the icon is placed over.
	/// </summary>
	private static readonly Vector3 LOCAL_3D_ICON_POSITION = new Vector3(0f, 110f, -20f);

	/// <summary>
	/// Added in the icon's local space after projection.
	/// </summary>
	private static readonly Vector3 GLOBAL_3D_ICON_POSITION_OFFSET = new Vector3(0f, 40f, 0f);

	/// <summary>
	/// Earlier entries win. None and any type left out of this list are never shown.
	/// </summary>
	private static readonly ResidentIconType[] ICON_PRIORITY_ORDER = new ResidentIconType[11]
	{
		ResidentIconType.Riding,
		ResidentIconType.ThankYou,
		ResidentIconType.Hello,
		ResidentIconType.Quest,
		ResidentIconType.LackOfFoods,
		ResidentIconType.LackOfGoods,
		ResidentIconType.LackOfLeisure,
		ResidentIconType.Birthday,
		ResidentIconType.LookingForOther,
		ResidentIconType.LookingForShop,
		ResidentIconType.JheonHelp
	};

	[SerializeField]
	private UIAtlas atlas;

	[SerializeField]
	private ResidentIconNames iconNames;

	private Transform iconTrans;

	private UISprite iconSprite;

	private Collider iconCollider;

	private Transform baseTrans;

	private ResidentIconType shownType;

	/// <summary>
	/// Both arrays are indexed by the enum's integer value and sized by the number of values, so
	/// each value's integer must be below that count.
	/// </summary>
	private bool[] iconsAreActive;

	private EventHandler<ResidentIconEventArgs>[] tappedHandlers;

	private Camera main3DCamera;

	private Camera icon2DCamera;

	private LSScrollManager scrollManager;

	[SerializeField]
	private float marginToDisableOutOfScreen = 500f;

	public static ResidentIconController Get(PlayerCharacter resident)
	{
		GameObject residentObject = CharacterObjectManager.Instance.Get(resident);
		return Get(residentObject);
	}

	public static ResidentIconController Get(GameObject residentObject)
	{
		if (residentObject == null)
		{
			return null;
		}
		return residentObject.GetComponent<ResidentIconController>();
	}

	private void Awake()
	{
		int length = Enum.GetValues(typeof(ResidentIconType)).Length;
		iconsAreActive = new bool[length];
		tappedHandlers = new EventHandler<ResidentIconEventArgs>[length];
		LSGameManager instance = LSGameManager.Instance;
		main3DCamera = instance.main3dCamera.camera;
		icon2DCamera = instance.Icon2dCamera.camera;
		scrollManager = SE9Singleton<LSScrollManager>.Instance;
		CharacterSprite component = GetComponent<CharacterSprite>();
		baseTrans = component.SsSprite.transform;
		CharacterSprite sprite = GetComponent<CharacterSprite>();
		// The icon is shown or hidden along with the character sprite's renderer.
		sprite.OnRendererStatusChanged += delegate
		{
			if (iconTrans != null)
			{
				iconTrans.gameObject.SetActive(sprite.Shown);
			}
		};
	}

	private void Start()
	{
		UpdateShownIcon();
	}

	private void LateUpdate()
	{
		Reposition();
	}

	private void Reposition()
	{
		if (!(iconTrans == null))
		{
			// Both the sprite and the collider are turned off when hidden, so an icon that is off
			// screen cannot be tapped either.
			if (shownType != ResidentIconType.None && scrollManager.IsVisibleOnMainCamera(baseTrans, marginToDisableOutOfScreen, true))
			{
				Vector3 lOCAL_3D_ICON_POSITION = LOCAL_3D_ICON_POSITION;
				Vector3 position = baseTrans.TransformPoint(lOCAL_3D_ICON_POSITION);
				Vector3 position2 = main3DCamera.WorldToScreenPoint(position);
				// The position goes from world to screen through the main camera, then from screen
				// to world through the icon camera; the icon keeps its own z.
				Vector3 position3 = icon2DCamera.camera.ScreenToWorldPoint(position2);
				iconTrans.position = new Vector3(position3.x, position3.y, iconTrans.transform.position.z);
				iconTrans.localPosition += GLOBAL_3D_ICON_POSITION_OFFSET;
				iconSprite.enabled = true;
				iconCollider.enabled = true;
			}
			else
			{
				iconSprite.enabled = false;
				iconCollider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Subscribes only when an icon already exists, since CreateIconObject subscribes on its own
	/// when it makes one.
	/// </summary>
	private void OnEnable()
	{
		if (iconTrans != null)
		{
			UIEventListener.Get(iconTrans.gameObject).onClick += OnIconClick;
		}
	}

	private void OnDisable()
	{
		if (iconTrans != null)
		{
			UIEventListener.Get(iconTrans.gameObject).onClick -= OnIconClick;
		}
	}

	/// <summary>
	/// Activating a type that is already active does nothing and does not refresh the icon.
	/// </summary>
	public void Activate(ResidentIconType type)
	{
		if (!iconsAreActive[(int)type])
		{
			iconsAreActive[(int)type] = true;
			UpdateShownIcon();
		}
	}

	public void ActivateTemporarily(ResidentIconType type, float durationSeconds)
	{
		StartCoroutine(_ActivateTemporarily(type, durationSeconds));
	}

	/// <summary>
	/// The type is turned off when the wait ends even if it was already active before, so a type
	/// activated and then shown for 2 seconds is off after those 2 seconds.
	/// </summary>
	private IEnumerator _ActivateTemporarily(ResidentIconType type, float durationSeconds)
	{
		Activate(type);
		yield return new WaitForSeconds(durationSeconds);
		Inactivate(type);
	}

	/// <summary>
	/// By default the type's tap handlers stay registered for its next activation.
	/// </summary>
	public void Inactivate(ResidentIconType type, bool resetTappedDelegates = false)
	{
		if (iconsAreActive[(int)type])
		{
			iconsAreActive[(int)type] = false;
			if (resetTappedDelegates)
			{
				tappedHandlers[(int)type] = null;
			}
			UpdateShownIcon();
		}
	}

	public bool IconIsActive(ResidentIconType type)
	{
		return iconsAreActive[(int)type];
	}

	public bool IconIsShown(ResidentIconType type)
	{
		return shownType == type;
	}

	private void UpdateShownIcon()
	{
		// Takes the first active type in priority order, so with ThankYou and LookingForOther both
		// active, ThankYou is shown.
		ResidentIconType residentIconType = ResidentIconType.None;
		ResidentIconType[] iCON_PRIORITY_ORDER = ICON_PRIORITY_ORDER;
		foreach (ResidentIconType residentIconType2 in iCON_PRIORITY_ORDER)
		{
			if (iconsAreActive[(int)residentIconType2])
			{
				residentIconType = residentIconType2;
				break;
			}
		}
		if (residentIconType == ResidentIconType.None)
		{
			if (iconTrans != null)
			{
				iconTrans.gameObject.SetActive(false);
			}
			shownType = ResidentIconType.None;
		}
		else if (residentIconType != shownType)
		{
			if (iconTrans == null)
			{
				CreateIconObject();
			}
			// The object is turned off while its sprite name and size change, then turned on
			// again.
			iconTrans.gameObject.SetActive(false);
			iconSprite.spriteName = iconNames[residentIconType];
			iconSprite.MakePixelPerfect();
			iconTrans.gameObject.SetActive(true);
			shownType = residentIconType;
		}
		float z;
		// Quest icons get z of -1 and all others 0. This runs on every refresh, including when
		// nothing is shown.
		if (residentIconType == ResidentIconType.Quest)
		{
			z = -1f;
		}
		else
		{
			z = 0f;
		}
		if (iconTrans != null)
		{
			Vector3 localPosition = iconTrans.localPosition;
			localPosition.z = z;
			iconTrans.localPosition = localPosition;
		}
	}

	private void OnIconClick(GameObject icon)
	{
		if (tappedHandlers[(int)shownType] != null)
		{
			ResidentIconEventArgs e = new ResidentIconEventArgs(base.gameObject, shownType);
			tappedHandlers[(int)shownType](this, e);
		}
	}

	public void AddTappedDelegate(ResidentIconType type, EventHandler<ResidentIconEventArgs> handler)
	{
		// Adds to the handlers already registered for the type instead of replacing them.
		tappedHandlers[(int)type] = (EventHandler<ResidentIconEventArgs>)Delegate.Combine(tappedHandlers[(int)type], handler);
	}

	public void SetTappedDelegate(ResidentIconType type, EventHandler<ResidentIconEventArgs> handler)
	{
		// Replaces every handler registered for the type.
		tappedHandlers[(int)type] = handler;
	}

	public void AddOneTimeTappedDelegate(ResidentIconType type, EventHandler<ResidentIconEventArgs> oneTimeHandler)
	{
		EventHandler<ResidentIconEventArgs> handler = null;
		// The handler variable is assigned before it can run, so the wrapper removes itself after
		// calling the given handler once.
		handler = delegate(object s, ResidentIconEventArgs e)
		{
			oneTimeHandler(s, e);
			RemoveTappedDelegate(type, handler);
		};
		AddTappedDelegate(type, handler);
	}

	public void RemoveTappedDelegate(ResidentIconType type, EventHandler<ResidentIconEventArgs> handler)
	{
		tappedHandlers[(int)type] = (EventHandler<ResidentIconEventArgs>)Delegate.Remove(tappedHandlers[(int)type], handler);
	}

	/// <summary>
	/// Shows the bubble and ends when the player taps it; the bubble is hidden again after the tap.
	/// </summary>
	public IEnumerator WaitForUserAction(ResidentIconType type)
	{
		bool tapped = false;
		AddOneTimeTappedDelegate(type, delegate { tapped = true; });
		Activate(type);
		// Checked once per frame. Because taps reach only the shown type, this waits for as long
		// as a higher-priority icon covers the bubble.
		while (!tapped)
		{
			yield return null;
		}
		Inactivate(type);
	}

	private void OnDestroy()
	{
		// The icon goes back to the pool unless the game is quitting or relaunching.
		if (!LSGameManager.applicationQuit && LSGameManager.GameState != LSGameState.ReLaunching && iconTrans != null)
		{
			UIEventListener.Get(iconTrans.gameObject).onClick -= OnIconClick;
			CharacterObjectManager.Instance.residentIconPool.Save(iconTrans.gameObject);
		}
	}

	private void CreateIconObject()
	{
		// Does nothing when an icon already exists, so a resident never holds two pooled icons.
		if (!(iconTrans != null))
		{
			GameObject gameObject = CharacterObjectManager.Instance.residentIconPool.Get(false);
			iconTrans = gameObject.transform;
			iconSprite = gameObject.GetComponentInChildren(typeof(UISprite)) as UISprite;
			iconCollider = gameObject.collider;
			UIEventListener.Get(gameObject).onClick += OnIconClick;
			iconSprite.atlas = atlas;
		}
	}
}
