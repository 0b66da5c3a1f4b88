// Stand-in for the puzzle's piece sprite collections (art, not here): Resources.Load("<shape>_<rows>x<cols>") gives a blank placeholder tk2dSpriteCollectionData whose pieces are quads tiling the picture frame, laid out as the game board reads them.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class tk2dResources
{
    /// <summary>The picture frame the board lays pieces in, in board units (GbParams.LayerMaskDimension).</summary>
    public static readonly Vector2 PictureSize = new Vector2(898f, 745f);

    static readonly Regex CollectionName = new Regex(@"^(classic|rect|wave)_(\d+)x(\d+)$");
    static readonly Dictionary<string, tk2dSpriteCollectionData> made = new Dictionary<string, tk2dSpriteCollectionData>();

    /// <summary>Adds the piece collections to Resources.Load. The host calls it at start (again
    /// after EngineHost.Reset).</summary>
    public static void Register()
    {
        EngineHost.AddResourceProvider(Load);
    }

    static UnityEngine.Object Load(string name, Type type)
    {
        var m = CollectionName.Match(name);
        if (!m.Success) return null;
        bool asPrefab = type == typeof(GameObject) || type == typeof(UnityEngine.Object);
        if (!asPrefab && !type.IsAssignableFrom(typeof(tk2dSpriteCollectionData))) return null;
        tk2dSpriteCollectionData data;
        if (!made.TryGetValue(name, out data) || data == null)
            made[name] = data = Build(name, m.Groups[1].Value == "rect", int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
        return asPrefab ? (UnityEngine.Object)data.gameObject : data;
    }

    /// <summary>rows x cols pieces named "_01".. (three digits from 100 pieces up), id = name - 1,
    /// row-major from the top-left: piece (row x, column y) is number x * cols + y + 1. Each is a
    /// quad over its cell of the picture, which spans PictureSize centred on the origin (y up);
    /// the untrimmed bounds are the whole picture. Rectangle pieces overlap their neighbours by
    /// one unit (the board shifts the first piece by cell size, less that overlap).</summary>
    static tk2dSpriteCollectionData Build(string name, bool rectangle, int rows, int cols)
    {
        var go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.SetActive(false);
        var data = go.AddComponent<tk2dSpriteCollectionData>();
        data.spriteCollectionName = name;
        var texture = new Texture2D(64, 64) { name = name + "_mask" };
        var material = new Material(Shader.Find("tk2d/BlendVertexColor")) { name = name + "_mask", mainTexture = texture };
        data.materials = new[] { material };
        data.textures = new Texture[] { texture };

        int count = rows * cols;
        string format = count <= 99 ? "_{0:00}" : "_{0:000}";
        float cellW = PictureSize.x / cols, cellH = PictureSize.y / rows, grow = rectangle ? 0.5f : 0f;
        var defs = new tk2dSpriteDefinition[count];
        for (int x = 0; x < rows; x++)
            for (int y = 0; y < cols; y++)
            {
                float left = -PictureSize.x * 0.5f + y * cellW - grow, right = left + cellW + 2f * grow;
                float top = PictureSize.y * 0.5f - x * cellH + grow, bottom = top - cellH - 2f * grow;
                int id = x * cols + y;
                defs[id] = new tk2dSpriteDefinition
                {
                    name = string.Format(format, id + 1),
                    positions = new[] { new Vector3(left, bottom, 0f), new Vector3(right, bottom, 0f), new Vector3(left, top, 0f), new Vector3(right, top, 0f) },
                    normals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back },
                    tangents = new[] { new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 0f, 0f, -1f) },
                    uvs = new[] { Uv(left, bottom), Uv(right, bottom), Uv(left, top), Uv(right, top) },
                    indices = new[] { 0, 3, 1, 2, 3, 0 },
                    boundsData = new[] { new Vector3((left + right) * 0.5f, (top + bottom) * 0.5f, 0f), new Vector3(right - left, top - bottom, 0f) },
                    untrimmedBoundsData = new[] { Vector3.zero, new Vector3(PictureSize.x, PictureSize.y, 0f) },
                    texelSize = Vector2.one,
                    material = material,
                    materialInst = material,
                    materialId = 0,
                };
            }
        data.spriteDefinitions = defs;
        return data;
    }

    /// <summary>Mask texture coordinates: the mask covers the picture.</summary>
    static Vector2 Uv(float px, float py)
    {
        return new Vector2(px / PictureSize.x + 0.5f, py / PictureSize.y + 0.5f);
    }
}
