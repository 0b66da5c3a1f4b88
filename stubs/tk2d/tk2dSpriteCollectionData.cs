// Stand-in for 2D Toolkit's sprite collection and sprite definition (not the add-on): named sprite definitions holding mesh geometry (positions, uvs, indices), bounds and material.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    /// <summary>Trimmed bounds as { center, size }.</summary>
    public Vector3[] boundsData = { Vector3.zero, Vector3.zero };
    /// <summary>Bounds of the untrimmed source image as { center, size }.</summary>
    public Vector3[] untrimmedBoundsData = { Vector3.zero, Vector3.zero };
    public Vector2 texelSize = Vector2.one;
    public Vector3[] positions = new Vector3[0];
    public Vector3[] normals = new Vector3[0];
    public Vector4[] tangents = new Vector4[0];
    public Vector2[] uvs = new Vector2[0];
    public int[] indices = new int[0];
    public Material material;
    public Material materialInst;
    public int materialId;

    public bool Valid { get { return name != null && name.Length > 0; } }

    public Bounds GetBounds()
    {
        return new Bounds(boundsData[0], boundsData[1]);
    }

    public Bounds GetUntrimmedBounds()
    {
        return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
    }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName;
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];
    public Texture[] textures = new Texture[0];

    public int Count { get { return spriteDefinitions.Length; } }

    /// <summary>This collection (platform-specific variants are not kept).</summary>
    public tk2dSpriteCollectionData inst { get { return this; } }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null && spriteDefinitions[id].Valid;
    }

    /// <summary>The id of the sprite with that name, or defaultValue.</summary>
    public int GetSpriteIdByName(string name, int defaultValue = 0)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
        return defaultValue;
    }

    /// <summary>The definition with that name, or null.</summary>
    public tk2dSpriteDefinition GetSpriteDefinition(string name)
    {
        int id = GetSpriteIdByName(name, -1);
        return id < 0 ? null : spriteDefinitions[id];
    }
}
