/*
 * An NPC sprite whose model follows characterId. Changing the property, Start, and inspector edits
 * during play all reload the model from the game context's character table.
 * ShowDefaultQuestAnimation maps the id to a quest motion and makes the sprite visible only if
 * that motion can be set. Salome skips attaching model parts.
 */
using TallaZa;
using TallaZa.Data;
using UnityEngine;

/// <summary>
/// NPCキャラクター。
/// シーンでは、アニメーションやボイスの再生を行い、
/// シーン上での当たり領域を提供する。
/// </summary>
public class NpcSprite : CharacterSprite
{
	/// <summary>
	/// キャラクターID。
	/// </summary>
	[SerializeField]
	private characters_id characterId;

	/// <summary>
	/// キャラクターIDを取得・設定する。
	/// </summary>
	public characters_id CharacterId {
		get {
			return this.characterId;
		}
		set {
			// Setting the same id again does not reload the model.
			if (this.characterId != value) {
				this.characterId = value;
				this.UpdateModel();
			}
		}
	}

	/// <summary>
	/// 開始時処理を行う。
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		this.UpdateModel();
	}

	/// <summary>
	/// モデルを更新する。
	/// </summary>
	private void UpdateModel()
	{
		SetModel(LSGameManager.GameContext.Characters.Get(CharacterId), true);
	}

	/// <summary>
	/// キャラクティのクエストアニメーションを表示を試みる。
	/// 
	/// CharacterIDに対応して、一定のクエストアニメーションを表示する。
	/// モーションが設定できない場合は何も起きない。
	/// </summary>
	/// <returns>クエストアニメーション可否(表示された場合trueを返す)。</returns>
	public bool ShowDefaultQuestAnimation()
	{
		// None returns false before any motion is attempted.
		if (CharacterId == characters_id.None)
		{
			return false;
		}
		
		CharacterMotionType motionType;
		// Cheshire reuses Hatter's quest motion, Salome uses a broom motion, and every id not
		// listed falls back to Marc's quest motion.
		switch (CharacterId)		// Ignore others characters_id
		{
			case characters_id.Alice:
				motionType = CharacterMotionType.AliceQuest;
				break;
			case characters_id.Caterpillar:
				motionType = CharacterMotionType.CaterpillarQuest;
				break;
			case characters_id.Chloe:
				motionType = CharacterMotionType.ChloeQuest;
				break;
			case characters_id.Hatter:
				motionType = CharacterMotionType.HatterQuest;
				break;
			case characters_id.Lewis:
				motionType = CharacterMotionType.LewisQuest;
				break;
			case characters_id.Marc:
				motionType = CharacterMotionType.MarcQuest;
				break;
			case characters_id.Salome:
				motionType = CharacterMotionType.SalomeBroom;
				break;
			case characters_id.Cheshire:
				motionType = CharacterMotionType.HatterQuest;
				break;
			default:
				motionType = CharacterMotionType.MarcQuest;
				break;

		}
		
		// Visibility is switched on only when the motion was accepted. On failure the sprite is
		// left as it was.
		if (this.SetBaseMotion(motionType))
		{
			this.SetVisibility(true);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 衣装を生成。
	/// </summary>
	protected override void AttachModelParts()
	{
		// Salome's model is shown without the attached parts step.
		if(this.CharacterId == characters_id.Salome){
			return;
		}
		base.AttachModelParts();
	}

	/// <summary>
	/// インスペクタの値が変更された時に呼ばれる。
	/// </summary>
	private void OnValidate()
	{
		// OnValidate also runs in the editor outside play mode. The check ensures the context
		// lookup in UpdateModel only happens once the game is running.
		if (Application.isPlaying && LSGameManager.GameState == LSGameState.Playing) {
			// ゲームが初期化完了した後で、且つプレイ中の場合。
			this.UpdateModel();
		}
	}
}
