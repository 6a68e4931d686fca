/*
 * Pins the caterpillar to its building instead of letting it walk. Each LateUpdate it is placed at
 * a fixed offset in the building's local space. While the building is upgrading or changing level,
 * it uses a lower floor offset instead. Its aim is always a stopping aim and its wait motion is
 * smoking. Positioning only happens after SetBarrack has supplied a building that has a
 * BuildingController.
 */
using UnityEngine;

/// <summary>
/// キャタピラーの操作を制御するクラス。
/// </summary>
public class CaterpillarController : CharacterMoveControllerBase
{
	/// <summary>
	/// Both offsets are in the building's local space and are converted to world space with
	/// TransformPoint.
	/// </summary>
	private static readonly Vector3 POSITION = new Vector3(100, 214, -27);
	private static readonly Vector3 ON_FLOOR_POSITION = new Vector3(100, -63, -26);

	private GameObject barrack;
	private BuildingController buildingController;

	private Character caterpillar;

	/// <summary>
	/// 起動時処理を行う。
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.caterpillar = LSGameManager.GameContext.Characters.Get(characters_id.Caterpillar);
	}

	/// <summary>
	/// キャタピラーのハウス（建物オブジェクト）を登録
	/// </summary>
	public void SetBarrack(GameObject barrack)
	{
		this.barrack = barrack;
		this.buildingController = barrack.GetComponent(typeof(BuildingController)) as BuildingController;
	}

	/// <summary>
	/// 更に後、その他で必要な処理を行う。
	/// </summary>
	protected override void LateUpdate()
	{
		// Without a building or its controller, the position is left untouched.
		if (this.barrack != null && this.buildingController != null) {
			Vector3 pos;
			switch (this.buildingController.PlayerBuildingData.Status){
			case player_buildings_status.UnderUpgrading:
			case player_buildings_status.UnderLevelChanging:
				pos = this.barrack.transform.TransformPoint(ON_FLOOR_POSITION);
				break;
			default:
				pos = this.barrack.transform.TransformPoint(POSITION);
				break;
			}
			this.transform.position = pos;
		}
	}

	/// <summary>
	/// 行動タイプを決定する。
	/// </summary>
	/// <returns>行動タイプ。</returns>
	protected override CharacterMovingAim DecideMovingAim()
	{
		// Resets to the default offset relative to its own parent. LateUpdate then overrides this
		// with the building-based world position.
		this.transform.localPosition = POSITION;

		return new CharacterStoppingAim(this.caterpillar);
	}

	/// <summary>
	/// 待ちアニメーションをセットする。
	/// </summary>
	protected override void SetWaitAnimation()
	{
		this.sprite.SetBaseMotion (CharacterMotionType.CaterpillarSmoking);
		this.sprite.SetSpeed (1.0f);
		this.sprite.SetHFlip (Vector3.right);
	}

	/// <summary>
	/// タップした際の処理。
	/// </summary>
	private void OnClick()
	{
		// キャラクター固有ボイス
		SoundManager.Instance.PlayNpcVoice(characters_id.Caterpillar, 0.15f);
	}
}
