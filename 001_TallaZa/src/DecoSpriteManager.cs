/*
 * Keeps one private copy of a UI atlas for each deco building. Each copy gets its own cloned
 * material whose shader depends on the deco type. Copies are cached by building, parented under
 * this singleton and reused until their texture is gone, when they are destroyed and rebuilt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TallaZa.Data;

public class DecoSpriteManager : SE9Singleton<DecoSpriteManager> 
{
    private Shader floorShader;
    private Shader wallpaperShader;

    /// <summary>
    /// Keys are matched through EntityIdEqualityComparer, not default Building equality.
    /// </summary>
    private Dictionary<Building, UIAtlas> decoAtlases = new Dictionary<Building, UIAtlas>(new EntityIdEqualityComparer<Building>());

    protected override void Awake()
    {
        base.Awake();
        this.floorShader     = Shader.Find("Unlit/Texture");
        this.wallpaperShader = Shader.Find("Custom/Stencil Culling");
    }

    public UIAtlas GetDecoAtlas(Building deco, UIAtlas originAtlas)
    {
        var type = (buildings_deco_type)deco.DecoType.Value;
        // Only Road decos get the floor shader; every other deco type gets the wallpaper shader.
        var shader = (type == buildings_deco_type.Road ? this.floorShader : this.wallpaperShader);

        // Destroy if the instance has been destroyed.
        UIAtlas destroyedInstance;
        // Unity's overloaded null check also treats a destroyed atlas object as null, so such an
        // entry falls straight through to recreation.
        if (decoAtlases.TryGetValue(deco, out destroyedInstance) && destroyedInstance != null && destroyedInstance.texture == null)
        {
            UnityEngine.Object.Destroy(destroyedInstance.gameObject);
            destroyedInstance = null;
        }

        // Create new instance of atlas
        if (destroyedInstance == null)
        {
            // The atlas and its material are both cloned, so changing the shader never alters
            // originAtlas's material.
            var instance = UnityEngine.Object.Instantiate(originAtlas) as UIAtlas;
            var material = UnityEngine.Object.Instantiate(originAtlas.spriteMaterial) as Material;  // This is in order to exclude the effect of ChangeShader.
            material.shader = shader;
            instance.spriteMaterial = material;
            instance.transform.parent = this.transform;
            decoAtlases[deco] = instance;
        }

        // On a cache hit, originAtlas is ignored, and the copy made on the first call is returned.
        return decoAtlases[deco];
    }
}
