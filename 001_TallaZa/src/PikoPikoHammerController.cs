/*
 * Plays the hammer building with a character. PlayBy moves the character 170 units along local x
 * from where it stands and resets its horizontal flip. It then gives the character a hammer image
 * named by building level, plays the building sprite once, and after 3 seconds removes the hammer
 * and shows Happy for 1 more second. Both playing and PlayerBuildingData.IsInUseByCharacter stay
 * true from after the move-controller check until the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PikoPikoHammerController : BuildingController
{
    private const float JUMP_PERCENTAGE = 30f;
    private static readonly Vector3 HUMMER_POSITION = new Vector3(170f, 0f, 0f);

    public LSSpriteImage hummerImage;

    private bool playing = false;


    private new BuildingSprite Sprite
    {
        get
        {
            return (BuildingSprite)base.Sprite;
        }
    }

    public IEnumerator PlayBy(GameObject characterGO)
    {
        CharacterSprite characterSprite = characterGO.GetComponentInChildren(typeof(CharacterSprite)) as CharacterSprite;
        CharacterMoveControllerBase characterMove = characterGO.GetComponent<CharacterMoveControllerBase>();
        // Without a move controller, the coroutine exits before anything is marked in use.
        if (characterMove == null)
        {
            SE9Logger.LogWarning("characterGO must have CharacterMoveControllerBase");
            yield break;
        }

        playing = true;
        PlayerBuildingData.IsInUseByCharacter = true;

        //以前の座標避難
        var tempLocalPosition = characterGO.transform.localPosition;

        //キャラクター移動
        yield return characterMove.ForceMoveTo(tempLocalPosition + HUMMER_POSITION, CharacterMoveControllerBase.SpeedType.Normal);

        //キャラクターの向き矯正
        characterSprite.SetHFlip(false);

        //ハンマー設定
        switch (PlayerBuildingData.NowLevelData.Level)
        {
            case 1:
                hummerImage.name = "pikoham_1";
                break;
            case 2:
                hummerImage.name = "pikoham_2";
                break;
            case 3:
                hummerImage.name = "pikoham_3";
                break;
        }

        //持たせて
        characterSprite.SetPart(CharacterPartType.Item, hummerImage);
        characterSprite.SetBaseMotion(CharacterMotionType.PikoPikoJump);

        //ハンマー再生
        AnimationPlay();

        //一定時間まつ
        yield return new WaitForSeconds(3f);

        characterSprite.SetPart(CharacterPartType.Item, null);
        characterSprite.SetBaseMotion(CharacterMotionType.Happy);
        yield return new WaitForSeconds(1f);

        //ハンマー使用終了
        PlayerBuildingData.IsInUseByCharacter = false;
        playing = false;
    }

    /// <summary>
    /// 売却した時
    /// </summary>
    protected override void OnSell()
    {
        base.OnSell();
    }

    private void AnimationPlay()
    {
        // Plays once, and the finish callback resets the sprite's animation status.
        Sprite.PlayCount = 1;
        Sprite.AnimationFinished = (_) =>
        {
            Sprite.ResetAnimationStatus();
        };
        Sprite.Play();
    }
}
