/*
 * Supplies a lazily created shared helper whose pool holds copies of the coin prefab taken from
 * the character object manager, kept under their own pool parent name.
 */
using UnityEngine;

//
// 3Dキャラクターの頭上に表示する、コインを浮かべるパーツを取得するクラス
//
public class LSFloatingCoin :LSFloatingObject {
	// 他のオブジェクトと区別するために、コインの名前を変えておく
	private const string POOL_PARENT_GAMEOBJECT_NAME = "_FloatingCoinPool";


	private static LSFloatingCoin instance;
	public static LSFloatingCoin Instance
	{
		get {
			if(instance == null) {
				instance = new LSFloatingCoin();
			}
			return instance;
		}
	}

    public LSFloatingCoin()
	{
        this.poolparentObjectName = POOL_PARENT_GAMEOBJECT_NAME;
		this.objectPrefab         = CharacterObjectManager.Instance.floatingCoinPrefab;
	}
}
