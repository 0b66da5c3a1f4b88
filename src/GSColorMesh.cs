/*
 * Builds a solid-colored quad centered on the object, sized by size and tinted through vertex
 * colors. Awake creates and fills the mesh once; setting size or color only marks it dirty, and
 * LateUpdate rebuilds it at most once per frame. The component owns the mesh and destroys it in
 * OnDestroy.
 */
using UnityEngine;

	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	public class GSColorMesh : MonoBehaviour
	{
		private bool	_isDirty	= false;
		private Mesh	_mesh;

		[SerializeField] private Vector2	_size	= new Vector2(1, 1);
		[SerializeField] private Color		_color	= Color.white;

		public Mesh		mesh {
			get {
				return _mesh;
			}
		}
		public Vector2	size {
			get {
				return _size;
			}
			set {
				_size		= value;
				_isDirty	= true;
			}
		}
		public Color	color {
			get {
				return _color;
			}
			set {
				_color		= value;
				_isDirty	= true;
			}
		}

		private void Awake()
		{
			_createMesh();
			_updateMesh();
		}
		void LateUpdate()
		{
			if(_isDirty) {
				_updateMesh();
			}
		}
		void OnDestroy()
		{
			if(_mesh != null) {
				GSUtils.DestroyObject(_mesh, false);
			}
		}
		private void _createMesh()
		{
			if(_mesh != null) {
				return;
			}
			GetComponent<MeshFilter>().mesh		= _mesh		= new Mesh();
			_mesh.hideFlags	= HideFlags.HideAndDontSave;
			_mesh.name		= "GSColorMesh mesh";

			Vector2[]		uv = new Vector2[4];
			for (int x = 0; x <= 1; x++) {
				for (int y = 0; y <= 1; y++) {
					// Index x*2+y gives 0=(0,0), 1=(0,1), 2=(1,0), 3=(1,1), the same order
					// _updateMesh uses for vertices.
					uv [x * 2 + y]	= new Vector2 (x, y);
				}
			}
			_mesh.vertices	= new Vector3[4];
			_mesh.uv		= uv;
			// The two triangles share the 0–3 diagonal and together cover the quad.
			_mesh.triangles	= new int[] {
				0, 3, 1, 
				2, 3, 0
			};
			_mesh.RecalculateNormals();
		}
		private void _updateMesh()
		{
			_isDirty	= false;
			
			if(GSUtils.renderer(this).sharedMaterial == null) {
				Debug.LogError("Attach material with \"GSCore/GSColorMesh\"", gameObject);
			}

			Vector3[] v = new Vector3[4];
			for (int x = 0; x <= 1; x++) {
				for (int y = 0; y <= 1; y++) {
					// With size (2,1), vertex 0 is (-1,-0.5) and vertex 3 is (1,0.5), so the quad
					// spans size around the origin.
					v [x * 2 + y]	= new Vector3(_size.x * x - _size.x * 0.5f, _size.y * y - _size.y * 0.5f, 0);
				}
			}
			_mesh.vertices	= v;

			Color	color = _color;
			Color[] n = new Color[4];
			for(int i = 0; i < 4; i++) {
				n [i]	= color;
			}
			_mesh.colors	= n;

			_mesh.RecalculateNormals();
			_mesh.RecalculateBounds();
		}
	}
