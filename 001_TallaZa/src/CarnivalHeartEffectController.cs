/*
 * Shows a heart animation on this object only while the carnival is open, following Carnival's
 * state event; reading Carnival.Instance in Awake creates the carnival if none exists.
 */
using UnityEngine;

public class CarnivalHeartEffectController : MonoBehaviour {

	#region Fields
	private Carnival carnival;
	private SsSprite sprite;
	[SerializeField, SE9ResourcePath]
	private string heartEffectPath = string.Empty;
	#endregion

	#region Unity-Callbacks
	void Awake() {
		this.carnival = Carnival.Instance;
		// The handler runs even while this object is inactive, which lets it reactivate the
		// object; OnDestroy removes it.
		this.carnival.OnCarnivalStateChanged += OnCarnivalStateChanged;
		if(!this.carnival.IsCarnivalOpen) {
			this.gameObject.SetActive(false);
		}
	}
	
	void Start() {
		if(this.carnival.IsCarnivalOpen) {
			this.PlayHeartEffect();
		}
	}
	
	#endregion

	#region Instance-Methods
	void OnCarnivalStateChanged(bool open) {
		if(open) {
			this.gameObject.SetActive(true);
			this.PlayHeartEffect();
		}
		else {
			this.gameObject.SetActive(false);
			if(sprite != null) {
				this.sprite.Animation = null;
			}
		}
	}

	/// <summary>
	/// Gets or adds the SsSprite once, then reloads the animation from heartEffectPath on each
	/// call.
	/// </summary>
	void PlayHeartEffect() {
		if(sprite == null) {
			sprite = this.gameObject.GetComponent<SsSprite>();
			if(sprite == null) {
				sprite = this.gameObject.AddComponent<SsSprite>();
			}
		}
		this.sprite.Animation = Resources.Load<SsAnimation>(this.heartEffectPath);
	}

	private void OnDestroy() {
		if(carnival != null) {
			carnival.OnCarnivalStateChanged -= OnCarnivalStateChanged;
		}
	}

	#endregion
}
