/*
 * Plays a mission's opening or ending conversation as an overlay, one message at a time.
 * ConstructDialog must finish first: it waits for the mission's asset bundles, fills the
 * conversations list, sets the background and hides the characters. OnShow then schedules
 * ShowNextMessage. That call removes the head message and shows it as a character or a prefab
 * animation, then starts a repeating typewriter invoke. Taps either finish the current typing,
 * advance to the next message, or close once the list is empty and the last message is fully
 * shown. Reset and Close release the list, the background atlas and any spawned prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TallaZa;
using TallaZa.Data;
using EVVEVEX.Promise;

public class LSMissionLibraryConversationOverlap : SE9UIOverlap {
	/// <summary>
	/// Width in characters used when cutting text into lines with SubstringAtCount.
	/// </summary>
	const int MSG_ONE_LINE_LENGTH = 33;
	/// <summary>
	/// Interval in seconds between typewriter ticks, each of which reveals one more character.
	/// </summary>
	const float TYPEWRITER_DURATION = 0.05f;

	public UISprite backgroundSprite;
	[SerializeField] LSUILabel msg;
	[SerializeField] Transform navi;
	[SerializeField] Transform subNavi;
	[SerializeField] NpcSprite naviSprite;
	[SerializeField] NpcSprite subNaviSprite;
	[SerializeField] GameObject messageComponent;
	[SerializeField] GameObject Arrow;

	[SerializeField] GameObject naviMouthSprite;
	[SerializeField] GameObject subNaviMouthSprite;

	/// <summary>
	/// Full text of the message being typed, the character count shown so far, and whether typing
	/// has finished.
	/// </summary>
	string nowAnimationText;
	int textOffest;
	bool IsReadCompleted;

	/// <summary>
	/// Character id of the mission's navigator, read in ConstructDialog. Messages from this id use
	/// the main navi sprite; any other id uses subNavi.
	/// </summary>
	int? navigator_character_id;
	/// <summary>
	/// The message shown before the current one. ShowMessagePrefabAnimation compares against it so
	/// the same prefab is not spawned again.
	/// </summary>
	MissionConversationMessage lastMessage;

	/// <summary>
	/// Prefab instance spawned for a Prefab-type message. At most one exists; it is destroyed on
	/// character messages, on a different prefab, and on Close.
	/// </summary>
	private GameObject instantiatedMessageAnimation;

	public List<MissionConversationMessage> conversations;

	public override bool AllowsDuplicates { get { return false; } }

	public bool IsConstructed { get; private set; }

	protected override void Awake() {
		// Leaves the typewriter state empty and hides the arrow, so a tap before the first message
		// does not act on stale text.
		TypewriterAnimationInit();
		msg.text = string.Empty;  // don't display LSUILabel default text
	}

	/// <summary>
	/// Returns the overlay to its unconstructed state so a reused instance must go through
	/// ConstructDialog again.
	/// </summary>
	public override void Reset() {
		conversations = null;
		lastMessage = default(MissionConversationMessage);

		base.Reset();
		if (backgroundSprite != null) {
			backgroundSprite.atlas = null;
		}

		SE9Singleton<LSAssetBundleManager>.Instance.DelayToUnloadAllWithNoReferences();
		IsConstructed = false;
	}

	/// <summary>
	/// Coroutine that must run to completion before Show. If the asset bundle download is rejected,
	/// it stops early and IsConstructed stays false. Only Opening and Ending set the conversations
	/// list and the background; any other type leaves both unchanged.
	/// </summary>
	public IEnumerator ConstructDialog(Mission mission, MissionLibrary missionLibrarieTableItem, MissionConversationType type) {
		GameContext context = LSGameManager.GameContext;

		// Download Mission required assetBundle
		LSMissionAssetBundleDownloader assetBundleDownloader
			= new LSMissionAssetBundleDownloader();
		IPromise download = assetBundleDownloader.Download(mission);
		// An already-resolved download skips the wait, so cached bundles cost no extra frame.
		if (download.State != PromiseState.Resolved) {
			yield return LSCoroutineExecutor.Start(download.Wait());
		}
		if (download.State == PromiseState.Rejected) {
			Debug.LogWarning("Failed to download asset bundles required by mission.");
			yield break;
		}

		Sprite spriteData = null;
		navigator_character_id = context.Missions.Get(mission.Id).NavigatorCharacterId;
		switch(type) {
		case MissionConversationType.Opening:
			// Get conversation data
			conversations = mission.ParseBeginning();
			// Set background image
			spriteData = context.Sprites.Get(missionLibrarieTableItem.BeginningBackgroundSpriteId);
			break;
		case MissionConversationType.Ending:
			// Get conversation data
			conversations = mission.ParseCongratulation();
			// Set background image
			spriteData = context.Sprites.Get(missionLibrarieTableItem.CongratulationBackgroundSpriteId);
			break;
		}

		if (spriteData != null) {
			SetBackground(spriteData);
		}

		// Initialize Texts
		ShowMessage(string.Empty);

		navi.gameObject.SetActive(false);
		subNavi.gameObject.SetActive(false);

		naviMouthSprite.SetActive(false);
		subNaviMouthSprite.SetActive(false);

		Arrow.SetActive(false);

		// Both sprites start out as the navigator. ShowMessageCharacterAnimation later switches
		// subNaviSprite to whichever character is speaking.
		if(conversations != null && conversations.Count > 0) {
			naviSprite.CharacterId = (characters_id)navigator_character_id.Value;
			subNaviSprite.CharacterId = (characters_id)navigator_character_id.Value;
		}
		IsConstructed = true;
	}

	protected override IEnumerator OnShow() {
		// Start Animation in 0.2 seconds
		Invoke("ShowNextMessage", 0.2f);

		// Sets the message box visibility from the first message now, before that message is shown
		// 0.2 s later.
		if(conversations.Count > 0) {
			if (conversations[0].Message.Length > 0) {
				messageComponent.SetActive(true);
			}
			else {
				messageComponent.SetActive(false);
			}
		}

		return base.OnShow();
	}

	void SetBackground(Sprite data) {
		data.LoadWithSmartRefTo(backgroundSprite);
		backgroundSprite.MakePixelPerfect();
	}

	// ------------------------------------------------
	// Events
	// ------------------------------------------------
	void OnTap() {
		// Order matters: with no messages left, the first tap finishes typing and the next tap
		// closes. With messages left, a tap during typing completes it instead of skipping to the
		// next message.
		if (conversations.Count == 0 && IsReadCompleted) {
			Close();
		}
		else if (!IsReadCompleted) {
			CompleteTypewriterAnimation();
		}
		else {
			ShowNextMessage();
		}
	}

	// ------------------------------------------------
	// Private
	// ------------------------------------------------
	void ShowNextMessage() {
		// Does nothing once the list is used up. This makes the delayed call from OnShow harmless
		// on an empty conversation.
		if (conversations == null || conversations.Count == 0) {
			return;
		}

		// Get Current Message
		MissionConversationMessage nowMessage = conversations[0];
		switch (nowMessage.Header.AnimationType) {
		case MissionConversationAnimationType.Character:
			int nowCharacterId = nowMessage.Header.SourceId;
			ShowMessageCharacterAnimation(nowMessage, nowCharacterId);
			// sound
			SoundManager.Instance.StartNPCSpeaking((characters_id)nowCharacterId);
			break;
		case MissionConversationAnimationType.Prefab:
			int nowAssetBundleId = nowMessage.Header.SourceId;
			ShowMessagePrefabAnimation(nowMessage, nowAssetBundleId);
			SoundManager.Instance.PlaySe(SoundManager.SeType.seBoy1);
			break;
		default:
			// Only the Character and Prefab animation types are handled; any other value throws
			// before the message is dequeued.
			throw new NotSupportedException("Not Supported Character Object Source: " + nowMessage.Header.AnimationType);
		}

		// A message with empty text shows only its animation, and the message box is hidden.
		if (nowMessage.Message.Length > 0) {
			messageComponent.SetActive(true);

			TypewriterAnimationInit(nowMessage.Message);
			InvokeRepeating("TypewriterAnimation", TYPEWRITER_DURATION, TYPEWRITER_DURATION);
		}
		else {
			messageComponent.SetActive(false);
		}

		// dequeue
		conversations.RemoveAt(0);

		// store previous message
		lastMessage = nowMessage;
	}

	/// <summary>
	/// Selects which character slot speaks and lights only that slot's mouth sprite. It also
	/// removes any prefab left by an earlier Prefab message so the two do not overlap.
	/// </summary>
	void ShowMessageCharacterAnimation(MissionConversationMessage missionMessage, int characterId) {
		if (characterId == SE9Utility.Instance.ConverNullableInteger(navigator_character_id, 0)) {
			SwitchCharacterMotion(naviSprite, missionMessage);
			navi.gameObject.SetActive(true);
			subNavi.gameObject.SetActive(false);

			naviMouthSprite.SetActive(true);
			subNaviMouthSprite.SetActive(false);
		}
		else {
			subNaviSprite.CharacterId = (characters_id)characterId;
			SwitchCharacterMotion(subNaviSprite, missionMessage);
			navi.gameObject.SetActive(false);
			subNavi.gameObject.SetActive(true);

			naviMouthSprite.SetActive(false);
			subNaviMouthSprite.SetActive(true);
		}

		if (instantiatedMessageAnimation != null) {
			Destroy(instantiatedMessageAnimation);
			instantiatedMessageAnimation = null;
		}
	}

	void ShowMessagePrefabAnimation(MissionConversationMessage missionMessage, int prefabAssetBundleId) {
		// to avoid instore
		if (lastMessage.Header.AnimationType == MissionConversationAnimationType.Prefab &&
			lastMessage.Header.SourceId == prefabAssetBundleId) {
			return;
		}

		if (instantiatedMessageAnimation != null) {
			Destroy(instantiatedMessageAnimation);
			instantiatedMessageAnimation = null;
		}

		GameContext context = LSGameManager.GameContext;
		AssetBundleData assetBundleData = context.AssetBundleData.Get(prefabAssetBundleId);
		if (assetBundleData == null) {
			Debug.LogError("AssetBundle with specified id is not found.");
		}
		else {
			SE9AssetBundleManager.AssetBundleRef assetBundleRef
				= assetBundleData.AssetBundleRef;
			GameObject mainAsset = assetBundleRef.LoadMainAsset<GameObject>();
			// The instance is parented to this overlay at its origin with unit scale and this
			// overlay's layer, so it renders with the UI.
			instantiatedMessageAnimation = (GameObject)Instantiate(mainAsset);
			NGUITools.SetLayer(instantiatedMessageAnimation, gameObject.layer);
			Transform trans = instantiatedMessageAnimation.transform;
			trans.parent = this.transform;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;

			assetBundleRef.Unload(false);
		}

		navi.gameObject.SetActive(false);
		subNavi.gameObject.SetActive(false);

		naviMouthSprite.gameObject.SetActive(false);
		subNavi.gameObject.SetActive(false);
	}

	/// <summary>
	/// Applies the message's motion when one is specified. If GetCharacterMotion throws an
	/// ArgumentException or InvalidOperationException, the exception is logged and the default
	/// quest animation plays instead.
	/// </summary>
	private void SwitchCharacterMotion(NpcSprite sprite, MissionConversationMessage message) {
		if (message.IsMotionSpecified) {
			try {
				CharacterMotion motion = message.GetCharacterMotion(LSGameManager.GameContext);
				sprite.SetBaseMotion(motion);
				return;
			}
			catch (ArgumentException err) {
				Debug.LogException(err);
			}
			catch (InvalidOperationException err) {
				Debug.LogException(err);
			}
		}

		// <AnimationGroup>/<Resource>より紐付くキャラモーションが見つからない場合はデフォルトのQuaryモーション
		sprite.ShowDefaultQuestAnimation();
	}

	// UIに表示中のメッセージを置き換える
	void ShowMessage(string text) {
		// NGUIのLineBroken機能では意図通りに表示できないケースが存在したので本関数で全て強制改行する
		string[] lines = text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		// Empty entries are removed, so blank lines disappear: "a\r\n\r\nb" becomes "a\nb".
		msg.text = string.Join("\n", lines);
	}

	/// <summary>
	/// Cuts source into pieces of count characters, with a shorter last piece. For example, 70
	/// characters with count 33 gives ceiling(70/33) = 3 pieces of 33, 33 and 4. An empty source
	/// gives an empty list.
	/// </summary>
	List<string> SubstringAtCount(string source, int count) {
		List<string> result = new List<string>();
		int sourceLineNumber = (int)Math.Ceiling((double)source.Length / count);
		for (int i = 0; i < sourceLineNumber; i++) {
			int subStartIndex = count * i;
			if (subStartIndex >= source.Length) {
				break;
			}
			if (subStartIndex + count > source.Length) {
				result.Add(source.Substring(subStartIndex));
			}
			else {
				result.Add(source.Substring(subStartIndex, count));
			}
		}

		return result;
	}

	void TypewriterAnimationInit(string text = "") {
		ShowMessage(string.Empty);

		nowAnimationText = text;
		// Starts at -1 because each tick pre-increments before taking the substring, so the first
		// tick shows zero characters.
		textOffest = -1;
		IsReadCompleted = false;

		// Hide Complete Sign
		Arrow.SetActive(false);
	}

	void TypewriterAnimation() {
		// For "abc", successive ticks show "", "a", "ab" and "abc". On the fourth tick textOffest
		// reaches 3, which is greater than 2, so typing completes.
		ShowMessage(nowAnimationText.Substring(0, ++textOffest));

		// End messages
		if (textOffest > nowAnimationText.Length - 1) {
			CompleteTypewriterAnimation();
		}
	}

	/// <summary>
	/// Shared end point for natural completion and for a tap. It shows the full text, stops the
	/// repeating invoke, shows the arrow and marks the message read, which OnTap checks next.
	/// </summary>
	void CompleteTypewriterAnimation() {
		// Stop Animation
		ShowMessage(nowAnimationText);
		CancelInvoke("TypewriterAnimation");

		// Display Arrow Sprite
		Arrow.SetActive(true);
		IsReadCompleted = true;

		// Sound
		SoundManager.Instance.StopNpcSpeaking();
	}

	public override void Close() {
		// Stops the repeating typewriter invoke and destroys the spawned prefab before the base
		// close, so neither outlives the overlay.
		CancelInvoke("TypewriterAnimation");

		if (instantiatedMessageAnimation != null) {
			Destroy(instantiatedMessageAnimation);
			instantiatedMessageAnimation = null;
		}

		base.Close();
	}
}
