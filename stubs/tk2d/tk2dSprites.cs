// Stand-in for 2D Toolkit's sprites (not the add-on): tk2dBaseSprite/tk2dSprite/tk2dSlicedSprite/tk2dClippedSprite keep collection, sprite id, color, scale, dimensions and clip rect, with bounds from the sprite definition. Rendering is inert.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>The definition of the current sprite, or null without a valid collection and id.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null; }
    }

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    /// <summary>False (sprite unchanged) when the collection has no sprite of that name.</summary>
    public bool SetSprite(string spriteName)
    {
        return SetSprite(collection, spriteName);
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = newCollection == null ? -1 : newCollection.GetSpriteIdByName(spriteName, -1);
        if (id < 0)
        {
            Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
            return false;
        }
        SetSprite(newCollection, id);
        return true;
    }

    /// <summary>The current sprite's bounds in local space (scaled); empty without a sprite.</summary>
    public Bounds GetBounds()
    {
        var def = CurrentSprite;
        return def == null ? new Bounds() : Scaled(def.GetBounds());
    }

    public Bounds GetUntrimmedBounds()
    {
        var def = CurrentSprite;
        return def == null ? new Bounds() : Scaled(def.GetUntrimmedBounds());
    }

    Bounds Scaled(Bounds b)
    {
        var size = Vector3.Scale(b.size, _scale);
        return new Bounds(Vector3.Scale(b.center, _scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>Nine-sliced sprite: borders are fractions of the source sprite, dimensions in pixels.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
    public float borderLeft = 0.2f, borderRight = 0.2f, borderTop = 0.2f, borderBottom = 0.2f;
    [SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}

/// <summary>Sprite showing only ClipRect (in 0..1 fractions of the sprite).</summary>
public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] Rect _clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return _clipRect; }
        set { _clipRect = value; }
    }
}
