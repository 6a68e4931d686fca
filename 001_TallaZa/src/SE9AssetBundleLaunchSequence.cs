/*
 * Maps rows of asset_bundle_launch_sequences, each holding an autoincrement id and the last launch
 * sequence number.
 */
using SQLite4Unity3d;
using UnityEngine;

/// <summary>
/// アセットバンドルの起動シーケンス情報
/// </summary>
[Table("asset_bundle_launch_sequences")]
public class SE9AssetBundleLaunchSequence
{
	[PrimaryKey, Column("id"), AutoIncrement]
	public int Id { get; set; }
	[Column("last_launch_sequence")]
	public int LastLaunchSequence { get; set; }

}
