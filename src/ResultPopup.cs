/*
 * Shows the end-of-game screen for a finished puzzle and logs what the player does there. Awake
 * records the view change, logs an opened event with the game's settings, and then lays out the
 * child widgets from sizes worked out by ComposeDimensions. Each time the popup is enabled, it
 * resets which widgets are visible and animates the completed picture into its small form. The
 * picture's Collapsed callback then brings in the arrow, the recommendations and the next-picture
 * tile. Clicks on the picture switch it between expanded and collapsed, and each callback rewires
 * the picture button for the next toggle.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using JalteVio;

public class ResultPopup : Popup {
	[SerializeField]
	private USpriteBlink winBlink;
	[SerializeField]
	private Gameboard gameboard;
	[SerializeField]
	private GameboardAnchors gameboardAnchors;
	[SerializeField]
	private ResultPopupPreviewImage completeImage;
	[SerializeField]
	private ResultPopupNextImage nextImage;
	[SerializeField]
	private Text nextImageCaption;
	[SerializeField]
	private RectTransform imgArrow;

	[SerializeField]
	private ResultPopupRecommendations recommendations;

	[SerializeField]
	private Button btnBack;

	[SerializeField]
	private LORRONEXThreadedSprite previewImage;

	/// <summary>
	/// Cleared in Initialize and set after the first zoom event, so the zoom event is sent at most
	/// once each time the popup is initialized.
	/// </summary>
	private bool zoomWasLogged;

	const float durationTransform = 1.2f;
	const float durationBlink = 0.2f;
	const float durationPreviewFade = 0.6f;

	/// <summary>
	/// Height of the recommendations box as a fraction of the full preview height; a preview 1000
	/// units tall gives a box 400 units tall.
	/// </summary>
	const float recommendationsContainerRelativeHeigth = 0.4f;
	/// <summary>
	/// Passed to ShowAfter, so the recommendations appear one second after the picture finishes
	/// collapsing.
	/// </summary>
	const float recommendationsShowDelaySec = 1.0f;

	/// <summary>
	/// These three values are written by ComposeDimensions and read by Initialize.
	/// </summary>
	private float previewFullSizeScale;
	private Vector2 previewFullSize;
	private Vector2 previewFullSizePosition;

	public void Awake() {
		// Both views are read before ViewChanged replaces them, so the event reports where the
		// player came from.
		string source = EventManager.currentView;
		string sourcePrevious = EventManager.lastView;
		EventManager.ViewChanged("GameEnd");

        // The payload is a flat array of alternating parameter names and values, and time is sent
        // as whole seconds.
        Advt.Intance.LogAnalyticEvent(EventNames.Screen_GameEnd_Opened, new[] {
			EventParameterNames.Source, source,
			EventParameterNames.SourcePrevious, sourcePrevious,
			EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
			EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
			EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
			EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
			EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
			EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics,
			EventParameterNames.SpentTime, Convert.ToInt32(gameboard.CompleteTimeSeconds).ToString()
		});
		// Called in Awake, so every widget has its position before OnEnable starts the first
		// collapse.
		Initialize();
	}

	private void Initialize() {
		// Must run first, because every Init call below uses the preview size and position it
		// computes.
		ComposeDimensions();

		// The completed picture reuses the texture of the puzzle's own sprite, and both tiles
		// start at the full preview rectangle.
		completeImage.Init(previewFullSizePosition, previewFullSize, previewImage.sprite.texture);
		completeImage.Collapsed += OnPreviewCollapsed;
		completeImage.Expanded += OnPreviewExpanded;

		zoomWasLogged = false;

		// The next-picture tile gets a null texture because its Init picks its own image.
		nextImage.Init(previewFullSizePosition, previewFullSize, null);
		nextImage.OnClick += OnNextImageClick;

		// Uses the collapsedPosition that completeImage.Init has just set, so the arrow sits at
		// the preview's horizontal centre, level with the collapsed tiles.
		imgArrow.anchoredPosition = new Vector3(previewFullSizePosition.x, completeImage.collapsedPosition.y);
		// The arrow is scaled by the same factor as the preview so it keeps its size relative to
		// the picture.
		imgArrow.sizeDelta = previewFullSizeScale * imgArrow.sizeDelta;

		imgArrow.sizeDelta = imgArrow.sizeDelta;

		// The box is centred on the preview and raised by a quarter of its height. With the
		// preview centre at y 0 and height 800, the box centre goes to y 200 and the box is 320
		// tall.
		recommendations.transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(previewFullSizePosition.x, previewFullSizePosition.y + 0.25f * previewFullSize.y);
		recommendations.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(previewFullSize.x, recommendationsContainerRelativeHeigth * previewFullSize.y);
	}

	private void ComposeDimensions() {
		// The board size comes from the world positions of its two anchors. popupScale turns board
		// units into popup units.
		var gameboardDimensions = new Vector2(Math.Abs(gameboardAnchors.UL.position.x - gameboardAnchors.LR.position.x), Math.Abs(gameboardAnchors.UL.position.y - gameboardAnchors.LR.position.y));
		var popupWidth = ((RectTransform)transform).rect.width;
		var popupHeight = ((RectTransform)transform).rect.height;
		var popupScale = popupWidth / gameboardDimensions.x;
		// The smaller ratio keeps the mask inside the board on both axes. With GameBoard
		// (900,1200) and LayerMaskDimension (1000,1000), the result is min(0.9,1.2)=0.9. With
		// popupScale 2, the full size is then (1800,1800).
		previewFullSizeScale = Mathf.Min(GbParams.GameBoard.x / GbParams.LayerMaskDimension.x, GbParams.GameBoard.y / GbParams.LayerMaskDimension.y);
		previewFullSize = GbParams.LayerMaskDimension * popupScale * previewFullSizeScale;
		previewFullSizePosition = GbParams.rootElementInitialOffset * popupScale;
	}

	/// <summary>
	/// Leaves only the completed picture and the back button visible. The other widgets are turned
	/// on later by OnPreviewCollapsed.
	/// </summary>
	private void ResetState() {
		completeImage.gameObject.SetActive(true);
		nextImage.gameObject.SetActive(false);
		nextImageCaption.gameObject.SetActive(false);
		imgArrow.gameObject.SetActive(false);
		recommendations.gameObject.SetActive(false);
		btnBack.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs each time the popup is shown. When the collapse animation ends, it fires Collapsed,
	/// which shows the remaining widgets.
	/// </summary>
	private void OnEnable() {
		ResetState();
		winBlink.gameObject.SetActive(false);
		completeImage.Collapse();
	}

	/// <summary>
	/// Attached to the picture button while the picture is expanded, so a click on the large
	/// picture shrinks it again.
	/// </summary>
	private void PreviewCollapse() {
		ResetState();
		if (completeImage) {
			completeImage.Collapse();
		}
	}

	private void PreviewExpand() {
		// ResetState hides the arrow, the tile and the recommendations while the picture fills the
		// preview area.
		ResetState();
		if (completeImage != null) {
			completeImage.Expand();
			// The magnifier icon is hidden while the picture is enlarged and shown again in
			// OnPreviewCollapsed.
			GameObject obj = completeImage.btnPicture.transform.Find("imgMagnifier").gameObject;
			if (obj != null) {
				obj.SetActive(false);
			}
		}
	}

	private void OnPreviewCollapsed() {
		// Listeners are cleared before one is added, so repeated expand and collapse cycles never
		// stack handlers.
		completeImage.btnPicture.onClick.RemoveAllListeners();
		completeImage.btnPicture.onClick.AddListener(OnPreviewExpandClick);
		// The share and save footer is shown only when sharing is allowed for the current picture
		// type.
		completeImage.footer.SetActive(GeneralSettings.IsSharingAllowed(GameboardSettings.Config.PictureType));
		GameObject zoomIcon = completeImage.btnPicture.transform.Find("imgMagnifier").gameObject;
		if (zoomIcon != null) {
			zoomIcon.SetActive(true);
		}
		imgArrow.gameObject.SetActive(true);
		recommendations.gameObject.SetActive(true);
		// Starts a new display coroutine on every collapse, which refreshes the items if the
		// loaded lists have changed.
		recommendations.ShowAfter(recommendationsShowDelaySec);
		nextImage.Show();
	}

	private void OnPreviewExpanded() {
		// Once expanded, a click collapses the picture, and the footer button is left without any
		// handler.
		completeImage.btnPicture.onClick.RemoveAllListeners();
		completeImage.btnPicture.onClick.AddListener(PreviewCollapse);
		completeImage.btnFooter.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// Sends the zoom event only for the first zoom, then expands the picture.
	/// </summary>
	private void OnPreviewExpandClick() {
		if (!zoomWasLogged) {
			Advt.Intance.LogAnalyticEvent(EventNames.GameEnd_SolvedImage_Zoomed, new[] {
				EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
				EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
				EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
				EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
				EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
				EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics,
				EventParameterNames.SpentTime, Convert.ToInt32(gameboard.CompleteTimeSeconds).ToString()
			});
			zoomWasLogged = true;
		}
		PreviewExpand();
	}

	/// <summary>
	/// Only logs the event. The tile itself loads the next scene before it invokes OnClick.
	/// </summary>
	private void OnNextImageClick() {
		Advt.Intance.LogAnalyticEvent(EventNames.GameEnd_SuggestedImage_Clicked, new[] {
			EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
			EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
			EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
			EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
			EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
			EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics,
			EventParameterNames.SpentTime, Convert.ToInt32(gameboard.CompleteTimeSeconds).ToString(),
			EventParameterNames.GameEndSuggestion, nextImage.suggestioinType.ToString()
		});
	}
}
