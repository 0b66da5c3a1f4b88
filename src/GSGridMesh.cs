/*
 * Builds a flat grid mesh of gridWidth by gridHeight cells on this object's MeshFilter and chooses
 * its renderer material. Vertices, UVs and colours are kept in serialized arrays indexed x *
 * (gridHeight + 1) + y, so edits persist. The setters change those arrays and mark the mesh dirty,
 * and Update rebuilds it on the next frame. A static default material is created in OnEnable.
 */
using UnityEngine;

/// <summary>
/// Runs OnEnable and Update in the editor as well, so the grid shows and updates while editing.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]

public class GSGridMesh : MonoBehaviour {

    // editor
    public Shader shader;
    /// <summary>
    /// When set, this material is applied, and the size of its main texture in camera pixels per
    /// meter sets the grid's size.
    /// </summary>
    public Material material;
    
    // internal
    private static Material defaultMaterial = null;
    private Mesh _mesh;
    
    // mesh properties
    [SerializeField]
    private Vector3[] vertices;
    [SerializeField]
    private Vector2[] uvs;
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private int[] triangles;
    public bool invertNormals = false;
    
    /// <summary>
    /// Set by the setters; Update rebuilds the mesh only when this is true.
    /// </summary>
    private bool isDirty = true;
    
    public int gridWidth = 1;
    public int gridHeight = 1;
    
    public GSGridMesh() : base() {
    }
    
