/*
 * Keeps a pool of FloatItemMotion objects copied from a prefab that a subclass chooses, and plays
 * one float motion per call. StartFloating takes a pooled object, places it under a parent and
 * waits for its motion coroutine. It then hands the object back to the pool, which hides it under
 * the pool's parent object.
 */
using UnityEngine;
using System.Collections;

//
// 浮かび上がるオブジェクトを作成するためのクラスの親クラス
//
// Float用クラス、具体的には コイン：LSFloatingCoin　4つ葉：LSFloatingCloverから継承して使われる
//
public class LSFloatingObject {
	protected string	  poolparentObjectName;
    protected GameObject  objectPrefab;

	private GameObject poolGO;

	// プール
	SE9GenericObjectPool<FloatItemMotion> _Pool;
    public SE9GenericObjectPool<FloatItemMotion> Pool
	{
		// If the pool parent has been destroyed, for example by a scene load, a new pool and
		// parent are built; objects held by the old pool are not carried over.
		get
		{
			// poolがnullでないかつ、poolGOがnullでなければそのままPoolを返す
			if (_Pool != null && poolGO!=null)
				return _Pool;
			// プールをつくるところ
			_Pool = new SE9GenericObjectPool<FloatItemMotion>();

			//プールの親ゲームオブジェクトを作る
			poolGO = new GameObject(poolparentObjectName); 

			//
			// プールの関数を登録
			//
			// プールに空きがない時にオブジェクトを作成する関数を登録
			_Pool.CreateLogic = 
				() => {
					GameObject go = this.objectPrefab;
                    GameObject gameObject = NGUITools.AddChild(poolGO, go);
					// Returns null if the prefab has no FloatItemMotion component.
					return gameObject.GetComponent<FloatItemMotion>();
				};
			// オブジェクトを非表示にしてプールに保存
			_Pool.SaveLogic = 
				(floatingCoin) => 
				{
					floatingCoin.gameObject.SetActive(false);
                    floatingCoin.transform.parent = poolGO.transform;
					return floatingCoin;
				};
			// オブジェクトを破棄する関数を登録
			_Pool.DestroyLogic = 
				(floatingCoin) => 
				{
					// ゲームオブジェクトを削除
					MonoBehaviour.Destroy(floatingCoin.gameObject);
				};

			return _Pool;
		}
    }

    //上昇させながらフェードアウトさせるモーションを開始し終了を待つコルーチン
    public IEnumerator StartFloating(Vector3 position, string text = null)
    {
        // Parents the object to the main 3D camera's transform while placing it at the given world
        // position.
        return this.StartFloating(LSGameManager.Instance.main3dCamera.transform, position, text);
    }

    //親Transformに対し上昇させながらフェードアウトさせるモーションを開始し終了を待つコルーチン
    public IEnumerator StartFloating(Transform parent, string text = null)
    {
        return this.StartFloating(parent, parent.position, text);
    }

    //親Transformに対し上昇させながらフェードアウトさせるモーションを開始し終了を待つコルーチン
    public IEnumerator StartFloating(Transform parent, Vector3 position, string text = null)
    {
        FloatItemMotion obj = Pool.Get(false);

        //レイヤーを親に合わせる。
        obj.gameObject.layer = parent.gameObject.layer;

        //親を設定
        obj.transform.parent = parent;

		// 現在位置と回転を設定
        obj.transform.position = position;
        // Position, rotation and scale are all reset because a reused object keeps the values from
        // its previous use.
        obj.transform.rotation = Quaternion.identity;

        // デフォルトのスケーリングを行う
        obj.transform.localScale = Vector3.one;

        // 文字列があれば格納しておく
        obj.Text = text;

        // モーション開始
        yield return LSGameManager.Instance.StartCoroutine(obj.StartFloatMotionAndWait(obj.gameObject));

		// オブジェクトプールに返す
		Pool.Save(obj);
    }
}
