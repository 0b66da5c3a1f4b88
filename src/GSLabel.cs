/*
 * Renders a text string as one mesh built from tk2d sprite definitions, one glyph per character,
 * using a GSLabelFont that maps character codes to sprite ids or space widths. Property setters
 * mark the label dirty, Update calls BuildText while it is dirty, and Start builds once. BuildText
 * measures the whole text, places it around the anchor, then copies each glyph's geometry at a
 * running pen position. letterBounds repeats that layout from the stored textRect.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using tk2dRuntime;

[ExecuteInEditMode]
[AddComponentMenu("[GS]/GS Label")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class GSLabel : MonoBehaviour {
  [SerializeField]
  string _text = string.Empty;
  [SerializeField]
  tk2dBaseSprite.Anchor _anchor = tk2dBaseSprite.Anchor.MiddleCenter;
  [SerializeField]
  GSLabelFont _font;
  [SerializeField]
  Vector3 _scale = new Vector3(1.0f, 1.0f, 1.0f);
  [SerializeField]
  float _letterSpace = 0;
  [SerializeField]
  Vector2 _textOffset = new Vector2(0, 0);
  /// <summary>
  /// Text size and lower-left placement in local space from the last completed BuildText;
  /// letterBounds starts its layout from this rectangle, so it reflects the state at that build.
  /// </summary>
  Rect _textRect = new Rect(0, 0, 0, 0);

  /// <summary>
  /// Set by setters only when a value actually changes; cleared only at the end of a completed
  /// BuildText, so with no font or sprite collection Update retries every frame.
  /// </summary>
  bool isDirty = false;

  public virtual GSLabelFont font {
    get {
      return _font;
    }
    set {
      if (_font != value) {
        _font = value;
        this.isDirty = true;
      }
    }
  }
  public string text {
    get {
      return _text;
    }
    set {
      if (_text != value) {
        _text = value;
        this.isDirty = true;
      }
    }
  }
  public virtual tk2dBaseSprite.Anchor anchor {
    get {
      return _anchor;
    }
    set {
      if (_anchor != value) {
        _anchor = value;
        this.isDirty = true;
      }
    }
  }
  public virtual float letterSpace {
    get {
      return _letterSpace;
    }
    set {
      if (_letterSpace != value) {
        _letterSpace = value;
        this.isDirty = true;
      }
    }
  }
  public virtual Vector3 scale {
    get {
      return _scale;
    }
    set {
      if (_scale != value) {
        _scale = value;
        this.isDirty = true;
      }
    }
  }
  public Vector2 textOffset {
    get {
      return _textOffset;
    }
    set {
      if (_textOffset != value) {
        _textOffset = value;
        this.isDirty = true;
      }
    }
  }
  public Rect textRect {
    get {
      return _textRect;
    }
  }

  public virtual void Update() {
    if (this.isDirty) {
      this.BuildText();
    }
  }

  /// <summary>
  /// The mesh is created per instance and marked DontSave so it isn't written into the scene;
  /// OnDestroy releases it.
  /// </summary>
  void Awake() {
    mesh = new Mesh();
    mesh.hideFlags = HideFlags.DontSave;
    GetComponent<MeshFilter>().mesh = mesh;
  }
  void Start() {
    this.BuildText();
  }
  protected void OnDestroy() {
    if (mesh) {
      GSUtils.DestroyObject(mesh);
    }
  }

  Mesh mesh;
  Vector3[] meshVertices;
  Vector3[] meshNormals;
  Vector4[] meshTangents;
  Color32[] meshColors;
  Vector2[] meshUvs;
  int[] meshTriangles;

  /// <summary>
  /// Two passes over the text: the first sums array lengths and measures the untrimmed text size,
  /// the second fills vertex, normal, tangent, UV and index arrays at running offsets. Characters
  /// with no font entry contribute nothing to either pass.
  /// </summary>
  public virtual void BuildText() {
    if ((_font == null) || (_font.spriteCollection == null)) {
      return;
    }
    int meshVerticesCount = 0;
    int meshNormalsCount = 0;
    int meshTangentsCount = 0;
    int meshUvsCount = 0;
    int meshTrianglesCount = 0;
    _textRect = new Rect(0, 0, 0, 0);
    foreach (var letter in this.text) {
      GSLabelFont.Letter fontSymbol = null;
      // Linear search of the font's entries; with duplicate codes the first one in the list wins.
      foreach (GSLabelFont.Letter letterfromFont in _font.letters) {
        if (letterfromFont.iLetter == letter) {
          fontSymbol = letterfromFont;
          break;
        }
      }
      if (fontSymbol == null) {
        continue;
      }
      switch (fontSymbol.type) {
        case GSLabelFont.LetterType.Letter:
          {
            tk2dSpriteDefinition def = _font.spriteCollection.spriteDefinitions[fontSymbol.spriteId];
            meshVerticesCount += def.positions.Length;
            meshNormalsCount  += def.normals.Length;
            meshTangentsCount += def.tangents.Length;
            meshUvsCount      += def.uvs.Length;
            meshTrianglesCount += def.indices.Length;

            Bounds bounds = def.GetUntrimmedBounds();
            // Width is the sum of untrimmed glyph widths so trimmed sprites keep their full cell;
            // height is the tallest untrimmed glyph, not a sum.
            _textRect.width += bounds.size.x;
            if (_textRect.height < bounds.size.y) {
              _textRect.height = bounds.size.y;
            }
          }
          break;
        case GSLabelFont.LetterType.Space:
          {
            _textRect.width += fontSymbol.spaceSize;
          }
          break;
      }

    }

    // Gaps are counted from text.Length, including characters with no font entry; for one or zero
    // characters no gap is added.
    if (this.text.Length > 1) {
      _textRect.width += _letterSpace * (this.text.Length - 1);
    }
    // Scaling comes after summing, so spaces and letter spacing scale with glyphs: widths 3 and 2
    // plus letterSpace 1 give 6, and scale.x 2 makes 12.
    _textRect.width *= _scale.x;
    _textRect.height *= _scale.y;

    Vector2 position_offset = Vector2.zero;
    // position_offset becomes the text's lower-left corner relative to the pivot: for width 12,
    // height 4 and MiddleCenter it is (-6, -2).
    switch (_anchor) {
      case tk2dBaseSprite.Anchor.LowerLeft:
        position_offset = new Vector2(0, 0);
        break;
      case tk2dBaseSprite.Anchor.LowerCenter:
        position_offset = new Vector2(-_textRect.width * 0.5f, 0);
        break;
      case tk2dBaseSprite.Anchor.LowerRight:
        position_offset = new Vector2(-_textRect.width, 0);
        break;

      case tk2dBaseSprite.Anchor.MiddleLeft:
        position_offset = new Vector2(0, -_textRect.height * 0.5f);
        break;
      case tk2dBaseSprite.Anchor.MiddleCenter:
        position_offset = new Vector2(-_textRect.width * 0.5f, -_textRect.height * 0.5f);
        break;
      case tk2dBaseSprite.Anchor.MiddleRight:
        position_offset = new Vector2(-_textRect.width, -_textRect.height * 0.5f);
        break;

      case tk2dBaseSprite.Anchor.UpperLeft:
        position_offset = new Vector2(0, -_textRect.height);
        break;
      case tk2dBaseSprite.Anchor.UpperCenter:
        position_offset = new Vector2(-_textRect.width * 0.5f, -_textRect.height);
        break;
      case tk2dBaseSprite.Anchor.UpperRight:
        position_offset = new Vector2(-_textRect.width, -_textRect.height);
        break;

    }
    position_offset += _textOffset;

    // Setting center moves the rectangle while keeping its size, so its x and y end up equal to
    // position_offset.
    _textRect.center = new Vector2(position_offset.x + _textRect.width * 0.5f, position_offset.y + _textRect.height * 0.5f);

    meshVertices = new Vector3[meshVerticesCount];
    meshColors = new Color32[meshVerticesCount];
    meshNormals = new Vector3[meshNormalsCount];
    meshTangents = new Vector4[meshTangentsCount];
    meshUvs = new Vector2[meshUvsCount];
    meshTriangles = new int[meshTrianglesCount];

    int mVertexStart = 0;
    int mNormalStart = 0;
    int mTangentsStart = 0;
    int mUvsStart = 0;
    int mTrianglesStart = 0;

    foreach (var letter in this.text) {
      GSLabelFont.Letter fontSymbol = null;
      foreach (GSLabelFont.Letter letterfromFont in _font.letters) {
        if (letterfromFont.iLetter == letter) {
          fontSymbol = letterfromFont;
          break;
        }
      }
      if (fontSymbol == null) {
        continue;
      }
      switch (fontSymbol.type) {
        case GSLabelFont.LetterType.Letter:
          {
            tk2dSpriteDefinition def = _font.spriteCollection.spriteDefinitions[fontSymbol.spriteId];

            for (int i = 0; i < def.indices.Length; i++) {
              // Each definition's indices refer to its own vertices, so they are shifted by the
              // count already written; for a second glyph after a 4-vertex one, index 0 becomes 4.
              meshTriangles[mTrianglesStart + i] = def.indices[i] + mVertexStart;
            }
            mTrianglesStart += def.indices.Length;

            Bounds bounds = def.GetUntrimmedBounds();

            float letter_position_y_offset = 0;
            // Lower puts the glyph's untrimmed bottom on position_offset.y; Middle cancels the
            // half-height shift, leaving the glyph's y origin at textOffset.y. Upper: with min.y
            // -2, height 4, scale 1, position_offset.y is -4 and this offset 2, so vertex y 2
            // lands at 0 and -2 at -4.
            switch (_anchor) {
              case tk2dBaseSprite.Anchor.LowerLeft:
              case tk2dBaseSprite.Anchor.LowerCenter:
              case tk2dBaseSprite.Anchor.LowerRight:
                letter_position_y_offset = -bounds.min.y * _scale.y; // Вычисляется относительно общей точки вровнивания
                break;
              case tk2dBaseSprite.Anchor.MiddleLeft:
              case tk2dBaseSprite.Anchor.MiddleCenter:
              case tk2dBaseSprite.Anchor.MiddleRight:
                letter_position_y_offset = _textRect.height * 0.5f;
                break;
              case tk2dBaseSprite.Anchor.UpperLeft:
              case tk2dBaseSprite.Anchor.UpperCenter:
              case tk2dBaseSprite.Anchor.UpperRight:
                letter_position_y_offset =  bounds.min.y * _scale.y + _textRect.height; // Вычисляется относительно общей точки вровнивания
                break;
            }

            // Position vertices
            int verticesCount = def.positions.Length;
            for (int i = 0; i < verticesCount; i++) {
              // Subtracting bounds.min.x puts the glyph's untrimmed left edge on the pen position;
              // z is only scaled, not offset.
              meshVertices[mVertexStart + i].x = position_offset.x + (def.positions[i].x * _scale.x) - (bounds.min.x * _scale.x) + 0;
              meshVertices[mVertexStart + i].y = position_offset.y + (def.positions[i].y * _scale.y) + letter_position_y_offset;
              meshVertices[mVertexStart + i].z = def.positions[i].z * _scale.z;
            }
            mVertexStart += verticesCount;
            // Advance is the scaled untrimmed width plus scaled letterSpace; spaces below advance
            // by their scaled spaceSize with no letter gap.
            position_offset.x += bounds.size.x * _scale.x + _letterSpace * _scale.x;
            
            for (int i = 0; i < def.normals.Length; i++) {
              meshNormals[mNormalStart + i] = def.normals[i];
            }
            mNormalStart += def.normals.Length;

            for (int i = 0; i < def.tangents.Length; i++) {
              meshTangents[mTangentsStart + i] = def.tangents[i];
            }
            mTangentsStart += def.tangents.Length;

            for (int i = 0; i < def.uvs.Length; i++) {
              meshUvs[mUvsStart + i] = def.uvs[i];
            }
            mUvsStart += def.uvs.Length;

            // The renderer holds one material; a glyph's material is assigned whenever it differs
            // from the current shared one, so the last such glyph decides it for the whole label.
            if (GSUtils.renderer(this).sharedMaterial != def.materialInst) {
              GSUtils.renderer(this).material = def.materialInst;
            }
          } 
          break;
        case GSLabelFont.LetterType.Space: { 
            position_offset.x += fontSymbol.spaceSize * _scale.x;
          } 
          break;
      }

    }
    for (int i = 0; i < meshColors.Length; i++) {
      meshColors[i] = new Color32(255, 255, 255, 255);
    }

    if (mesh == null) {
      mesh = new Mesh();
      mesh.hideFlags = HideFlags.DontSave;
      GetComponent<MeshFilter>().mesh = mesh;
    }
    // Clear drops the previous triangles first so that assigning a shorter vertex array doesn't
    // conflict with old indices; triangles are assigned last for the same reason.
    mesh.Clear();
    mesh.vertices = meshVertices;
    mesh.normals = meshNormals;
    mesh.tangents = meshTangents;
    mesh.colors32 = meshColors;
    mesh.uv = meshUvs;
    mesh.triangles = meshTriangles;
    
    this.isDirty = false;

  }

  /// <summary>
  /// Returns one rectangle per character in local space, laid out like BuildText's second pass but
  /// starting from the stored textRect. With untrimmed false each rectangle covers only the trimmed
  /// sprite area inside its untrimmed cell. _font must be assigned, as its letters are read
  /// directly.
  /// </summary>
  public Rect[] letterBounds(bool untrimmed = true) {
    Vector2 position_offset = new Vector2(textRect.center.x - textRect.width * 0.5f, textRect.center.y - textRect.height * 0.5f );

    Rect[] result = new Rect[text.Length];
    int i_letter = -1;
      
    foreach (var letter in this.text) {
      i_letter++;
      GSLabelFont.Letter fontSymbol = null;
      foreach (GSLabelFont.Letter letterfromFont in _font.letters) {
        if (letterfromFont.iLetter == letter) {
          fontSymbol = letterfromFont;
          break;
        }
      }
      if (fontSymbol == null) {
        // Characters with no font entry keep their slot as a zero-size rectangle at the current
        // pen position and do not advance it.
        result[i_letter] = new Rect(position_offset.x, position_offset.y, 0, 0);
        continue;
      }
      switch (fontSymbol.type) {
        case GSLabelFont.LetterType.Letter:
          {
            tk2dSpriteDefinition def = _font.spriteCollection.spriteDefinitions[fontSymbol.spriteId];
            Bounds bounds_untrimmed = def.GetUntrimmedBounds();
            Bounds bounds_min = untrimmed ? def.GetUntrimmedBounds() : def.GetBounds() ;

            float letter_position_y_offset = 0;
            switch (_anchor) {
              case tk2dBaseSprite.Anchor.LowerLeft:
              case tk2dBaseSprite.Anchor.LowerCenter:
              case tk2dBaseSprite.Anchor.LowerRight:
                letter_position_y_offset = -bounds_untrimmed.min.y * _scale.y; // Вычисляется относительно общей точки вровнивания
                break;
              case tk2dBaseSprite.Anchor.MiddleLeft:
              case tk2dBaseSprite.Anchor.MiddleCenter:
              case tk2dBaseSprite.Anchor.MiddleRight:
                letter_position_y_offset = _textRect.height * 0.5f;
                break;
              case tk2dBaseSprite.Anchor.UpperLeft:
              case tk2dBaseSprite.Anchor.UpperCenter:
              case tk2dBaseSprite.Anchor.UpperRight:
                letter_position_y_offset = bounds_untrimmed.min.y * _scale.y + _textRect.height; // Вычисляется относительно общей точки вровнивания
                break;
            }

            // x adds the trimmed-minus-untrimmed left edge difference (zero when untrimmed); y
            // equals where BuildText puts a vertex at bounds_min.min.y.
            result[i_letter] = new Rect(
              position_offset.x + (bounds_min.min.x - bounds_untrimmed.min.x) * _scale.x,
              position_offset.y + letter_position_y_offset + (bounds_min.min.y) * _scale.y,
              (bounds_min.max.x - bounds_min.min.x) * _scale.x,
              (bounds_min.max.y - bounds_min.min.y) * _scale.y
            );

            position_offset.x += (bounds_untrimmed.size.x) * _scale.x + _letterSpace * _scale.x;
            break;
          }
        case GSLabelFont.LetterType.Space:
          {
            result[i_letter] = new Rect(position_offset.x, position_offset.y, fontSymbol.spaceSize * _scale.x, 0);
            position_offset.x += fontSymbol.spaceSize * _scale.x;
            break;
          }
      }
    }
    return result;
  }
}

[Serializable]
public class GSLabelFont : MonoBehaviour {
  /// <summary>
  /// Letter starts at 1, so an unset type of 0 matches neither value and the entry is ignored by
  /// every switch here.
  /// </summary>
  public enum LetterType { Letter = 1, Space };

  [Serializable]
  public class Letter {
    [SerializeField]
    public int iLetter;
    [SerializeField]
    public LetterType type;
    [SerializeField]
    public int spriteId;
    [SerializeField]
    public float spaceSize;
    public Letter(LetterType _type) {
      type = _type;
    }
  }

  [SerializeField]
  public List<Letter> letters;

  #region Atlas
  [SerializeField]
  public tk2dSpriteCollectionData spriteCollection;
  #endregion

  /// <summary>
  /// Unscaled size of one character: the trimmed or untrimmed bounds extent for letters,
  /// (spaceSize, 0) for spaces, and zero for codes not in letters.
  /// </summary>
  public Vector2 letterSize(char cLetter, bool untrimmed) {
    Vector2 _result = Vector2.zero;
    Letter letter = null;
    foreach (Letter find_letter in this.letters) {
      if (find_letter.iLetter == cLetter) {
        letter = find_letter;
        break;
      } 
    }

    if (letter == null) {
      return _result;
    }

    switch (letter.type) {
      case LetterType.Letter: {
          tk2dSpriteDefinition def = spriteCollection.spriteDefinitions[letter.spriteId];
          Bounds bounds = untrimmed ? def.GetUntrimmedBounds() : def.GetBounds();

          _result.x = bounds.max.x - bounds.min.x;
          _result.y = bounds.max.y - bounds.min.y;
        } break;
      case LetterType.Space: {
          _result.x = letter.spaceSize;
          _result.y = 0;
        } break;
    }


    return _result;
  }




}
