/*
 * Supplies a lazily created shared helper whose pool holds copies of a clover prefab loaded from
 * Resources, kept under their own pool parent name.
 */
using UnityEngine;

//
// 3Dキャラクターの頭上に表示する、4つ葉を浮かべるパーツを取得するクラス
//
public class LSFloatingClover : LSFloatingObject {
	// 他のオブジェクトと区別するために、4つ葉の名前を変えておく
	private const string POOL_PARENT_GAMEOBJECT_NAME = "_FloatingCloverPool";


	private static LSFloatingClover instance;
	public static LSFloatingClover Instance
	{
		get {
			if(instance == null) {
				instance = new LSFloatingClover();
			}
			return instance;
		}
	}

    public LSFloatingClover()
	{
        this.poolparentObjectName = POOL_PARENT_GAMEOBJECT_NAME;
		this.objectPrefab         = Resources.Load("Prefab/Interior/FloatingClover") as GameObject;
	}
}
