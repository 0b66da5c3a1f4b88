/*
 * Lets the user pan, pinch-zoom and rotate a picture behind a fixed crop frame, then crops it into
 * a new picture. InitFromTexture or InitFromUrl opens the panel. The URL path first downloads the
 * image and saves it as a JPG. Both paths end in PrepareForCrop, which fits the image to the frame
 * and registers it with selectData as picId. Pointer handlers collect held touches, and LateUpdate
 * turns them into a pan or a zoom; every size or position change goes through ClampMoving. Done
 * maps the frame corners to texture pixels, crops, raises PictureAdded and deactivates the object,
 * and OnDisable then deletes the temporary picture.
 */
using System;
using Mkey;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ScaleAndCrop : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Local positions of picTL and picBR bound the crop frame: width is BR.x minus TL.x and height
	/// is TL.y minus BR.y, so TL must sit left of and above BR.
	/// </summary>
	public Transform picTL;
	public Transform picBR;
	//for screenshot
	public Transform bgBR;
	/// <summary>
	/// Read only by TakeScreenshot, where the world-space x span of bgTL to bgBR is divided by the
	/// camera's pixel width.
	/// </summary>
	public Transform bgTL;

	/// <summary>
	/// Multiplies the pinch ratio before Zoom; at 1 the ratio passes through unchanged.
	/// </summary>
	private float zoomSpeed = 1.0f;

	/// <summary>
	/// Invoked with the id CropPicture returns, and only when that id is above -1.
	/// </summary>
	public Action<int> PictureAdded;

	/// <summary>
	/// Tied to the GameObject's active state; SelectBackButtonHandle checks it to route Escape to
	/// Cancel.
	/// </summary>
	public bool IsOpened{ get { return gameObject.activeSelf; } }

	/// <summary>
	/// Degrees, kept to 0, 90, 180 or 270 by Rotate and reset to 0 by PrepareForCrop.
	/// </summary>
	private int rotationAngle;
	/// <summary>
	/// Quarter-turn code passed to CropPicture: Rotate maps 0° to 0, 90° to 3, 180° to 2 and 270°
	/// to 1.
	/// </summary>
	private int angle;
	[SerializeField]
	private RawImage sourceImage;
	[SerializeField]
	private GameObject loadingIndicator;
	[SerializeField]
	private SelectData selectData;
    [SerializeField]
    private UnityEngine.UI.Text lblDone;

	/// <summary>
	/// Pointer events currently held, in press order; LateUpdate reads their live positions each
	/// frame.
	/// </summary>
	private List<PointerEventData> touches = new List<PointerEventData>();

    void Start()
    {
        
        lblDone.text = SharedData.GetLocalizedString(LocalizationKeys.CropImageDone);
    }

	void OnEnable()
	{
		// Pinch zoom needs more than one touch, so multitouch is on only while the panel is
		// active.
		Input.multiTouchEnabled = true;
		return;
	}

	void OnDisable()
	{
		Input.multiTouchEnabled = false;
		// Runs on every close path, including after a successful crop, since the cropped result
		// has its own id from CropPicture.
		if (picId > 0)
		{
			selectData.DeleteTemporaryPicture(picId);
		}
	}

	void Update()
	{
		return;
	}

	void LateUpdate()
	{
		// One touch pans and two touches pinch-zoom. Zero or three or more touches empty the list,
		// so a third finger cancels the gesture.
		if (touches.Count == 1)
		{
            Vector2 localPointerPosition;
            // If the touch cannot be projected onto the panel's plane, this frame's pan is
            // skipped.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, touches[0].position, touches[0].pressEventCamera, out localPointerPosition))
            {
                return;
            }

            // Offset from where the finger went down, in panel space, added to the image position
            // saved in OnPointerDown.
            Vector2 cursorDelta = localPointerPosition - startCursorPos;
            Vector2 targetPosition = dragStartPosition + cursorDelta;

            sourceImage.rectTransform.anchoredPosition = ClampMoving(targetPosition);
		}
		else if (touches.Count == 2)
		{
			float deltaTouches = DeltaTouches(touches[0], touches[1]);

			Zoom(deltaTouches * zoomSpeed);
		}
		else
		{
			touches.Clear();
		}
	}

	#region Zoom and move
	/// <summary>
	/// Returns the ratio of the distance after adding each pointer's delta to the current distance.
	/// Example: fingers 100 apart each moving 10 outward give 120/100 = 1.2, so the image grows by
	/// 20%.
	/// </summary>
	private static float DeltaTouches(PointerEventData first, PointerEventData second)
	{
		float newDistance = Vector3.Distance(first.position + first.delta, second.position + second.delta);
		float oldDistance = Vector3.Distance(first.position, second.position);

		return (newDistance / oldDistance);
	}
	/// <summary>
	/// Scales by value and clamps each side between one and three frame sizes. It reads rotation
	/// from the transform's z angle rather than rotationAngle.
	/// </summary>
	private void Zoom(bool zoomIn, float value)
	{
		float frameWidth = picBR.localPosition.x - picTL.localPosition.x;
		float frameHeight = picTL.localPosition.y - picBR.localPosition.y;

		if (Math.Abs(sourceImage.rectTransform.rotation.eulerAngles.z % 180.0f) < Mathf.Epsilon)
		{
			sourceImage.rectTransform.sizeDelta = new Vector2(
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.x*value, frameWidth, 3*frameWidth),
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.y*value, frameHeight, frameHeight*3));
		}
		else
		{
			float scaleRatio = sourceImage.rectTransform.sizeDelta.x/sourceImage.rectTransform.sizeDelta.y;
			sourceImage.rectTransform.sizeDelta = new Vector2(
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.x*value, frameHeight*scaleRatio, 3*frameWidth*scaleRatio),
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.y*value, frameWidth, 3*frameWidth));
		}

		sourceImage.rectTransform.anchoredPosition = ClampMoving(sourceImage.rectTransform.localPosition);
	}
	/// <summary>
	/// Multiplies both sides by value and clamps each between the size that just fills the frame
	/// and three times that. The bounds come from the cached frame and image aspect ratios.
	/// Example: a 400×400 frame and a 2:1 image take the else branch, giving width 800 to 2400 and
	/// height 400 to 1200.
	/// </summary>
	private void Zoom(float value)
	{
		if (!IsRotated())
		{
			if (frameAspectRatio > imageAspectRatio)
			{
				sourceImage.rectTransform.sizeDelta = new Vector2(
					Mathf.Clamp(sourceImage.rectTransform.sizeDelta.x*value, frameWidth, 3*frameWidth),
					Mathf.Clamp(sourceImage.rectTransform.sizeDelta.y*value, frameWidth/imageAspectRatio, frameWidth*3/imageAspectRatio));
			}
			else
			{
				sourceImage.rectTransform.sizeDelta = new Vector2(
					Mathf.Clamp(sourceImage.rectTransform.sizeDelta.x*value, frameHeight*imageAspectRatio, 3*frameHeight*imageAspectRatio),
					Mathf.Clamp(sourceImage.rectTransform.sizeDelta.y*value, frameHeight, frameHeight*3));
			}

			
		}
		else
		{
			// At 90° or 270° the on-screen width is sizeDelta.y, so the height is bounded by
			// frameWidth.
			sourceImage.rectTransform.sizeDelta = new Vector2(
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.x*value, frameWidth*imageAspectRatio, 3*frameWidth*imageAspectRatio),
				Mathf.Clamp(sourceImage.rectTransform.sizeDelta.y*value, frameWidth, 3*frameWidth));
		}

		// A size change moves the allowed range of positions, so the position is re-clamped.
		sourceImage.rectTransform.anchoredPosition = ClampMoving(sourceImage.rectTransform.localPosition);
	}

	/// <summary>
	/// Limits the image centre so its edges never come inside the frame edges. Example: frame x
	/// from -200 to 200 and a 600-wide image give x_1 = 100 and y_1 = -100. A target of 150 clamps
	/// to 100, which puts the image's left edge at -200.
	/// </summary>
	private Vector3 ClampMoving(Vector3 targetPosition)
	{
        // A quarter turn swaps which sizeDelta axis is horizontal on screen; the 0.01 tolerance
        // absorbs float noise in euler angles.
        bool degree90 = Math.Abs(sourceImage.rectTransform.rotation.eulerAngles.z - 90.0f) < 0.01f 
            || Math.Abs(sourceImage.rectTransform.rotation.eulerAngles.z - 270.0f) < 0.01f;

        var size_x = degree90 ? sourceImage.rectTransform.sizeDelta.y : sourceImage.rectTransform.sizeDelta.x;
        var size_y = degree90 ? sourceImage.rectTransform.sizeDelta.x : sourceImage.rectTransform.sizeDelta.y;

        float x_1 = ((RectTransform)picTL).localPosition.x + size_x / 2.0f;
		float x_2 = ((RectTransform)picBR).localPosition.y + size_y / 2.0f;
		float y_1 = ((RectTransform)picBR).localPosition.x - size_x / 2.0f;
		float y_2 = ((RectTransform)picTL).localPosition.y - size_y / 2.0f;
		
		// The bound order flips depending on whether the image is larger or smaller than the
		// frame, so the comparison keeps Mathf.Clamp's min no greater than its max.
		float clampedX = x_1<y_1 ? Mathf.Clamp(targetPosition.x, x_1, y_1) : Mathf.Clamp(targetPosition.x, y_1, x_1);
		float clampedY = x_2<y_2 ? Mathf.Clamp(targetPosition.y, x_2, y_2) : Mathf.Clamp(targetPosition.y, y_2, x_2);

		return new Vector2(clampedX, clampedY);
	}

	/// <summary>
	/// Finds the factor each on-screen side needs to reach the frame and applies the larger one
	/// through Zoom. Example: a 400×300 frame over an unrotated 200×300 image gives factors 2 and
	/// 1, so Zoom(2). A fitted image gets Zoom(1), which only re-applies the clamps.
	/// </summary>
	private void ZoomClamp()
	{
		//Calculate a zoomout to fit frame
		float zoomFactorX = 1.0f;
		float zoomFactorY = 1.0f;

		if (!IsRotated())
		{
			if (frameWidth > sourceImage.rectTransform.sizeDelta.x)
			{
				zoomFactorX = frameWidth/sourceImage.rectTransform.sizeDelta.x;
			}
			
			if (frameHeight > sourceImage.rectTransform.sizeDelta.y)
			{
				zoomFactorY = frameHeight/sourceImage.rectTransform.sizeDelta.y;
			}
		}
		else
		{
			if (frameWidth > sourceImage.rectTransform.sizeDelta.y)
			{
				zoomFactorX = frameWidth/sourceImage.rectTransform.sizeDelta.y;
			}
			if (frameHeight > sourceImage.rectTransform.sizeDelta.x)
			{
				zoomFactorY = frameHeight/sourceImage.rectTransform.sizeDelta.x;
			}
		}

		float zoomFactor = (zoomFactorX > zoomFactorY) ? zoomFactorX : zoomFactorY;
		Zoom(zoomFactor);
	}
	/// <summary>
	/// Uses the stored angle, not the transform, so it is correct only after Rotate or
	/// PrepareForCrop has set both together.
	/// </summary>
	private bool IsRotated()
	{
		return rotationAngle == 90 || rotationAngle == 270;
	}
	#endregion

	#region Mouse Cursor
	
	Vector2 dragStartPosition;
    Vector2 startCursorPos;

	public void OnDrag(PointerEventData eventData)
	{
	}
	
	/// <summary>
	/// Only the first touch records the drag origin (the image position and the pointer's local
	/// point); later touches are just added for pinching.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		touches.Add(eventData);
		if (touches.Count > 1)
		{
			return;
		}

		dragStartPosition = sourceImage.rectTransform.anchoredPosition;

		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, touches[0].position, touches[0].pressEventCamera, out startCursorPos);

	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		// Releasing any finger during a multi-touch drops all touches, so the remaining finger
		// does not pan until it is pressed again.
		if (touches.Count > 1)
		{
			sourceImage.color = new Color(1, 1, 1);
			touches.Clear();
			return;
		}
		
		touches.Remove(eventData);
	}
	#endregion
	
	/// <summary>
	/// Positive Unity z rotation is counterclockwise, so clockwise subtracts 90; -90 and 360 wrap
	/// into the 0–270 range.
	/// </summary>
	public void Rotate(bool clockwise)
	{
		rotationAngle = clockwise ? (rotationAngle - 90) : (rotationAngle + 90);

		if (rotationAngle == -90)
		{
			rotationAngle = 270;
		}

		if (rotationAngle == 360)
		{
			rotationAngle = 0;
		}

		sourceImage.rectTransform.rotation = Quaternion.Euler(0, 0, rotationAngle);

		// After a quarter turn the swapped sides may no longer cover the frame, so the image is
		// grown first and then re-centred within the new limits.
		ZoomClamp();
		sourceImage.rectTransform.anchoredPosition = ClampMoving(sourceImage.rectTransform.localPosition);

		switch (rotationAngle)
		{
			case 0: angle = 0; break;
			case 90: angle = 3; break;
			case 180: angle = 2; break;
			case 270: angle = 1; break;
		}
	}
	#region Confirmation
	public void Done()
	{
		// Ignored while no texture is set, for example while a download is still pending.
		if (sourceImage.texture == null)
		{
			UnityEngine.Debug.Log("texture not loaded yet");
			return;
		}
        SharedData.StabilityLog("scaleCropDone", string.Empty);
		SaveCropPicture ();
		return;
	}
	public void Cancel()
	{
        Advt.Intance.LogAnalyticEvent(
            EventNames.Button_Clicked,
            new string[]
            {
                EventParameterNames.Source, EventManager.currentView,
                EventParameterNames.ButtonName, ButtonNames.ScaleAndCropCancel,
            });

		// Deactivating triggers OnDisable, which deletes the temporary picture.
		this.gameObject.SetActive (false);
	}
	/// <summary>
	/// Closes through SetActive(false), so OnDisable's cleanup runs on every error path.
	/// </summary>
	private void ErrorHandle()
	{
        SharedData.StabilityLog("scaleCropError", string.Empty);
		this.gameObject.SetActive (false);
	}
	#endregion

	#region Crop source image and add it
    /// <summary>
    /// Id from AddOwnPicture; a positive value means a temporary picture exists and will be deleted
    /// on disable.
    /// </summary>
    int picId;
    /// <summary>
    /// Chooses which loaded-count counter is incremented and is sent as the analytics type.
    /// </summary>
    GameboardSettings.PictureType pictureType = GameboardSettings.PictureType.OwnLibrary;
	/// <summary>
	/// Crops the registered picture into a new one and saves it to the system pack. The texture is
	/// cleared and the panel closed whether or not the crop id was valid.
	/// </summary>
	private void SaveCropPicture()
	{
		var crop_rect = GetCropRect();

		UnityEngine.Debug.Log("crop rect: " + crop_rect);

		if (picId > 0)
		{
			// Rect fields are truncated to whole pixels; angle is the quarter-turn code from
			// Rotate.
			int new_pic_id = selectData.CropPicture(picId, (int)crop_rect.xMin, (int)crop_rect.yMin, (int)crop_rect.width, (int)crop_rect.height, angle);
            if (new_pic_id > -1)
			{
				selectData.SavePictureToSystemPack(new_pic_id);
                if (pictureType == GameboardSettings.PictureType.Facebook)
                    GeneralSettings.IncrementLoadedOwnFacebookCount();
                else
				    GeneralSettings.IncrementLoadedOwnAlbumCount();
				if (PictureAdded != null)
				{
					PictureAdded(new_pic_id);
				}
                Advt.Intance.LogAnalyticEvent(
                    EventNames.Own_Puzzle_Creation_Completed, 
                    new string[]
                    {
                        EventParameterNames.Type, pictureType.ToString(),
                    });
			}
		}
		else
		{
			UnityEngine.Debug.Log("cannot save pic, id < 0");
			ErrorHandle();
		}

		sourceImage.texture = null;
		
		gameObject.SetActive(false);
		return;
	}
	public void Test()
	{
		var crop_rect = GetCropRect();
		UnityEngine.Debug.Log("rect: " + crop_rect);
	}

	/// <summary>
	/// Negates the image's anchored offset and adds half its size. With the image centred at the
	/// origin, this gives the image's corner as the origin. At 90° or 270° the half sizes are
	/// swapped. It also normalises rotationAngle modulo 360 as a side effect.
	/// </summary>
	private Vector2 SourceToTexture(Vector2 value)
	{
        rotationAngle = rotationAngle % 360;
		switch(rotationAngle)
		{
		case 0:
		case 180: return -value + new Vector2(sourceImage.rectTransform.sizeDelta.x/2.0f, sourceImage.rectTransform.sizeDelta.y/2.0f);
            case 90:
            case 270: return -value + new Vector2(sourceImage.rectTransform.sizeDelta.y / 2.0f, sourceImage.rectTransform.sizeDelta.x / 2.0f);
		default: return value+new Vector2(sourceImage.rectTransform.sizeDelta.x/2.0f, sourceImage.rectTransform.sizeDelta.y/2.0f);
		}
	}
    /// <summary>
    /// Passes frame corners through unchanged for all four quarter-turn angles.
    /// </summary>
    private Vector2 AnchorToTexture(Vector2 value)
	{
		rotationAngle = rotationAngle % 360;
		switch(rotationAngle)
		{
		case 0:
            case 180: return value;
            case 90:
            case 270: return value;
            default: return value + new Vector2(sourceImage.rectTransform.sizeDelta.x / 2.0f, sourceImage.rectTransform.sizeDelta.y / 2.0f);
		}
	}

    /// <summary>
    /// Worked example: an 800×400 image at (0,0), frame TL (-200,200) and BR (200,-200) give ul
    /// (200,400) and br (600,0). The sorted corners are (200,0) and (600,400). A 1600×800 texture
    /// gives ratio 2 and corners (400,0) and (1200,800), for a rect of x 400, y 800−800 = 0, size
    /// 800×800.
    /// </summary>
    private Rect GetCropRect()
    {
        //Get the corner coordinates of the frame
        var ul = SourceToTexture(sourceImage.rectTransform.anchoredPosition) + AnchorToTexture(new Vector2(picTL.transform.localPosition.x, picTL.transform.localPosition.y));
        var br = SourceToTexture(sourceImage.rectTransform.anchoredPosition) + AnchorToTexture(new Vector2(picBR.transform.localPosition.x, picBR.transform.localPosition.y));

        //Compose a Rect object from the frame width and height
        Vector2 uiCrop_tl = new Vector2(Mathf.Min(ul.x, br.x), Mathf.Min(ul.y, br.y));
        Vector2 uiCrop_br = new Vector2(Mathf.Max(ul.x, br.x), Mathf.Max(ul.y, br.y));

        //Calculate the ratio between the texture and the UI element
        float texture_to_ui_ratio = sourceImage.texture.width / sourceImage.rectTransform.sizeDelta.x;

        //Convert the lower left corner
        var texCrop_tl = uiCrop_tl * texture_to_ui_ratio;
        var texCrop_br = uiCrop_br * texture_to_ui_ratio;

        //Debug info
        UnityEngine.Debug.Log("k: " + texture_to_ui_ratio + " w: " + sourceImage.texture.width + " h: " + sourceImage.texture.height + " size: " + sourceImage.rectTransform.sizeDelta);
        UnityEngine.Debug.Log("ul: " + ul + " ulc: " + texCrop_tl);
        UnityEngine.Debug.Log("bl: " + br + " blc: " + texCrop_br);

        // The y origin is flipped by subtracting the larger y from the texture height.
        var crop_rect = new Rect((int)texCrop_tl.x, (int)(sourceImage.texture.height - texCrop_br.y), (int)(texCrop_br.x - texCrop_tl.x), (int)(texCrop_br.y - texCrop_tl.y));

        if (angle == 1 || angle == 3) //rotated
            crop_rect = new Rect((int)texCrop_tl.x, (int)(sourceImage.texture.width - texCrop_br.y), (int)(texCrop_br.x - texCrop_tl.x), (int)(texCrop_br.y - texCrop_tl.y));

        return crop_rect;
    }

    /// <summary>
    /// Marks the crop rect's two corners red on the texture and uploads it with Apply; the texture
    /// must be a Texture2D.
    /// </summary>
    private IEnumerator TakeCornerPoints()
    {
        var texture = sourceImage.texture as Texture2D;

        var crx = GetCropRect();
        UnityEngine.Debug.Log("crx " + crx);
        texture.SetPixel((int)crx.xMin, (int)crx.yMin, Color.red);
        texture.SetPixel((int)(crx.xMin + crx.width), (int)(crx.yMin + crx.height), Color.red);

        texture.Apply ();

        yield return null;
    }
	#endregion

	/// <summary>
	/// Waits for the end of the frame so the rendered image is complete before ReadPixels. It then
	/// converts the frame bounds to pixels using the background's world-per-pixel factor and copies
	/// that region into a new texture.
	/// </summary>
	private IEnumerator TakeScreenshot()
	{
		yield return new WaitForEndOfFrame();


		//Get region
		var viewRect = Camera.main.pixelRect;
		UnityEngine.Debug.Log("rect: " + viewRect);
		//create texture with full screen
		var tex = new Texture2D((int)viewRect.width, (int)viewRect.height, TextureFormat.ARGB32, false);
		tex.ReadPixels(viewRect, 0, 0, false);
		tex.Apply(false);


		//getting scaling factor
		float scaleFactor = (bgBR.position.x - bgTL.position.x)/viewRect.width;

		int rootX = (int)(Mathf.Abs(bgTL.position.x - picTL.position.x)/scaleFactor);
		int rootY = (int)(Mathf.Abs(bgBR.position.y - picBR.position.y)/scaleFactor);

		int width = Mathf.CeilToInt((picBR.position.x - picTL.position.x)/scaleFactor);
		int height = Mathf.CeilToInt((picTL.position.y - picBR.position.y)/scaleFactor);

		UnityEngine.Debug.Log("root: " + rootX + ", " + rootY + " width: " + width + " height: " + height);

		var colors = tex.GetPixels(rootX, rootY, width, height);
		Texture2D resault = new Texture2D(width, height, TextureFormat.ARGB32, false);
		resault.SetPixels(0, 0, width, height, colors);
		resault.Apply();


		GeneralSettings.IncrementLoadedOwnAlbumCount();
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Activates before checking the image so ErrorHandle's deactivation runs OnDisable.
	/// pictureType is set before PrepareForCrop because AddOwnPicture receives it.
	/// </summary>
	public void InitFromTexture(Texture2D image, string imageLocalPath, GameboardSettings.PictureType picType)
	{
        SharedData.StabilityLog("scaleCropOpenPath", string.Empty);

		sourceImage.texture = null;
		angle = 0;
		this.gameObject.SetActive(true);
		if (image != null)
			sourceImage.texture = image;
		else
		{
			ErrorHandle();
			return;
		}


        this.pictureType = picType;
		PrepareForCrop(imageLocalPath);


		return;
	}
	public void InitFromUrl(string urlPath, GameboardSettings.PictureType picType)
	{
        SharedData.StabilityLog("scaleCropOpenUrl", string.Empty);

		sourceImage.texture = null;
		angle = 0;
		this.gameObject.SetActive(true);

		// The object must be active before StartCoroutine, since Unity cannot start coroutines on
		// an inactive object.
		loadingIndicator.SetActive(true);

        this.pictureType = picType;
		StartCoroutine(DownloadImageFromUrl(urlPath));
		return;
	}

	/// <summary>
	/// Cached by PrepareForCrop; Zoom(float) and ZoomClamp read them, so they are valid only after
	/// PrepareForCrop has run.
	/// </summary>
	private float frameWidth;
	private float frameHeight;
	private float frameAspectRatio;
	private float imageAspectRatio;

	/// <summary>
	/// Caches the frame size, resets rotation and sets the image height from its width to match the
	/// texture aspect. Example: width 600 and a 1200×800 texture give height 400. Zoom(0.001) then
	/// shrinks to the clamp minimum, ZoomClamp grows any short side and the position is re-clamped.
	/// Last, the picture is registered.
	/// </summary>
	private void PrepareForCrop(string imageLocalPath)
	{
		frameWidth = picBR.localPosition.x - picTL.localPosition.x;
		frameHeight = picTL.localPosition.y - picBR.localPosition.y;
		frameAspectRatio = frameWidth / frameHeight;
		
		rotationAngle = 0;
		sourceImage.rectTransform.rotation = Quaternion.Euler(0, 0, rotationAngle);

		//Calculate source image size
		imageAspectRatio = (float)sourceImage.texture.width / sourceImage.texture.height;
		sourceImage.rectTransform.sizeDelta = new Vector2(sourceImage.rectTransform.sizeDelta.x, sourceImage.rectTransform.sizeDelta.x / imageAspectRatio);

		//try full zoom out				
		Zoom(0.001f);
		ZoomClamp();
		sourceImage.rectTransform.anchoredPosition = ClampMoving(sourceImage.rectTransform.localPosition);

        picId = selectData.AddOwnPicture(imageLocalPath, pictureType);
        UnityEngine.Debug.Log("picId=" + picId + " type " + pictureType);
		// ErrorHandle closes the panel, but the stability log below still runs.
		if (picId < 0)
		{
			UnityEngine.Debug.Log("pic id < 0, error");
			ErrorHandle();
		}
        SharedData.StabilityLog("scale_crop_prepared", string.Empty);
	}

	/// <summary>
	/// Fetches the URL, rejects errors or non-image bytes, decodes into an RGB24 texture and saves
	/// it locally. The saved path is what PrepareForCrop registers.
	/// </summary>
	private IEnumerator DownloadImageFromUrl(string imageUrl)
	{ 
		WWW www = new WWW(imageUrl);

		yield return www;

		// LoadImage resizes this 2×2 probe on success, so it only tests whether the bytes decode;
		// it is destroyed right after.
		Texture2D probe = new Texture2D(2, 2);
		bool isImage = string.IsNullOrEmpty(www.error) && probe.LoadImage(www.bytes);
		Destroy(probe);
		if (!isImage)
		{
			www.Dispose();
			loadingIndicator.SetActive(false);
			ErrorHandle();
			yield break;
		}

		Texture2D mainTexture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGB24, false);
		www.LoadImageIntoTexture(mainTexture);
		www.Dispose ();
		www = null;

		sourceImage.texture = mainTexture;

		string localPath = SaveTextureToFile(mainTexture);
		if (localPath != null)
		{
			PrepareForCrop(localPath);
		}
		else
		{
			ErrorHandle();
		}
		loadingIndicator.SetActive(false);
	}

	/// <summary>
	/// Encodes to JPG at one fixed path that each call overwrites. Any exception returns null, and
	/// the caller then runs ErrorHandle.
	/// </summary>
	private string SaveTextureToFile(Texture2D texture)
	{
		try
		{
			string path = Application.persistentDataPath + "/tmp_own_file";
			byte[] bytes = texture.EncodeToJPG();

			FileStream fs = File.Create(path);
			fs.Write(bytes, 0, bytes.Length);
			fs.Close();

			return path;
		}
		catch (System.Exception)
		{
			return null;
		}
	}
}
