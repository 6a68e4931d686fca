/*
 * Maps rows of the asset_bundle_file_infos table through SQLite attributes, and adds two helpers
 * that send raw SQL to the same table. TableName must match the Table attribute, because the raw
 * queries are built from it while the ORM uses the attribute. One helper stamps a launch sequence
 * on a set of rows in a single UPDATE; the other deletes rows whose name and version pair appears
 * more than once.
 */
using UnityEngine;
using System.Collections;
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// DBに保存されいてるアセットバンドルファイルの情報
/// </summary>
[Table("asset_bundle_file_infos")]
public class SE9AssetBundleFileInfo {
	/// <summary>
	/// DB上でのテーブル名を取得します。
	/// </summary>
	public static string TableName { get { return "asset_bundle_file_infos"; } }

	/// <summary>
	/// DB上でのID
	/// </summary>
	[PrimaryKey, AutoIncrement, Column("id")]
	public int Id { get; set; }
	/// <summary>
	/// アセットバンドルファイル名
	/// </summary>
	[Indexed, Column("name")]
	public string Name { get; set; }
	/// <summary>
	/// アセットバンドルのバージョン
	/// </summary>
	[Column("version")]
	public int Version { get; set; }
	/// <summary>
	/// 最後にそのアセットバンドルファイルを参照した起動シーケンス
	/// </summary>
	[Column("last_used_launch_sequence")]
	public int LastUsedLaunchSequence { get; set; }
	/// <summary>
	/// プロテクトされてるものらはtrue
	/// </summary>
	[Column("is_protected")]
	public bool IsProtected { get; set; }

	/// <summary>
	/// アセットバンドルの名前・バージョンのペアを取得します。
	/// </summary>
	public SE9AssetBundleManager.NameVersionPair NameVersionPair { get { return new SE9AssetBundleManager.NameVersionPair { Name = Name, Version = Version }; } }

	/// <summary>
	/// DBに保存されいてるアセットバンドルのlast_used_launch_sequenceを一括更新します。
	/// </summary>
	public static void UpdateLastUsedLaunchSequence(SQLite4Unity3d.SQLiteConnection dbConnection, IEnumerable<SE9AssetBundleFileInfo> entities, int lastUsedLaunchSequence) {
		// The row ids are joined with commas and no spaces. Entities with ids 3 and 7 and a
		// sequence of 5 give "UPDATE asset_bundle_file_infos SET last_used_launch_sequence = 5
		// WHERE id IN (3,7)", so the whole set is updated in one statement.
		string ids = string.Join(",", (from x in entities select x.Id.ToString()).ToArray());
		string query = string.Format("UPDATE {0} SET last_used_launch_sequence = {1} WHERE id IN ({2})", TableName, lastUsedLaunchSequence, ids);
		dbConnection.Execute(query);
	}

	/// <summary>
	/// 1.4.4 で生じたバグにより発生した同一Name-Versionペアの要素を削除します。
	/// 物理ファイルは保留中。
	/// </summary>
	/// <param name="dbConnection"></param>
	public static void DeleteNameVersionDuplicationsBy1_4_4(SQLite4Unity3d.SQLiteConnection dbConnection) {
		// The subquery returns one id per duplicated name and version group, taken from an
		// arbitrary row of that group, as SQLite does for a bare column in a grouped query. Each
		// run therefore removes one row per duplicated pair, and only from the database.
		string query = string.Format("DELETE FROM {0} WHERE id IN (SELECT id FROM {0} GROUP BY name, version HAVING COUNT(*) > 1)", TableName);
		dbConnection.Execute(query);
	}
}
