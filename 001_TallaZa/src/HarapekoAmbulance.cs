/*
 * Carries a timed-up Harapeko off the street. Harapeko takes it from a pool, resets it, sets its
 * Harapeko and calls ComeIntoStreet. It then drives in from 500 units left of the scroll bound.
 * Once its x reaches the Harapeko's x, it loads: it hides the Harapeko, stops, shows a message and
 * leaves after spanWhileLoading seconds. Passing the right end, or a scene switch, finishes both
 * objects.
 */
using UnityEngine;
using System;

public class HarapekoAmbulance : MonoBehaviour {

	public Harapeko Harapeko { get; set; }
	public float zOffset = -30f;
	public float speedWhileComingIntoStreet = 300f;
	public float speedWhileGoingAway = 300f;
	public float spanWhileLoading = 1.5f;
	public HarapekoAmbluanceState State { get; private set; }
	public bool BeyondRightEnd {
		get {
			int endSectionNumber = SE9Singleton<LSSectionManager>.Instance.MaxSectionNumber;
			// Needs a margin of only 5 sections past the last one, against the Harapeko's 10.
			return LSMoveObjectUtil.CalcSectionNumberOf(cachedTrans) > endSectionNumber + 5;
		}
	}
	
	public event Action<HarapekoAmbulance> OnFinished;
	
	float movingSpeed = 0f;
	Transform cachedTrans;
	
	void Awake() {
		cachedTrans = transform;
	}
	
	// Use this for initialization
	void Start () {
		// Start runs once per instance, so a pooled ambulance that is reused keeps a single
		// scene-switch subscription. Switching scenes finishes any ambulance that has not finished
		// yet.
		LSGameManager.Instance.OnSceneSwitched += () => {
			if (State != HarapekoAmbluanceState.Finished) {
				Finish();
			}
		};
	}
	
	// Update is called once per frame
	void Update () {
		// Unlike Harapeko, any nonzero speed moves it, including a negative one.
		if (movingSpeed != 0f) {
			Vector3 localPos = cachedTrans.localPosition;
			localPos.x += movingSpeed * Time.deltaTime;
			cachedTrans.localPosition = localPos;
		}
		
		// Loading triggers once the ambulance's local x reaches the Harapeko's; both share a
		// parent, so the values are comparable.
		if (State == HarapekoAmbluanceState.ComingIintoStreet && Harapeko != null) {
			var harapekoPos = Harapeko.transform.localPosition;
			if (harapekoPos.x <= cachedTrans.localPosition.x) {
				Load();
			}
		}
		
		// Checked in every state, including Finished.
		if (BeyondRightEnd) {
			Finish();
		}
	}
	
	public void ComeIntoStreet() {
		if (State != HarapekoAmbluanceState.Ready) {
			Debug.LogWarning("invalid state: " + State);
			return;
		}
		
		SoundManager.Instance.PlaySe(SoundManager.SeType.se16);
		
		State = HarapekoAmbluanceState.ComingIintoStreet;
		movingSpeed = speedWhileComingIntoStreet;
		gameObject.SetActive(true);
		
		// Starts 500 units left of the scroll manager's left bound, in the same depth formula
		// Harapeko uses.
		float xPos = SE9Singleton<LSScrollManager>.Instance.LeftLocalBoundX - 500f;
		float yPos = 0;
		float zPos = 212f + zOffset;
		
		cachedTrans.localPosition = new Vector3(xPos, yPos, zPos);
	}
	
	void Load() {
		if (State != HarapekoAmbluanceState.ComingIintoStreet) {
			Debug.LogWarning("invalid state: " + State);
			return;
		}
		State = HarapekoAmbluanceState.Loading;
		
		Harapeko.gameObject.SetActive(false);
		movingSpeed = 0f;
		
		SoundManager.Instance.PlaySe(SoundManager.SeType.se18);
		
		// The message is shown for 3 s and the localized text is formatted with the record's Name.
		LSPanelTopMessage.EnqueueMessage(string.Format(Localization.instance.Get("PekotaThanks_GoodLuck"), Harapeko.PlayerHarapekoData.Name), 3f);
		
		Invoke("GoAway", spanWhileLoading);
	}
	
	void GoAway() {
		// GoAway is also accepted straight from ComingIntoStreet.
		if (State != HarapekoAmbluanceState.Loading && State != HarapekoAmbluanceState.ComingIintoStreet) {
			Debug.LogWarning("invalid state: " + State);
			return;
		}
		State = HarapekoAmbluanceState.GoingAway;
		movingSpeed = speedWhileGoingAway;
	}
	
	void Finish() {
		// Harapeko.Finish runs first. Its Reset may return this ambulance to the pool and clear
		// OnFinished, so the event below can find no subscribers.
		if (Harapeko != null) {
			Harapeko.Finish();
		}
		State = HarapekoAmbluanceState.Finished;
		if (OnFinished != null) {
			OnFinished(this);
		}
	}
	
	public void Reset() {
		gameObject.SetActive(false);
		// Dropping subscribers and the Harapeko link lets the pool hand this instance out fresh.
		OnFinished = null;
		Harapeko = null;
		State = HarapekoAmbluanceState.Ready;
	}
}
