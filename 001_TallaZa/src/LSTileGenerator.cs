using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーンの床タイルを並べる。タイルは 2 区画ぶんの幅で、土地 (PlayerScene の LandX1..LandX2) と、
/// その両外側の立ち入れない区域 (巻物が置かれる所) に敷く。タイルは LSGameManager.floor の下に置く。
/// </summary>
public class LSTileGenerator : SE9Singleton<LSTileGenerator>
{
	/// <summary>床タイル 1 枚の幅 (2 区画)</summary>
	public const float TILE_WIDTH = LSSectionManager.SECTION_WIDTH * 2;

	/// <summary>土地の外側に敷くタイルの枚数 (片側)</summary>
	public const int INTRUSION_TILE_COUNT = 1;

	/// <summary>床タイルのプレハブ (FloorUtil を持つ)</summary>
	public GameObject tilePrefab;

	// Tiles from left to right; each tile covers [x, x + TILE_WIDTH) in the floor's local space.
	readonly List<GameObject> tiles = new List<GameObject>();
	float firstTileLeftX;

	/// <summary>土地の左端の x</summary>
	public float GetLeftEndX()
	{
		return SE9Singleton<LSSectionManager>.Instance.LeftSectionLocalPositonX;
	}

	/// <summary>土地の右端の x</summary>
	public float GetRightEndX()
	{
		return SE9Singleton<LSSectionManager>.Instance.RightSectionLocalPositonX;
	}

	/// <summary>左側の立ち入れない区域の外端の x</summary>
	public float GetLeftIntrusionAreaLocalXPosition()
	{
		return GetLeftEndX() - TILE_WIDTH * INTRUSION_TILE_COUNT;
	}

	/// <summary>右側の立ち入れない区域の外端の x</summary>
	public float GetRightIntrusionAreaLocalXPosition()
	{
		return GetRightEndX() + TILE_WIDTH * INTRUSION_TILE_COUNT;
	}

	/// <summary>
	/// シーンの床を敷き直す。前のシーンのタイルは消す。
	/// </summary>
	public void ChangeTileOnScene(scenes_id scene)
	{
		foreach (var tile in tiles) {
			Destroy(tile);
		}
		tiles.Clear();

		firstTileLeftX = GetLeftIntrusionAreaLocalXPosition();
		float rightX = GetRightIntrusionAreaLocalXPosition();
		for (float x = firstTileLeftX; x < rightX; x += TILE_WIDTH) {
			tiles.Add(CreateTile(x));
		}
	}

	/// <summary>
	/// 土地が広がったとき、広がった側にタイルを足す。
	/// </summary>
	public void AddTile(SectionListDirection direction)
	{
		if (direction == SectionListDirection.LEFT) {
			float leftX = GetLeftIntrusionAreaLocalXPosition();
			while (firstTileLeftX > leftX) {
				firstTileLeftX -= TILE_WIDTH;
				tiles.Insert(0, CreateTile(firstTileLeftX));
			}
		} else {
			float rightX = GetRightIntrusionAreaLocalXPosition();
			float nextX = firstTileLeftX + TILE_WIDTH * tiles.Count;
			for (; nextX < rightX; nextX += TILE_WIDTH) {
				tiles.Add(CreateTile(nextX));
			}
		}
	}

	/// <summary>
	/// x の位置にある床タイル。床の外なら一番近い端のタイル、タイルがなければ null。
	/// </summary>
	public GameObject GetFloorObjectFromX(float x)
	{
		if (tiles.Count == 0) {
			return null;
		}
		int index = Mathf.FloorToInt((x - firstTileLeftX) / TILE_WIDTH);
		return tiles[Mathf.Clamp(index, 0, tiles.Count - 1)];
	}

	GameObject CreateTile(float leftX)
	{
		var parent = LSGameManager.Instance.floor;
		GameObject tile = NGUITools.AddChild(parent, tilePrefab);
		tile.transform.localPosition = new Vector3(leftX + TILE_WIDTH / 2, 0f, 0f);
		tile.tag = LSGlobals.TAG_NAME_FLOOR;

		var floorUtil = tile.GetComponent<FloorUtil>();
		if (floorUtil != null) {
			floorUtil.ChangeTile(LSGameManager.Instance.SceneConfig);
		}
		return tile;
	}
}
