/*
 * Draws a rectangle centred on the object with a four-vertex mesh and a material it creates
 * itself, tinted through per-vertex colours. Awake builds the mesh, writes its corners and creates
 * the material. After that, the color and size setters only raise a dirty flag, and LateUpdate
 * rewrites the vertices at most once per frame. Assigning a texture also resizes the rectangle at
 * 100 texture pixels per world unit. Every size assignment is reported to the optional handler.
 */
using UnityEngine;

[AddComponentMenu("[GS]/GS Sprite")]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class GSSprite : MonoBehaviour {
    public interface IHandler {
        void spriteChangedSize(GSSprite sprite);
    }

	[SerializeField]
	Shader _shader;
	[SerializeField]
	Color _color = Color.white;
	[SerializeField]
	Vector2 _size = new Vector2(1f, 1f);

	private Material _material;
	private Mesh _mesh;

	/// <summary>
	/// Raised by the color and size setters and cleared by _updateMesh, so several changes in one
	/// frame cost one rebuild.
	/// </summary>
	private bool _isDirty;

	[System.NonSerialized]
	public IHandler handler;

	// Properties
	
	public Material material {
        get {
            if (_material == null) {
                _createMaterial(_shader);
            }
            return _material;
        }
	}
    
	public Mesh mesh {
        get {
            if (_mesh == null) {
                _createMesh();
            }
            return _mesh;
        }
	}

	public Color color {
		get {
			return _color;
		}
		set {
			if (_color == value) {
				return;
			}
			_color = value;
			_isDirty = true;
		}
	}
	// Functions

	void Awake() {
		// The mesh must exist before _updateMesh writes to it.
		_createMesh();
		_updateMesh();
		_createMaterial(_shader);
	}

	void LateUpdate() {
		if (_isDirty) {
			_updateMesh();
		}
	}

	void OnDestroy() {
		if (_mesh != null) {
			GSUtils.DestroyObject(_mesh, false);
		}
		if (_material != null) {
			GSUtils.DestroyObject(_material, false);
		}
	}

	void _createMesh() {
		if (_mesh != null) {
			return;
		}
		GetComponent<MeshFilter>().mesh = _mesh = new Mesh();
		_mesh.hideFlags = HideFlags.HideAndDontSave;
		_mesh.name = "GSSprite mesh";
		var uv = new Vector2[4];
		for (int y = 0; y <= 1; y++) {
			for (int x = 0; x <= 1; x++) {
				// Slot y*2+x holds (y, x), giving UVs (0,0), (0,1), (1,0), (1,1) in the corner
				// order that _updateMesh uses: bottom-left, top-left, bottom-right, top-right.
				uv[y*2+x] = new Vector2(y, x);
			}
		}

		_mesh.vertices = new Vector3[4];
		_mesh.uv = uv;
		// Two triangles over the four corners: 0-1-3 and 3-2-0, sharing the diagonal from corner 0
		// to corner 3.
		_mesh.triangles = new int[]{0,1,3,3,2,0};
		_mesh.RecalculateNormals();
	}

	void _updateMesh() {
		_isDirty = false;
		// Corners sit at plus or minus half the size around the origin; size (2, 1) gives x of -1
		// or 1 and y of -0.5 or 0.5.
		var verts = new Vector3[]{	
			new Vector3( -_size.x * 0.5f, -_size.y * 0.5f, 0.0f),
			new Vector3( -_size.x * 0.5f, +_size.y * 0.5f, 0.0f),
			new Vector3( +_size.x * 0.5f, -_size.y * 0.5f, 0.0f),
			new Vector3( +_size.x * 0.5f, +_size.y * 0.5f, 0.0f),
		};
		_mesh.colors = new Color[]{_color, _color, _color, _color};
		_mesh.vertices = verts;
		_mesh.RecalculateBounds();
	}
    
    void _createMaterial(Shader s) {
        if (_material != null) {
            return;
        }
        _material = new Material(s);
        _material.hideFlags = HideFlags.NotEditable;
        _material.name = "GSSprite.material";
		GSUtils.renderer(this).material = _material;
	}

	public Texture2D texture {
		get {
			Material mat = null;
            mat = GSUtils.renderer(this).material;
			return mat == null ? null : mat.mainTexture as Texture2D;
		}
		set {
			Material mat = GSUtils.renderer(this).material;
			if (mat == null) {
                Debug.Log("First set shader!");
				return;
			}
			mat.mainTexture = value;
			if (value != null) {
				// A 256 x 128 texture gives size (2.56, 1.28); going through the size setter marks
				// the mesh dirty and notifies the handler.
				size = new Vector2(value.width / 100f, value.height / 100f);
			}
		}
	}

	public Shader shader {
		get {
			return _shader;
		}
	}

	public Vector2 size {
		get {
			return _size;
		}
		set {
			// There is no equality check here, so the handler is notified even when the size is
			// unchanged.
			_size = value;
			_isDirty = true;
			if (handler != null) {
				handler.spriteChangedSize(this);
			}
		}
	}
}
