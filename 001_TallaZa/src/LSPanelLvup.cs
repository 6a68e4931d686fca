/*
 * Plays the level-up celebration. Each character sprite is put back at its start position, made a
 * trigger and set kinematic. A coroutine then assigns characters slot by slot and launches each
 * one with a jump force before opening the level-up dialog. The coroutine is started without
 * waiting, so the base show animation runs alongside it. Closing the dialog, by either its close
 * or its OK path, closes this panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// レベルアップの演出時に呼ばれるパネルです。View部分
/// </summary>
public class LSPanelLvup : LSBasePanel
{
	/// <summary>
	/// 初期ポジション設定用変数
	/// </summary>
	[SerializeField]
	private CharacterSprite[] characterSprite;

	/// <summary>
	/// Indexed in step with characterSprite, so it needs at least as many entries.
	/// </summary>
	[SerializeField]
	private Vector3[] initialPositon;

	[SerializeField]
	private Vector3 jumpAddForce;
	
	/// <summary>
	/// レベルアップのレベルを表示するプロパティです
	/// </summary>
	public int LevelToShow { get; set; }

	/// <summary>
	/// 表示開始時にコール.
	/// </summary>
	/// <returns>The parts.</returns>
	protected override IEnumerator OnShow()
	{
		//同じパネルが立ち上がってしまうのでクリアしておきます。
		this.relationalWindows.Clear();

		SoundManager.Instance.PlaySe(SoundManager.SeType.se37);

		//トリガー設定。
		TriggerReset();
		//ポジション設定
		for(int count = 0; count < this.characterSprite.Length; count++)
		{
			this.characterSprite[count].transform.localPosition = this.initialPositon[count];
		}
		//コルチン他の処理を止めないようにこちらに移動
		this.StartCoroutine(LvUpAnimation());
		//内容を表示させた後、表示部分を出してもらいます。
		yield return this.StartCoroutine(base.OnShow());
	}
	
	/// <summary>
	/// レベルアップのアニメーションを演出するコルチンです
	/// </summary>
	/// <returns>The up animation.</returns>
	private IEnumerator LvUpAnimation()
	{
		//アニメーションは全部で６つできるようにしておく必要があります
		int currentAnimationCount = 0;
		//プレイヤーの仲間ルーチンキャラクター一覧取得
		List<PlayerCharacter> charaList = LSGameManager.GameContext.ActiveStreet.PlayerCharacters.ToList();
		
		// Slot 0 is always Alice and slot 1 Lewis; slot n from 2 on takes street character n-2.
		// With six sprites and three street characters, slots 2 to 4 use characters 0 to 2, and
		// slot 5 gets no model and no jump but still waits 0.5 seconds.
		foreach(CharacterSprite spriteSet in this.characterSprite)
		{
			if(currentAnimationCount == 0)
			{
				//アリス
				spriteSet.SetModel(LSGameManager.GameContext.Characters.Get(characters_id.Alice), true);
				spriteSet.SetBaseMotion(CharacterMotionType.Swing);
			}
			else if (currentAnimationCount == 1)
			{
				//ルイス
				spriteSet.SetModel(LSGameManager.GameContext.Characters.Get(characters_id.Lewis), true);
				spriteSet.SetBaseMotion(CharacterMotionType.Yeah);
			}
			else if(charaList.Count > (currentAnimationCount - 2))
			{
				//仲間キャラクター（取得済み）
				if(charaList[currentAnimationCount - 2].PlayerCharactersClass == player_characters_player_characters_class.Unique)
				{
					// A Unique-class character is skipped: its slot gets no model, flip or jump,
					// and the next slot moves on to the following character.
					currentAnimationCount++;
					continue;
				}
				spriteSet.SetModel(charaList[currentAnimationCount - 2], true);
				//適度に動きを散らす
				if((currentAnimationCount - 2) % 2 == 0)
				{
					spriteSet.SetBaseMotion(CharacterMotionType.Happy);
				}
				else
				{
					spriteSet.SetBaseMotion(CharacterMotionType.Skip);
				}
			}
			//向きの設定
			spriteSet.SetHFlip(-spriteSet.gameObject.transform.localPosition);
			
			// For slots 0 and 1 the index n-2 is negative, so this test always passes and both
			// always jump.
			if(charaList.Count > (currentAnimationCount - 2))
			{
				//物理演算部分
				spriteSet.gameObject.rigidbody.isKinematic = false;
				spriteSet.gameObject.rigidbody.useGravity = true;
				spriteSet.gameObject.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				spriteSet.gameObject.rigidbody.AddForce(jumpAddForce);
				yield return new WaitForSeconds(0.2f);
				// The collider stops being a trigger 0.2 seconds after the jump force is applied.
				spriteSet.collider.isTrigger = false;
			}
			yield return new WaitForSeconds(0.5f);
			
			currentAnimationCount++;
		}
		yield return new WaitForSeconds(0.5f);
		var dialog = SE9UIManager.CreateWindow<LSLvUpDialog>();
		dialog.OnClose = this.Close;
		dialog.OnOkClick = () => {
			this.Close ();
		};
		dialog.LevelToShow = this.LevelToShow;
		SE9UIManager.ShowWindow(dialog);
		yield return null;
	}

	/// <summary>
	/// 当たり判定の初期化
	/// </summary>
	public void TriggerReset()
	{
		foreach(CharacterSprite spriteSet in this.characterSprite)
		{
			//トリガーを最初はON
			spriteSet.collider.isTrigger = true;
			//物理演算部分を最初はOFF
			spriteSet.rigidbody.isKinematic = true;
		}
	}
}
