/*
 * One selectable entry in a cloth-change list. It draws a cloth unit on a character sprite and
 * shows a selected or unselected background. It shows either a price with a coin or marble icon,
 * or a wearing label, depending on whether the resident wears the cloth. It listens to the
 * resident's PartsChanged event so the labels follow outfit changes, and it forwards clicks
 * through OnClicked. Callers set Cloth and Resident and then call UpdateUI; going back to a pool
 * clears that state and unsubscribes from the resident.
 */
using UnityEngine;
using System;

public class LSUIClothChangeClothItem : MonoBehaviour
{
	public Action<LSUIClothChangeClothItem> OnClicked;
	public CharacterSprite uiClothSprite;
	public UISprite uiBackground;
	public GameObject uiPriceComponent;
	public UISprite uiPriceIcon;
	public UILabel uiPriceValue;
	public LSUILabel uiWearingLabel;
	public LSSpriteImage selectedSprite;
	public LSSpriteImage nonSelectedSprite;
	public LSSpriteImage coinIcon;
	public LSSpriteImage marbleIcon;

	public ClothClassTransformSettings hatSettings;
	public ClothClassTransformSettings bodyClothSettings;
	public ClothClassTransformSettings fullClothSettings;
	public ClothClassTransformSettings fullClothWithoutShoesSettings;
	public ClothClassTransformSettings shoesSettings;
	public ClothClassTransformSettings npcFullClothSettings;

	private IClothChangeTarget resident;
	/// <summary>
	/// Motion the sprite had when Start first ran; restored for every resident except the
	/// Caterpillar id.
	/// </summary>
	private CharacterMotion initialClothMotion;
	/// <summary>
	/// Lets UpdateUI run Start early when it is called before Unity's own Start, and keeps Start
	/// from running twice.
	/// </summary>
	private bool isStarted = false;

	public IClothChangeUnit Cloth { get; set; }
	public bool Selected { get; set; }
	public IClothChangeTarget Resident
	{
		get { return resident; }
		set
		{
			// Moves the PartsChanged handler from the old resident to the new one, so at most one
			// resident drives label updates; assigning null only unsubscribes.
			if(resident != null)
				resident.PartsChanged -= Resident_PartsChanged;
			resident = value;
			if(resident != null)
				resident.PartsChanged += Resident_PartsChanged;
		}
	}
	
	void Start()
	{
		if(this.isStarted)
			return;
		this.isStarted = true;

		this.initialClothMotion = uiClothSprite.CurrentMotion;
	}

	public void UpdateUI()
	{
		if(!this.isStarted)
			Start();

		// Without both values, the price is hidden, but the background and the wearing label keep
		// their previous state.
		if(Cloth == null || Resident == null)
		{
			uiClothSprite.ResetParts();
			uiPriceComponent.SetActive(false);
			return;
		}

		UpdateClothSprite();
		UpdateBackground();
		UpdateInformationLabels();
	}

	public void UpdateClothSprite()
	{
		uiClothSprite.ResetParts();

		if(Cloth == null)
			return;

		Cloth.AttachPartsTo(uiClothSprite, false);
		// クラスごとの設定
		ClothClassTransformSettings settings = null;
		if(Cloth is Cloth)
		{
			switch(((Cloth)Cloth).ClothClass)
			{
				case clothes_clothes_class.Hat:
					settings = hatSettings;
					break;
				case clothes_clothes_class.BodyCloth:
					settings = bodyClothSettings;
					break;
				case clothes_clothes_class.Full:
					settings = fullClothSettings;
					break;
				case clothes_clothes_class.FullWithoutShoes:
					settings = fullClothWithoutShoesSettings;
					break;
				case clothes_clothes_class.Shoes:
					settings = shoesSettings;
					break;
			}
		}
		else
		{
			settings = npcFullClothSettings;
		}
		if(settings != null)
		{
			// This local shadows Component.transform and means the sprite's transform. Z is kept,
			// so only x and y follow the setting.
			var transform = uiClothSprite.transform;
			transform.localScale = Vector3.one * settings.scale;
			var originalZ = transform.localPosition.z;
			transform.localPosition = new Vector3(settings.position.x, settings.position.y, originalZ);
		}
		// ミズチの場合は、尻尾の部分がおかしくならないように変更する
		var model = resident as PlayerNpcCustomPart;
		// Other residents, including targets that are not PlayerNpcCustomPart, get back the motion
		// captured in Start, undoing any earlier CaterpillarSmoking base.
		if(model != null && model.CharacterId == (int)characters_id.Caterpillar)
		{
			uiClothSprite.SetBaseMotion(CharacterMotionType.CaterpillarSmoking);
		}
		else
		{
			uiClothSprite.SetBaseMotion(initialClothMotion);
		}
	}

	public void UpdateBackground()
	{
		var newSprite = Selected ? selectedSprite : nonSelectedSprite;
		uiBackground.SetSpriteImage(newSprite, false);
	}

	public void UpdateInformationLabels()
	{
		// Needs both Resident and Cloth set. The PartsChanged handler only fires while a resident
		// is attached.
		if(Resident.Wears(Cloth))
		{
			uiPriceComponent.SetActive(false);
			uiWearingLabel.gameObject.SetActive(true);
		}
		else
		{
			uiPriceComponent.SetActive(true);
			LSSpriteImage spriteImage = null;
			// Any other price type leaves the icon null, and that null is passed as-is to
			// SetSpriteImage.
			switch(this.Cloth.PriceType) {
			case clothes_price_type.Coin:
				spriteImage = coinIcon;
				break;
			case clothes_price_type.Marble:
				spriteImage = marbleIcon;
				break;
			}
			uiPriceIcon.SetSpriteImage(spriteImage, false);
			uiPriceValue.text = this.Cloth.Price.ToString();
			uiWearingLabel.gameObject.SetActive(false);
		}
	}

	public void OnSelectedChange(bool selected)
	{
		Selected = selected;
		UpdateBackground();
	}

	void Resident_PartsChanged(ICharacterPartsContainer sender)
	{
		UpdateInformationLabels();
	}

	void OnClick()
	{
		if(OnClicked != null)
			OnClicked(this);
	}

	/// <summary>
	/// Clearing Resident through the property also unsubscribes from its PartsChanged event, so a
	/// pooled item stops reacting to its last resident.
	/// </summary>
	void Reset()
	{
		Cloth = null;
		Resident = null;
		OnClicked = null;
		Selected = false;
	}

	void OnSaveToPool()
	{
		// Clears the bindings through Reset, so a reused item starts with no cloth, resident,
		// click handler or selection.
		Reset();
	}

	void OnDestroy()
	{
		Reset();
		Resident = null;
		OnClicked = null;
	}

	/// <summary>
	/// Serializable, so scale and position can be set per cloth class in the inspector; the
	/// defaults leave the sprite unscaled at the origin.
	/// </summary>
	[Serializable]
	public class ClothClassTransformSettings
	{
		public float scale = 1;
		public Vector2 position = Vector2.zero;
	}
}
