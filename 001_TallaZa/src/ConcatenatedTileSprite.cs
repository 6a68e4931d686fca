/*
 * Builds a mesh that repeats a row of atlas sprites side by side, tiling them left and right
 * across a fixed-width window and clipping them at its edges, with one submesh and one material
 * per sprite. Property setters and SetAtlas only raise dirty flags. LateUpdate turns those flags
 * into a rect recalculation and a mesh rebuild, and it also rebuilds whenever the transform's
 * local scale changes. RecalculateRects caches each sprite's UV rect, pixel rect and pixel
 * padding, plus the summed repeat width. UpdateRendering reads those caches and builds them first
 * if they were never computed.
 */
using UnityEngine;
using System;
using System.Linq;
using Object = UnityEngine.Object;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ConcatenatedTileSprite : MonoBehaviour {

	[SerializeField]
	private float size = 1.0f;

	/// <summary>
	/// Changing the value only marks the mesh for rebuilding, so the new value takes effect in the
	/// next LateUpdate. Assigning the current value does nothing. PivotOffset and ImageOffset
	/// behave the same way.
	/// </summary>
	public float Size {
		get { return this.size; }
		set
		{
			if( value == this.size ) { return; }

			this.size = value;
			this.requiresUpdateRendering = true;
		}
	}

	[SerializeField]
	private float pivotOffset;

	public float PivotOffset {
		get { return this.pivotOffset; }
		set
		{
			if( value == this.pivotOffset ) { return; }

			this.pivotOffset = value;
			this.requiresUpdateRendering = true;
		}
	}

	[SerializeField]
	private float imageOffset;

	/// <summary>
	/// Shifts the tiled pattern inside the window without moving the window, because it is added to
	/// each tile's start x but not to startX or endX.
	/// </summary>
	public float ImageOffset {
		get { return this.imageOffset; }
		set
		{
			if( value == this.imageOffset ) { return; }

			this.imageOffset = value;
			this.requiresUpdateRendering = true;
		}
	}

	[SerializeField]
	private SpriteEntry[] sprites;

	[SerializeField]
	private VerticalPivot verticalPivot;

	private Transform cachedTrans;
	private MeshFilter meshFilter;

	private float spriteTotalWidth;
	private BetterList<Vector3> vertices;
	private BetterList<Vector2> uvs;
	private BetterList<Color32> colors;
	private Rect[] uvRects;
	private Rect[] pixelRects;
	private Vector4[] paddings;

	private BetterList<int>[] triangless;
	private Material[] materials;
	private Mesh mesh;

	/// <summary>
	/// Holds the scale seen at the last rebuild. It starts at zero and Start does not set it, so
	/// the first LateUpdate with a non-zero scale rebuilds once more.
	/// </summary>
	Vector3 lastScale;
	bool onceCalculated = false;

	[Serializable]
	private class SpriteEntry {
		public UIAtlas atlas;
		public string spriteName;
	}

	private enum VerticalPivot {
		Top,
		Middle,
		Bottom,
	}

	void Awake() {
		this.cachedTrans = this.transform;
		this.meshFilter = this.GetComponent<MeshFilter>();
		this.awoken = true;
	}

	void Start() {
		this.UpdateMaterials();
		this.RecalculateRects();
		this.UpdateRendering();
		this.requiresUpdateRect = false;
		this.requiresUpdateRendering = false;
	}

	void LateUpdate()
	{
		if( this.requiresUpdateRect ) {
			this.RecalculateRects();
			this.requiresUpdateRect = false;
		}

		Vector3 scale = this.cachedTrans.localScale;
		if( scale != this.lastScale || this.requiresUpdateRendering ) {
			this.UpdateRendering();

			this.lastScale = scale;
			this.requiresUpdateRendering = false;
		}
	}

	/**
	 * 互換性維持のため引数indexでtextureを特定する
	 * atlas定義はinspector上で設定したものが参照される
	 */
	public void SetAtlas(int index, UIAtlas atlas) {
		// Only the upper bound is checked here; a negative index throws from the array access
		// below instead.
		if(this.sprites == null || index >= this.sprites.Length) {
			throw new ArgumentOutOfRangeException();
		}

		var spriteEntry = this.sprites[index];
		spriteEntry.atlas = atlas;

		this.requiresUpdateRect = true;
		this.requiresUpdateRendering = true;

		// The cached material slot is patched only when the array already matches the sprite
		// count. Before UpdateMaterials has run, the array is null, the slot is left for it to
		// fill, and the renderer is emptied just below.
		if(this.materials != null && this.materials.Length == this.sprites.Length) {
			if(atlas == null) {
				this.materials[index] = null;
			} else {
				this.materials[index] = atlas.spriteMaterial;
			}
		}

		if(this.materials == null) {
			this.renderer.materials = new Material[0];
		} else if(this.renderer.sharedMaterials.Length != 0) {
			this.renderer.materials = this.materials;
		}
	}

	private bool requiresUpdateRect = false;
	private bool requiresUpdateRendering = false;

	bool awoken;

	/// <summary>
	/// Requires sprites to be non-null. Entries that are null or have no atlas leave their material
	/// slot null.
	/// </summary>
	void UpdateMaterials() {
		this.materials = new Material[this.sprites.Length];
		for(var i = 0; i < this.sprites.Length; i++) {
			var spriteEntry = this.sprites[i];
			if(spriteEntry != null && spriteEntry.atlas != null) {
				this.materials[i] = spriteEntry.atlas.spriteMaterial;
			}
		}
	}

	void RecalculateRects() {

		if(this.sprites == null) {
			this.sprites = new SpriteEntry[0];
		}

		this.uvRects = new Rect[this.sprites.Length];
		this.pixelRects = new Rect[this.sprites.Length];
		this.paddings = new Vector4[this.sprites.Length];
		this.spriteTotalWidth = 0;

		for(var i = 0; i < this.sprites.Length; i++) {
			var spriteEntry = this.sprites[i];
			var atlas = spriteEntry.atlas;

			// Skipped entries keep zeroed rects and padding, so they add nothing to
			// spriteTotalWidth.
			if(atlas == null) {
				continue;
			}

			var targetSprite = atlas.GetSprite(spriteEntry.spriteName);
			if(targetSprite == null) {
				continue;
			}

			var targetRect = targetSprite.inner;
			Rect uvRect, pixelRect;

			var tex = atlas.texture;
			// The inner rect is read according to the atlas's coordinate mode. In TexCoords mode
			// it is already in UV and is converted to pixels; otherwise it is in pixels and is
			// converted to UV. Either way, both caches end up holding the same rect in the two
			// units.
			if(atlas.coordinates == UIAtlas.Coordinates.TexCoords) {

				uvRect = targetRect;
				pixelRect = NGUIMath.ConvertToPixels(targetRect, tex.width, tex.height, true);
			} else {
				uvRect = NGUIMath.ConvertToTexCoords(targetRect, tex.width, tex.height);
				pixelRect = targetRect;
			}

			this.uvRects[i] = uvRect;
			this.pixelRects[i] = pixelRect;

			var padding = new Vector4(
				targetSprite.paddingLeft,
				targetSprite.paddingTop,
				targetSprite.paddingRight,
				targetSprite.paddingBottom
			);
			// Sprite padding values are multiplied by the pixel size. For example, a paddingLeft
			// of 0.1 on a 50-pixel-wide rect gives 5 pixels.
			this.paddings[i] = Vector4.Scale(
				padding,
				new Vector4(pixelRect.width, pixelRect.height, pixelRect.width, pixelRect.height)
			);

			// Width is in atlas pixels including horizontal padding, the step used when repeating the pattern.
			this.spriteTotalWidth += (this.paddings[i].x + pixelRect.width + this.paddings[i].z);
		}

		this.onceCalculated = true;
	}

	/// <summary>
	/// Rebuilds the whole mesh from the cached rects. Each sprite gets a home x placed after the
	/// previous sprites, and copies are then laid one period apart to the right and to the left
	/// until they leave the window startX..endX; partial copies have their UVs trimmed. Example
	/// with scale 1, size 100, no offsets and one 30-pixel sprite: the window is -50..50. The right
	/// pass draws 0..30 and 30..50 (UV cut to 20/30) and stops at x=60. The left pass draws -30..0
	/// and -50..-30 (keeping the right 20/30 of the UV) and stops at x=-90.
	/// </summary>
	void UpdateRendering() {

		if(!this.onceCalculated) {
			this.RecalculateRects();
		}

		if(this.mesh == null) {
			this.mesh = new Mesh();
		} else {
			this.mesh.Clear();
		}

		// With a zero period the tiling loops could never advance, so the mesh is assigned empty
		// and the renderer gets no materials.
		if(Mathf.Approximately(this.spriteTotalWidth, 0)) {
			this.meshFilter.mesh = this.mesh;
			this.renderer.materials = new Material[0];

			return;
		}

		this.vertices = this.vertices ?? new BetterList<Vector3>();
		this.vertices.Clear();
		this.uvs = this.uvs ?? new BetterList<Vector2>();
		this.uvs.Clear();
		this.colors = this.colors ?? new BetterList<Color32>();
		this.colors.Clear();

		if(triangless == null || triangless.Length != this.sprites.Length) {
			this.triangless = new BetterList<int>[this.sprites.Length];
		}

		// スプライトに、カメラの向きに依存しないスケールを適用したい場合、
		// 直前のスケールで割ることで、このクラス側のプロパティによるスケール変更と、
		// 外部から直接変更するスケールを切り離すことが出来る
		Vector3 scale = this.cachedTrans.localScale;

		// For example, a size of 100 at scale.x 2 gives 50 local units, which the transform scales
		// back to 100. Sprite heights are not divided, so they follow scale.y.
		var size = this.size / scale.x;
		var intPivotOffset = this.pivotOffset / scale.x;
		var intImgOffset = this.imageOffset / scale.x;
		var currentLeft = 0.0f;
		var currentIndex = 0;

		for(var i = 0; i < this.sprites.Length; i++) {
			var pixelRect = this.pixelRects[i];
			var uvRect = this.uvRects[i];
			var padding = this.paddings[i];

			var height = pixelRect.height;
			var width = pixelRect.width;

			float y, y2;
			GetYOffset(this.verticalPivot, height, padding, out y, out y2);

			BetterList<int> triangles;
			if(this.triangless[i] == null) {
				this.triangless[i] = triangles = new BetterList<int>();
			} else {
				triangles = this.triangless[i];
				triangles.Clear();
			}

			var startX = -size / 2 + intPivotOffset;
			var endX = size / 2 + intPivotOffset;
			for(var dir = -1; dir <= 1; dir += 2) {
				var x = intPivotOffset + intImgOffset + currentLeft + padding.x;
				var targetX = dir > 0f ? endX : startX;
				if(dir < 0f) { x -= this.spriteTotalWidth; }
				for(; ; x += (spriteTotalWidth * dir)) {

					/*
					 * 基本的に中央に向かって生成していく。
					 * ここでcont.で次の生成へ抜ける条件が、
					 * 上記方向が正だと
					 * ・x(生成する位置x pixelを元にして計算している)が
					 *   start位置未満の場合（論理的には絶対出ないケースである）
					 * ・右端位置(endX)と現在値(x)を比べて、スプライト一個分以上違っていたら
					 * 下記方向が負だと
					 * ・xがendX以下（末尾は論理的には起こり得ないケース）
					 * ・左端位置(startX)と生成位置(x+幅)を比べて、スプライト一個分以上違っていたら
					 * 生成中止
					 */
					var uvRect2 = uvRect;
					var nextX = x + width;
					if(dir > 0f && x > targetX || dir < 0f && nextX < targetX) { break; }
					if(dir > 0f && nextX < startX || dir < 0f && x > endX) { continue; }

					var startXAdjusted = x;
					var endXAdjusted = nextX;

					// サイズを超えないように座標を調整する
					// スプライト一個を生成した結果が一つ手前だった場合(次スプライトがsizeを超えてしまう場合)は調整してスプライト生成
					if(endXAdjusted > endX) {
						endXAdjusted = endX;
						var ratioX = (endXAdjusted - x) / width;
						uvRect2.xMax = uvRect2.xMin + uvRect2.width * ratioX;
					}
					// Left clipping keeps the right part of the tile, so xMin moves toward xMax.
					// The ratio uses endXAdjusted, so a tile wider than the window is trimmed
					// correctly on both sides.
					if(x < startX) {
						startXAdjusted = startX;
						var ratioX2 = (endXAdjusted - startXAdjusted) / width;
						uvRect2.xMin = uvRect2.xMax - uvRect2.width * ratioX2;
					}

					// Vertices go top-right, bottom-right, bottom-left, top-left, since y is the
					// top edge for every pivot. This matches the UV order below, and triangles
					// 0-1-2 and 0-2-3 cover the quad.
					this.vertices.Add(new Vector3(endXAdjusted, y, 0));
					this.vertices.Add(new Vector3(endXAdjusted, y2, 0));
					this.vertices.Add(new Vector3(startXAdjusted, y2, 0));
					this.vertices.Add(new Vector3(startXAdjusted, y, 0));

					this.uvs.Add(uvRect2.max);
					this.uvs.Add(new Vector2(uvRect2.xMax, uvRect2.yMin));
					this.uvs.Add(uvRect2.min);
					this.uvs.Add(new Vector2(uvRect2.xMin, uvRect2.yMax));

					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));

					// Indices are offsets into the one shared vertex buffer. currentIndex
					// therefore keeps counting across sprites, while each sprite's quads go into
					// its own submesh.
					triangles.Add(currentIndex);
					triangles.Add(currentIndex + 1);
					triangles.Add(currentIndex + 2);
					triangles.Add(currentIndex);
					triangles.Add(currentIndex + 2);
					triangles.Add(currentIndex + 3);
					currentIndex += 4;
				}
			}

			// Padding on both sides counts toward the next sprite's position, as it does in the
			// tiling step spriteTotalWidth.
			currentLeft += padding.x + width + padding.z;
		}

		this.mesh.vertices = this.vertices.ToArray();
		this.mesh.uv = this.uvs.ToArray();
		this.mesh.colors32 = this.colors.ToArray();

		// Submesh i is drawn with materials[i], so the material array must stay in sprite order.
		this.mesh.subMeshCount = this.sprites.Length;
		for(var i = 0; i < this.sprites.Length; ++i) {
			this.mesh.SetTriangles(this.triangless[i].ToArray(), i);
		}

		this.meshFilter.mesh = this.mesh;

		this.renderer.materials = this.materials;
	}

	/// <summary>
	/// Returns the top (y) and bottom (y2) edges in pixel units. Top hangs the sprite below the
	/// origin after its top padding. Bottom stands it above the origin after its bottom padding.
	/// Middle centres the padded height on the origin, so the quad spans the padding as well.
	/// </summary>
	static void GetYOffset(VerticalPivot verticalPivot, float spriteHeight, Vector4 padding, out float y, out float y2) {
		y = y2 = 0;
		switch(verticalPivot) {
		case VerticalPivot.Top:
			y = -padding.y;
			y2 = -padding.y - spriteHeight;
			break;
		case VerticalPivot.Middle: {
			var h = padding.y + padding.w + spriteHeight;
			y = h / 2f;
			y2 = -h / 2f;
			break;
		}
		case VerticalPivot.Bottom:
			y = padding.w + spriteHeight;
			y2 = padding.w;
			break;
		}
	}

	private void OnEnable()
	{
		if(this.materials != null && this.renderer.sharedMaterials.Length != 0) {
			this.renderer.materials = this.materials;
		}
	}
}
