using UnityEngine;


public static class CharacterHelper
{
	/// <summary>
	/// 주어진 캐릭터 게임 오브젝트에 파츠를 부착하가
	/// 그로 인해, 고유한 랜덤 게임 오브젝트를 만들어 냅니다.
	/// </summary>
	/// 대상이 이미 <seealso cref="CharacterSprite"/> 컴포넌트를 가지고 있다면,
	/// <paramref name="characterObject"/>를 참조하기보다
	/// <seealso cref="AttachRandomPartsTo(TallaZa.Data.GameContext, CharacterSprite, bool)"/> 오버로드를 사용하세요.
	public static void AttachRandomPartsTo(TallaZa.Data.GameContext context, UnityEngine.GameObject characterObject, bool resetBeforeAttach = true)
	{
		var sprite = SE9UnityTools.GetOrAddComponent<CharacterSprite>(characterObject);
		AttachRandomPartsTo(context, sprite, resetBeforeAttach);
	}

	public static void AttachRandomPartsTo(TallaZa.Data.GameContext context, CharacterSprite characterSprite, bool resetBeforeAttach = true)
	{
		// 쓸 수 있는 몸과 옷 종류를 고른다.
		var nonThemeBodyClothDataSet = context.NonThemeBodyClothSetData;
		if (nonThemeBodyClothDataSet.Count == 0)
		{
			Debug.LogError("There are no available body cloth groups");
			return;
		}

		var randomBody = nonThemeBodyClothDataSet.PickRandom<NonThemeBodyClothSetData>();
		var situation = Cloth.SelectionSituation.CharacterCreation;

		var bodyClothes = context.Clothes.GetAvailableNonThemeClothes(clothes_clothes_class.BodyCloth, situation);
		var shoesClothes = context.Clothes.GetAvailableNonThemeClothes(clothes_clothes_class.Shoes, situation);

		var randomChosenBodyCloth = bodyClothes.PickRandom();
		var randomChosenShoes = shoesClothes.PickRandom();

		// Resetting first keeps parts from an earlier appearance from mixing with the new one.
		if (resetBeforeAttach)
			characterSprite.ResetParts();
		// Each part is attached only when present, so a missing body part or an empty clothing
		// pick is skipped rather than failing.
		if (randomBody.BaseBody != null)
			characterSprite.Attach(randomBody.BaseBody);
		if (randomBody.EyeBody != null)
			characterSprite.Attach(randomBody.EyeBody);
		if (randomBody.FaceBody != null)
			characterSprite.Attach(randomBody.FaceBody);
		if (randomBody.HatCloth != null)
			characterSprite.Attach(randomBody.HatCloth);
		if (randomChosenBodyCloth != null)
			characterSprite.Attach(randomChosenBodyCloth);
		if (randomChosenShoes != null)
			characterSprite.Attach(randomChosenShoes);
	}
}
