/*
 * Shop action that adds a balloon to the character once shopping is done, ignoring a null
 * character.
 */
using UnityEngine;
using TallaZa;

public class LSCircusTentAction : MonoBehaviour, IShopAction {
	public void OnShoppingDone(CharacterSprite characterSprite) {
		if(characterSprite == null) {
			return;
		}
		characterSprite.AddBalloon(null, null);
	}
}
