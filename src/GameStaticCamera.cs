/*
 * Renders a camera into a screen-sized RenderTexture only on request and shows that texture on a
 * quad. The quad's corners are placed where the main camera's screen corners fall in View's local
 * space. The camera itself stays disabled. UpdateBackground, focus changes and pause changes set a
 * flag that LateUpdate consumes with a single manual Render.
 */
using UnityEngine;

public class GameStaticCamera : MonoBehaviour
{
    public RenderTexture Texture;
    public Material StaticViewMaterial;
    public Transform View;

    Vector3[] _points = new Vector3[4];

    bool _isWaitRender = false;

    static GameStaticCamera _instance = null;
    /// <summary>
    /// Found lazily with FindObjectOfType and cached. Returns null if the scene has no
    /// GameStaticCamera.
    /// </summary>
    public static GameStaticCamera Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameStaticCamera)) as GameStaticCamera;
            }
            return _instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Disabled so the camera draws only through the explicit Render call in LateUpdate.
        GetComponent<Camera>().enabled = false;

        Texture = new RenderTexture(Screen.width, Screen.height, 24);
        GetComponent<Camera>().targetTexture = Texture;
        StaticViewMaterial.mainTexture = Texture;

        // Each screen corner is projected with View.position.z as the screen depth, then converted
        // into View's local space. The order is bottom-left, bottom-right, top-left, top-right,
        // which the UV array matches.
        _points[0] = View.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(0, 0, View.position.z)));
        _points[1] = View.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, View.position.z)));
        _points[2] = View.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, View.position.z)));
        _points[3] = View.InverseTransformPoint(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, View.position.z)));

        Mesh mesh = new Mesh();
        mesh.vertices = _points;
        // Two triangles, 0-2-1 and 1-2-3, cover the quad spanned by the four corners.
        mesh.triangles = new int[6] { 0, 2, 1, 1, 2, 3 };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.RecalculateBounds();
        View.GetComponent<MeshFilter>().mesh = mesh;
    }

    public void UpdateBackground()
    {
        _isWaitRender = true;
    }

    void OnApplicationFocus(bool focusStatus)
    {
        //render next frame
        _isWaitRender = true;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        //render next frame
        _isWaitRender = true;
    }

    void LateUpdate()
    {
        if (_isWaitRender)
        {
            GetComponent<Camera>().Render();
            // The flag is cleared after rendering, so several requests in one frame cause a single
            // render.
            _isWaitRender = false;
        }
    }
}
