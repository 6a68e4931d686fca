/*
 * Builds the same kind of tiled, window-clipped row, but each entry is a whole texture with its
 * own width and height in local units. Each entry also gets its own runtime material, created from
 * one shared shader and given an optional mask texture. Setters and SetTexture raise dirty flags
 * that LateUpdate consumes. Materials are rebuilt before the mesh, so the mesh pass assigns the
 * current material array. A change of local scale also forces a rebuild.
 */
using UnityEngine;
using System;
using System.Linq;
using Object = UnityEngine.Object;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ConcatenatedTileTexture : MonoBehaviour {

	[SerializeField]
	private float size = 1.0f;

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
	private TextureEntry[] texEntries;

	[SerializeField]
	private Shader shader;

	/// <summary>
	/// Changing the shader rebuilds every material as well as the mesh, because each material is
	/// created from this shader.
	/// </summary>
	public Shader Shader {
		get { return this.shader; }
		set
		{
			if( value == this.shader ) { return; }

			this.shader = value;
			this.requiresUpdateMaterial = true;
			this.requiresUpdateRendering = true;
		}
	}

	[SerializeField]
	private VerticalPivot verticalPivot;

	private Transform cachedTrans;
	private MeshFilter meshFilter;

	private BetterList<Vector3> vertices;
	private BetterList<Vector2> uvs;
	private BetterList<Color32> colors;
	private BetterList<int>[] triangless;
	private Material[] dynamicMaterials;
	private Mesh mesh;

	Vector3 lastScale;

	/// <summary>
	/// Width and height are in local mesh units, not pixels. Because of the defaults of 1, a slot
	/// filled in by SetTexture still takes up one unit of the row.
	/// </summary>
	[Serializable]
	public class TextureEntry {
		public Texture2D texture;
		public Texture2D maskTexture;
		public float width = 1;
		public float height = 1;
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
		this.UpdateRendering();
		this.requiresUpdateMaterial = false;
		this.requiresUpdateRendering = false;
	}

	void LateUpdate()
	{
		if(this.requiresUpdateMaterial) {
			this.UpdateMaterials();
			this.requiresUpdateMaterial = false;
		}

		Vector3 scale = this.cachedTrans.localScale;
		if(scale != this.lastScale || this.requiresUpdateRendering) {
			this.UpdateRendering();

			this.lastScale = scale;
			this.requiresUpdateRendering = false;
		}
	}

	public void SetTexture(int index, Texture2D tex, Vector2 size) {
		this.SetTexture(index, tex, null, size);
	}

	/// <summary>
	/// Grows the array to index + 1 when needed and fills any skipped null slots with default
	/// entries. For example, with 2 entries, index 4 resizes the array to 5, gives slots 2 and 3
	/// empty 1×1 entries and sets slot 4. The entry is replaced rather than edited, and drawing
	/// waits for LateUpdate.
	/// </summary>
	public void SetTexture(int index, Texture2D tex, Texture2D maskTex, Vector2 size) {

		if(this.texEntries == null || index >= this.texEntries.Length) {
			Array.Resize(ref this.texEntries, index + 1);
			for(var i = 0; i < index; i++) {
				if(this.texEntries[i] == null) { this.texEntries[i] = new TextureEntry(); }
			}
		}

		this.texEntries[index] = new TextureEntry {
			texture = tex,
			maskTexture = maskTex,
			width = size.x,
			height = size.y,
		};

		this.requiresUpdateMaterial = true;
		this.requiresUpdateRendering = true;
	}

	private bool requiresUpdateMaterial = false;
	private bool requiresUpdateRendering = false;

	bool awoken;

	/// <summary>
	/// Creates a new material for every entry on each call and destroys the material it replaces,
	/// so repeated calls do not pile up materials.
	/// </summary>
	void UpdateMaterials() {

		if(this.texEntries == null) {
			this.texEntries = new TextureEntry[0];
		}

		// Old materials are destroyed when the count changes; otherwise each slot's material is
		// destroyed before being replaced with a new one.
		if(this.dynamicMaterials == null || this.dynamicMaterials.Length != this.texEntries.Length) {
			if(this.dynamicMaterials != null) {
				for(var i = 0; i < this.dynamicMaterials.Length; i++) {
					NGUITools.Destroy(this.dynamicMaterials[i]);
				}
			}
			this.dynamicMaterials = new Material[this.texEntries.Length];
		}

		for(var i = 0; i < this.texEntries.Length; i++) {
			var material = new Material(this.shader);
			var texEntry = this.texEntries[i];
			if(this.dynamicMaterials[i] != null) { NGUITools.Destroy(this.dynamicMaterials[i]); }

			material.mainTexture = texEntry.texture;
			if(texEntry.maskTexture != null) {
				material.SetTexture( "_MaskTex", texEntry.maskTexture );
			}
			this.dynamicMaterials[i] = material;
		}
	}

	/// <summary>
	/// Uses the same two-pass tiling, except the period is the sum of entry widths, there is no
	/// padding, and each tile starts from the full 0..1 UV rect. Example: entries of width 2 and 3
	/// give a period of 5. The second entry's home x is 2, so before clipping its copies sit at 2,
	/// 7, … and -3, -8, ….
	/// </summary>
	void UpdateRendering() {

		if(this.texEntries == null) {
			this.texEntries = new TextureEntry[0];
		}

		float partsTotalWidth = default(float);
		for(var i = 0; i < this.texEntries.Length; i++) {
			partsTotalWidth += this.texEntries[i].width;
		}

		if(this.mesh == null) {
			this.mesh = new Mesh();
		} else {
			this.mesh.Clear();
		}

		// A zero period would stop the tiling loops from advancing. The mesh is cleared and the
		// materials are removed, but the mesh is not reassigned to the filter.
		if(Mathf.Approximately(partsTotalWidth, 0.0f)) {
			this.renderer.materials = new Material[0];

			return;
		}

		this.vertices = this.vertices ?? new BetterList<Vector3>();
		this.vertices.Clear();
		this.uvs = this.uvs ?? new BetterList<Vector2>();
		this.uvs.Clear();
		this.colors = this.colors ?? new BetterList<Color32>();
		this.colors.Clear();

		if(triangless == null || triangless.Length != this.texEntries.Length) {
			this.triangless = new BetterList<int>[this.texEntries.Length];
		}

		// スプライトに、カメラの向きに依存しないスケールを適用したい場合、
		// 直前のスケールで割ることで、このクラス側のプロパティによるスケール変更と、
		// 外部から直接変更するスケールを切り離すことが出来る
		Vector3 scale = this.cachedTrans.localScale;

		// 各種リーチ幅計算、そのまま計算に使ってますスプライトの場合と比べ
		// 個の方の処理は簡略化されているのでスケールによる除算で良い
		var intPivotOffset = this.pivotOffset / scale.x;
		var intImgOffset = this.imageOffset / scale.x;
		// Only the window is divided by scale.x, so its width stays in parent units. Entry widths
		// are not divided, so the tiles scale with the transform while the window does not.
		var size = this.size / scale.x;

		var currentLeft = 0.0f;
		var currentIndex = 0;

		for(var i = 0; i < this.texEntries.Length; i++) {
			var entry = this.texEntries[i];
			var width = entry.width;
			var height = entry.height;

			float y, y2;
			GetYOffset(this.verticalPivot, height, out y, out y2);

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
				var x = intPivotOffset + intImgOffset + currentLeft;
				var targetX = dir > 0f ? endX : startX;
				if(dir < 0f) { x -= partsTotalWidth; }
				for(; ; x += (dir * partsTotalWidth)) {
					var nextX = x + width;
					if(dir > 0f && x > targetX || dir < 0f && nextX < targetX) { break; }
					if(dir > 0f && nextX < startX || dir < 0f && x > endX) { continue; }

					var startXAdjusted = x;
					var endXAdjusted = nextX;
					// Right clipping sets xMax to the visible share. For example, a width-4 tile
					// with 1 unit inside the window keeps u 0..0.25.
					var uv_rect = new Rect(0f, 0f, 1f, 1f);
					// サイズを超えないように座標を調整する
					if(endXAdjusted > endX) {
						endXAdjusted = endX;
						var ratioX = (endXAdjusted - x) / width;
						uv_rect.xMax = ratioX;
					}
					// Clipping at the left edge keeps the right share, so xMin is xMax minus the
					// visible ratio.
					if(x < startX) {
						startXAdjusted = startX;
						var ratioX2 = (endXAdjusted - startXAdjusted) / width;
						uv_rect.xMin = uv_rect.xMax - ratioX2;
					}

					this.vertices.Add(new Vector3(endXAdjusted, y, 0));
					this.vertices.Add(new Vector3(endXAdjusted, y2, 0));
					this.vertices.Add(new Vector3(startXAdjusted, y2, 0));
					this.vertices.Add(new Vector3(startXAdjusted, y, 0));

					this.uvs.Add(uv_rect.max);
					this.uvs.Add(new Vector2(uv_rect.xMax, uv_rect.yMin));
					this.uvs.Add(uv_rect.min);
					this.uvs.Add(new Vector2(uv_rect.xMin, uv_rect.yMax));

					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));
					this.colors.Add(new Color32(255, 255, 255, 255));

					triangles.Add(currentIndex);
					triangles.Add(currentIndex + 1);
					triangles.Add(currentIndex + 2);
					triangles.Add(currentIndex);
					triangles.Add(currentIndex + 2);
					triangles.Add(currentIndex + 3);
					currentIndex += 4;
				}
			}

			currentLeft += width;
		}

		this.mesh.vertices = this.vertices.ToArray();
		this.mesh.uv = this.uvs.ToArray();
		this.mesh.colors32 = this.colors.ToArray();

		this.mesh.subMeshCount = this.texEntries.Length;
		for(var i = 0; i < this.texEntries.Length; ++i) {
			this.mesh.SetTriangles(this.triangless[i].ToArray(), i);
		}

		this.meshFilter.mesh = this.mesh;

		// Submesh i uses dynamicMaterials[i], so the materials must already have been rebuilt for
		// the current entry count.
		this.renderer.materials = this.dynamicMaterials;
	}

	/// <summary>
	/// Top hangs the quad below the origin, Bottom stands it on the origin and Middle centres it.
	/// In every case y is the top edge.
	/// </summary>
	static void GetYOffset(VerticalPivot verticalPivot, float height, out float y, out float y2) {
		y = y2 = 0;
		switch(verticalPivot) {
		case VerticalPivot.Top:
			y = 0;
			y2 = -height;
			break;
		case VerticalPivot.Middle:
			y = height / 2f;
			y2 = -height / 2f;
			break;
		case VerticalPivot.Bottom:
			y = height;
			y2 = 0;
			break;
		}
	}
}
