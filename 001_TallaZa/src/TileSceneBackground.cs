using UnityEngine;
using System.Collections.Generic;

public class TileSceneBackground : SceneBackgroundBase
{
    /// <summary>
    /// If true, load the tile prefab through injectable resources.
    /// </summary>
    [SerializeField]
    bool useScheduledResource = true;

    /// <summary>
    /// Tile prefab path.
    /// </summary>
    [SerializeField, SE9ResourcePath]
    string tilePrefabPath;

    /// <summary>
    /// Tile prefab.
    /// </summary>
    GameObject tilePrefab;

    /// <summary>
    /// Scale of tile prefab.
    /// </summary>
    [SerializeField]
    Vector3 tileScale = Vector3.one;

    /// <summary>
    /// Interval of tiles.
    /// </summary>
    [SerializeField]
    float interval = 1;

    /// <summary>
    /// Children gameobjects (cached).
    /// </summary>
    List<Transform> children;

    #region NagationMethods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.children = new List<Transform>();

        if (this.useScheduledResource)
        {
            this.tilePrefab = LSInjectableResources.Load<GameObject>(this.tilePrefabPath);
        }
        else
        {
            this.tilePrefab = Resources.Load<GameObject>(this.tilePrefabPath);
        }
    }

    /// <summary>
    /// Call on resize.
    /// </summary>
    /// <param name="width">Width.</param>
    /// <param name="center">Center X position.</param>
    protected override void OnResize(float width, float center)
    {
        int childIdx = 0;

        // left tiles
        int leftCount = Mathf.CeilToInt((width / 2 - center) / this.interval);
        // Tiles go outward from local 0 on each side, using half the width shifted by the center,
        // so both edges stay covered as the center moves.
        for (int i = 0; i < leftCount; i++)
        {
            var tile = GetNextChild(ref childIdx);
            tile.gameObject.SetActive(true);
            // Tiles sit at half-interval steps; an interval of 100 gives -50, -150 and so on.
            float x = -(i + 0.5f) * this.interval;
            tile.localPosition = new Vector3(x, 0, 0);
        }

        // right tiles
        int rightCount = Mathf.CeilToInt((width / 2 + center) / this.interval);
        for (int i = 0; i < rightCount; i++)
        {
            var tile = GetNextChild(ref childIdx);
            tile.gameObject.SetActive(true);
            float x = (i + 0.5f) * this.interval;
            tile.localPosition = new Vector3(x, 0, 0);
        }

        // disable remaining children
        for( ; childIdx < children.Count ; childIdx++)
        {
            var child = children[childIdx];
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gets the next child gameobject, instantiate if not yet existed.
    /// </summary>
    /// <returns>The next child.</returns>
    /// <param name="childIdx">Child index.</param>
    Transform GetNextChild(ref int childIdx)
    {
        if( childIdx >= this.children.Count )
        {
		    // A null prefab from a failed load makes Instantiate throw here.
		    var tile = ((GameObject)Instantiate( this.tilePrefab )).transform;
            tile.parent = this.cachedTrans;
            tile.localScale = this.tileScale;
            tile.localRotation = Quaternion.identity;
			// Copies the layer so that tiles are drawn by the same camera as this background.
			tile.gameObject.layer = gameObject.layer;

            this.children.Add(tile);
            // Advances the index the same way as reuse, so the caller always receives the next
            // slot.
            childIdx++;

            return tile;
        }
        else
        {
            return this.children[childIdx++];
        }
    }
    #endregion
}