    public void updateMesh() {
        isDirty = false;
        // With no shader, no material and no default material, the mesh is removed instead of
        // built.
        if (shader == null && material == null && defaultMaterial == null) {
            GetComponent<MeshFilter>().mesh = _mesh = null;
            return;
        }
        if (_mesh == null) {
            _mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = _mesh;
        }
        // Without a material the grid spans 3 by 3 units.
        Vector2 size = new Vector2(3f, 3f);
        Renderer renderer = GSUtils.renderer(this);
        if (material != null) {
            if (renderer.sharedMaterial != material) {
                renderer.material = material;
            }
            // The pixels-per-meter value comes from the tk2dCamera on the main camera, e.g. a
            // 256-pixel texture at 100 gives 2.56 units.
            float ppi = Camera.main.GetComponent<tk2dCamera>().CameraSettings.orthographicPixelsPerMeter;
            size.x = material.mainTexture.width / ppi;
            size.y = material.mainTexture.height / ppi;
        } else if (shader != null && material == null) {
            // A new material is made only when the shader differs, not on every rebuild.
            if (renderer.sharedMaterial == null || shader != renderer.sharedMaterial.shader) {
                renderer.material = new Material(shader);
                renderer.sharedMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
        } else if (shader == null && material == null && defaultMaterial != null && renderer.sharedMaterial != defaultMaterial) {
            renderer.material = defaultMaterial;
        }
        
        // Sizes below 1 are clamped, so the count and the divisions below never use zero.
        if (gridWidth < 1) gridWidth = 1;
        if (gridHeight < 1) gridHeight = 1;
        // There are one more vertex than cells along each axis, e.g. a 2 by 3 grid gives 12
        // vertices and 36 triangle indices.
        int count = (gridWidth + 1) * (gridHeight + 1);
        // The arrays are regenerated only when the vertex count changes. Edited vertices and
        // colours survive rebuilds, but resizing resets them all, and a new material size does not
        // move existing vertices.
        if (vertices == null || vertices.Length != count) {
            vertices = new Vector3[count];
            uvs = new Vector2[count];
            colors = new Color[count];
            triangles = new int [gridWidth * gridHeight * 6];
            
            for (int x = 0; x <= gridWidth; x++) {
                for (int y = 0; y <= gridHeight; y++) {
                    // The index walks a column of gridHeight + 1 vertices per x, e.g. with
                    // gridHeight 3, vertex (1,2) is at 6.
                    vertices[x * (gridHeight + 1) + y] = new Vector3(size.x * x / gridWidth, size.y * y / gridHeight, 0);
                    uvs[x * (gridHeight + 1) + y] = new Vector2((float)x / gridWidth, (float)y / gridHeight);
                }
            }
            
            for (int x = 0; x < gridWidth; x++) {
                for (int y = 0; y < gridHeight; y++) {
                    // Each cell takes 6 indices for two triangles, starting at k.
                    int k = (x * gridHeight + y) * 6;
                    triangles[k + 0] = x * (gridHeight + 1) + y;
                    triangles[k + 1] = (x + 1) * (gridHeight + 1) + (y + 1);
                    triangles[k + 2] = (x + 1) * (gridHeight + 1) + y;
                    
                    triangles[k + 3] = x * (gridHeight + 1) + (y + 1);
                    triangles[k + 4] = (x + 1) * (gridHeight + 1) + (y + 1);
                    triangles[k + 5] = x * (gridHeight + 1) + y;
                }
            }
            
            for (int i = 0; i < count; i++) {
                // Vertex colours start as opaque white.
                colors[i] = new Color(1f, 1f, 1f, 1f);
            }
        }
        
        // Triangles are cleared first so the old indices never point past the end of a smaller
        // vertex array while it is being replaced.
        _mesh.triangles = new int[0];
        _mesh.vertices = vertices;
        _mesh.uv = uvs;
        _mesh.colors = colors;
        _mesh.triangles = triangles;
        _mesh.RecalculateBounds();
        _mesh.RecalculateNormals();
        // After Unity computes the normals, each one is negated when invertNormals is set.
        if (invertNormals) {
            Vector3 [] ns = _mesh.normals;
            for (int i = 0; i < ns.Length; i++) {
                Vector3 n = ns[i];
                n = new Vector3(-n.x, -n.y, -n.z);
                ns[i] = n;
            }
            _mesh.normals = ns;
        }
    }
    
    private void OnEnable() {
        if (defaultMaterial == null) {
            // A single shared default material is created and hidden from saving.
            defaultMaterial = new Material(Shader.Find("GSCore/GSColorMesh"));
            defaultMaterial.hideFlags = HideFlags.HideAndDontSave;
        }
        updateMesh();
    }
    
    private void Update() {
        if (isDirty) {
            updateMesh();
        }
    }
    
    public Vector3 getVertex(int ix, int iy) {
        // Indices beyond the grid return zero instead of reading the array.
        if (ix > gridWidth || iy > gridHeight) return Vector3.zero;
        return vertices[ix * (gridHeight + 1) + iy];
    }
    
    public void setVertex(int ix, int iy, Vector3 position) {
        if (ix > gridWidth || iy > gridHeight) return;
        // The change shows only after the next Update rebuilds the mesh.
        vertices[ix * (gridHeight + 1) + iy] = position;
        isDirty = true;
    }
    
    public void setUV(int ix, int iy, Vector2 uv) {
        if (ix > gridWidth || iy > gridHeight) return;
        uvs[ix * (gridHeight + 1) + iy] = uv;
        isDirty = true;
    }
    
    public Color getColor(int ix, int iy) {
        if (ix > gridWidth || iy > gridHeight) return Color.black;
        return colors[ix * (gridHeight + 1) + iy];
    }
    
    public void setColor(int ix, int iy, Color color) {
        if (ix > gridWidth || iy > gridHeight) return;
        colors[ix * (gridHeight + 1) + iy] = color;
        isDirty = true;
    }
    
    public void setVertexColor(int ix, int iy, Vector3 position, Color color) {
        if (ix > gridWidth || iy > gridHeight) return;
        // Sets the position and the colour together, marking the mesh dirty once.
        vertices[ix * (gridHeight + 1) + iy] = position;
        colors[ix * (gridHeight + 1) + iy] = color;
        isDirty = true;
    }
    
} // class
