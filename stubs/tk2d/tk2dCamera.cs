// Stand-in for 2D Toolkit's camera and camera anchors (not the add-on): an orthographic view of native-resolution pixels at orthographicPixelsPerMeter, centred on the camera; anchors sit at its edges and corners.
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
    public float orthographicPixelsPerMeter = 1f;
}

public class tk2dCamera : MonoBehaviour
{
    public static tk2dCamera Instance { get; private set; }

    [SerializeField] tk2dCameraSettings cameraSettings = new tk2dCameraSettings();
    /// <summary>Design resolution in pixels; 0 takes the screen's.</summary>
    [SerializeField] int _nativeResolutionWidth, _nativeResolutionHeight;
    [SerializeField] float zoomFactor = 1f;

    public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

    public int nativeResolutionWidth
    {
        get { return _nativeResolutionWidth > 0 ? _nativeResolutionWidth : Screen.width; }
        set { _nativeResolutionWidth = value; }
    }

    public int nativeResolutionHeight
    {
        get { return _nativeResolutionHeight > 0 ? _nativeResolutionHeight : Screen.height; }
        set { _nativeResolutionHeight = value; }
    }

    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = value; }
    }

    public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

    /// <summary>The world rectangle the camera shows.</summary>
    public Rect ScreenExtents
    {
        get
        {
            float ppm = cameraSettings.orthographicPixelsPerMeter * zoomFactor;
            float w = nativeResolutionWidth / ppm, h = nativeResolutionHeight / ppm;
            var p = transform.position;
            return new Rect(p.x - w * 0.5f, p.y - h * 0.5f, w, h);
        }
    }

    void Awake()
    {
        Instance = this;
        UpdateCameraMatrix();
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Sets the Unity camera to show ScreenExtents.</summary>
    public void UpdateCameraMatrix()
    {
        var cam = GetComponent<Camera>();
        if (cam == null) return;
        // Sets the Unity camera to orthographic in every case, with its size taken only from the
        // ScreenExtents height; the real 2D Toolkit camera also offers a perspective projection.
        cam.orthographic = true;
        cam.orthographicSize = ScreenExtents.height * 0.5f;
    }
}

/// <summary>Keeps its transform at a point of the camera's view (AnchorPoint), offset by
/// AnchorOffsetPixels.</summary>
public class tk2dCameraAnchor : MonoBehaviour
{
    [SerializeField] tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft;
    [SerializeField] Vector2 offset = Vector2.zero;
    [SerializeField] Camera anchorCamera;

    public tk2dBaseSprite.Anchor AnchorPoint
    {
        get { return anchor; }
        set { anchor = value; }
    }

    public Vector2 AnchorOffsetPixels
    {
        get { return offset; }
        set { offset = value; }
    }

    public Camera AnchorCamera
    {
        get { return anchorCamera; }
        set { anchorCamera = value; }
    }

    tk2dCamera FindCamera()
    {
        tk2dCamera cam = anchorCamera != null ? anchorCamera.GetComponent<tk2dCamera>() : null;
        if (cam == null) cam = GetComponentInParent<tk2dCamera>();
        return cam != null ? cam : tk2dCamera.Instance;
    }

    void Start()
    {
        ForceUpdateTransform();
    }

    void Update()
    {
        ForceUpdateTransform();
    }

    public void ForceUpdateTransform()
    {
        var cam = FindCamera();
        if (cam == null) return;
        Rect r = cam.ScreenExtents;
        int a = (int)anchor;
        float ppm = cam.CameraSettings.orthographicPixelsPerMeter * cam.ZoomFactor;
        float x = r.xMin + r.width * (a % 3) * 0.5f + offset.x / ppm;
        float y = r.yMin + r.height * (a / 3) * 0.5f + offset.y / ppm;
        var p = transform.position;
        if (p.x != x || p.y != y) transform.position = new Vector3(x, y, p.z);
    }
}
