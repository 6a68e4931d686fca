/*
 * Keeps a static list of injected asset bundles that Load searches, in injection order, before
 * falling back to Resources. Inject records a bundle without opening it. Load resolves each
 * entry's bundle reference on first use and caches it in the entry. Remove and Reset unload the
 * cached references and drop the entries. Callers keep the returned Entry objects as handles for
 * removing them later.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベント用の演出パーツの読み込み時に設定されたAssetBundleから読み込みを行うための機能を提供する静的クラス。
/// </summary>
public static class LSInjectableResources {
    
    /// <summary>
    /// 注入されたAssetBundleを管理する。
    /// </summary>
    private static List<Entry> injectedAssetBundles = new List<Entry>();

    /// <summary>
    /// 注入されたAssetBundleからアセットを取得する際に使用する際のオプションを表す。
    /// </summary>
    public class Entry {
        public AssetBundleData assetBundleData;
        /// <summary>
        /// Null until Load first resolves it from assetBundleData, and still null if that
        /// resolution fails.
        /// </summary>
        public SE9AssetBundleManager.AssetBundleRef assetBundleRef;
    }

    /// <summary>
    /// AssetBundleから指定されたアセットの読み込みを行うための設定を注入を行う。
    /// </summary>
    /// <param name="assetBundleData">注入するAssetBundle。</param>
    public static Entry Inject( AssetBundleData assetBundleData )
    {
        // The bundle is not opened here; Load fetches its reference lazily.
        var entry = new Entry { assetBundleData = assetBundleData };
        LSInjectableResources.injectedAssetBundles.Add(entry);
        return entry;
    }

    /// <summary>
    /// AssetBundleから指定されたアセットの読み込みを行うための設定を注入を行う。
    /// </summary>
    /// <param name="assetBundleData">注入するAssetBundle。</param>
    public static IEnumerable<Entry> Inject( IEnumerable<AssetBundleData> assetBundleData )
    {
        var entries = new List<Entry>();
        foreach( var data in assetBundleData ) {
            entries.Add( LSInjectableResources.Inject( data ) );
        }
        return entries;
    }

    /// <summary>
    /// 余分になっている注入済みのAssetBundleを削除する。
    /// </summary>
    public static void Remove(Entry entry)
    {
        if (entry.assetBundleRef != null) {
            entry.assetBundleRef.Unload(true);
        }

        // List.Remove drops only the first matching entry and does nothing if the entry is already
        // gone.
        LSInjectableResources.injectedAssetBundles.Remove( entry );
    }
    /// <summary>
    /// 余分になっている注入済みのAssetBundleを削除する。
    /// </summary>
    public static void Remove(IEnumerable<Entry> entries)
    {
        foreach( var entry in entries ) {
            LSInjectableResources.Remove( entry );
        }
    }

    /// <summary>
    /// 個々でキャッシュしているAssetBundleをUnloadし、次回ロード時に再度アクセスをしに行くようにする
    /// </summary>
    public static void Reset()
    {
        foreach (Entry entry in injectedAssetBundles)
        {
            if (entry.assetBundleRef != null)
            {
                entry.assetBundleRef.Unload(true);
            }
        }
        injectedAssetBundles.Clear();
    }

    /// <summary>
    /// 注入しているAssetBundleから抽出した値の取得を行う。
    /// </summary>
    /// <param name="path">取得するアセットのパス</param>
    /// <param name="defaultAssetPath">注入したAssetBundleでアセットが見つからなかった場合にResourcesから読み込むアセットのパス</param>
    /// <typeparam name="T">Objectを継承するクラスを指定する。</typeparam>
    public static T Load<T>( string path, string defaultAssetPath = null) 
    where T : Object
    {
        // When no default is given, the same path is used for the Resources fallback.
        defaultAssetPath = defaultAssetPath ?? path;

        T asset = default(T);
        // Outside play mode the bundle search is skipped and only Resources is used.
        if( LSInjectableResources.injectedAssetBundles != null && Application.isPlaying )    // Game中であれば検索を行う。
        {
            foreach( var option in LSInjectableResources.injectedAssetBundles ) {
                if( option.assetBundleRef == null ) {
                    option.assetBundleRef = option.assetBundleData.AssetBundleRef;
                }

                // A failed resolution is logged and tried again on the next Load, because the
                // field stays null.
                if( option.assetBundleRef == null ) {
                    Debug.LogWarning("failed to load AssetBundle of active schedule");
                }
                else {
                    asset = option.assetBundleRef.GetObject<T>( path );
                }

                // The earliest injected bundle that contains the asset wins, and later bundles are
                // not searched.
                if( asset != null )
                    break;
            }
        }
        if( asset == null ) {
            asset = Resources.Load<T>(defaultAssetPath);
        }

        return asset;
    }

    /// <summary>
    /// 注入しているAssetBundleから抽出したMonoBehaviourのインスタンスの取得を行う。
    /// </summary>
    /// <param name="path">取得するプレハブのパス</param>
    /// <param name="defaultAssetPath">注入したAssetBundleで見つからなかった場合にResourcesから読み込むパス</param>
    public static T LoadMonoBehaviour<T>(string path, string defaultAssetPath = null)
    where T : MonoBehaviour
    {
        GameObject go = LSInjectableResources.Load<GameObject>(path, defaultAssetPath);
        // nullチェック
        if (go == null) return null;
        // GetComponent is called on the loaded prefab asset itself and nothing is instantiated;
        // the result is null if the component is missing.
        T instance = go.GetComponent<T>();
        return instance;
    }
}
