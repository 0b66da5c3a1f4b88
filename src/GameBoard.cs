/*
 * Runs one jigsaw puzzle session in Unity. It builds a grid of PuzzleElement pieces from a sprite
 * collection, then either restores their positions, rotations, groups and side-list slots from a
 * save or scatters them into the side list for a new game. Touch input arrives through the
 * GSTouchPerformer, PuzzleElement and TouchPincher callbacks: elementBegan picks the piece or
 * joined group into _draggingGroup, elementMoved moves it, and elementEnded passes it to
 * _graggingGroupTransformed. That method joins matching neighbours, snaps edge pieces to their
 * solved place, keeps the group inside the play area, restacks z order and checks for completion.
 * Most changes are written back through gameData, and a timed accent effect and a last-pieces
 * highlight act as hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using EvbeLio;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

/// <summary>
/// Implements every handler interface itself, so button clicks, raw touches, piece drags, pinch
/// limits and popup events all reach this one object and share its fields.
/// </summary>
public class Gameboard :
    MonoBehaviour,
    GSButton.IHandler,
    GSTouchPerformer.IHandler,
    PuzzleElement.IMessager,
    TouchPincher.IHandler,
    GSPopupManager.IHandler
{
    /// <summary>
    /// Static, so it holds the board that most recently reached the end of CreateGameboard, across
    /// instances.
    /// </summary>
    private static Gameboard __activeProcessor = null;
    /// <summary>
    /// Static counter raised once for each board that finishes CreateGameboard.
    /// </summary>
    private static int _screenSessionCount = 0;
    /// <summary>
    /// Used by the win sequence: zoom-back length, blink length, then fade length, in seconds.
    /// </summary>
    private const float durationTransform = 1.2f;
    private const float durationBlink = 0.2f;
    private const float durationPreviewFade = 0.6f;
    /// <summary>
    /// Hints fire only when between 1 and this many pieces are still unbordered; it is compared
    /// against a list count.
    /// </summary>
    private const float MaxHighlightElementsCount = 4f;
    /// <summary>
    /// Seconds that must pass after the last elementEnded before HighlightLastPieces acts.
    /// </summary>
    private const float DelayBeforeHighlightElements = 3f;

    public bool IsPlayMode { get; private set; }

    /// <summary>
    /// Set to true whenever the preview button is clicked.
    /// </summary>
    public bool peek;

    [SerializeField]
    private USpriteBlink winBlink;
    /// <summary>
    /// Invoked two seconds into the win sequence, after every piece has been hidden.
    /// </summary>
    public System.Action PuzzleCompleted;
    [SerializeField]
    private GameObject tk2dTouchBlock;
    [SerializeField]
    private CompleteTimer timer;
    [SerializeField]
    private GameData gameData;
    [SerializeField]
    private GameObject picturePreviewObject;

    [SerializeField]
    private Shader _shaderElements;
    [SerializeField]
    private Shader _shaderAccent;

    /// <summary>
    /// Grid indexed as [x, y] in solved order; _orderElements holds the same pieces flat and is
    /// re-sorted to assign z depth.
    /// </summary>
    private PuzzleElement[,] _elements;
    private PuzzleElement[] _orderElements;

    [SerializeField]
    private GSInstantiatePool _poolElements;

    /// <summary>
    /// Base depth for pieces. reOrderElements subtracts the negative step, so resting pieces get z
    /// just above -25, while a dragged group is set just below -25.
    /// </summary>
    private readonly float ELEMENTS_Z_UP = -25f;
    private readonly float ELEMENTS_Z_STEP = -0.01f;

    /// <summary>
    /// Only groups of two or more joined pieces; a lone piece is never listed here and has
    /// inGroupedCount of 1 or less.
    /// </summary>
    private List<ElementsGroup> _joinedGroups = new List<ElementsGroup>();

    /// <summary>
    /// Non-null between elementBegan and the resolution of that drag; while set, elementBegan
    /// refuses any other piece.
    /// </summary>
    private ElementsGroup _draggingGroup = null;

    /// <summary>
    /// Snapshot of the group taken when a double tap rotates it; cleared when that rotation's touch
    /// ends.
    /// </summary>
    private List<PuzzleElement> _rotatingGroup = null;

    /// <summary>
    /// A list of pieces plus the id that every member copies into its own group_id.
    /// </summary>
    private class ElementsGroup : List<PuzzleElement>
    {
        public int group_id = 0;
    }
    /// <summary>
    /// Reused as the drag group for a single piece so no group is allocated per touch; its one slot
    /// is reset to null once a drag is resolved, and its group_id stays 0.
    /// </summary>
    private ElementsGroup _bufferDragingGroupOne = new ElementsGroup() { null };

    /// <summary>
    /// Paired with _dylist to give the four grid neighbours: k=0 is x-1, k=1 is y+1, k=2 is x+1,
    /// k=3 is y-1.
    /// </summary>
    private static readonly int[] _dxlist = new int[] { -1, 0, 1, 0 };
    private static readonly int[] _dylist = new int[] { 0, 1, 0, -1 };

    /// <summary>
    /// Start multiplies this by the aspect correction: on a 1920x1080 screen 16/9 * 0.5625 = 1
    /// keeps 0.8, on a 4:3 screen 16/9 * 0.75 = 1.333 gives about 1.067.
    /// </summary>
    private float resscale = 0.8f;
    private float defaultAspectRatio = 16f / 9f;


    [SerializeField]
    private Transform trTopLeft;
    [SerializeField]
    private Transform trBottomRight;
    [SerializeField]
    private GameboardAnchors gameboardAnchors;
    [SerializeField]
    private Transform _rootElements;
    private Vector2 rootElementInitialOffset;
    /// <summary>
    /// Squared distance within which two neighbouring pieces join, and within which an edge piece
    /// snaps to its solved place; replaced by CalcConnectionSize in CreateGameboard.
    /// </summary>
    private float connectSize = 100000f;
    [SerializeField]
    private Transform _trBoardScreen_BannerTop_TopLeft;
    [SerializeField]
    private Transform _trBoardScreen_BannerTop_BottomRight;
    [SerializeField]
    private Transform _trBoardScreen_BannerBottom_TopLeft;
    [SerializeField]
    private Transform _trBoardScreen_BannerBottom_BottomRight;

    /// <summary>
    /// Vertical factor passed into each piece and into the random scatter range; Start keeps it at
    /// 1.
    /// </summary>
    private float maskScaleYaxis = 1f;

    /// <summary>
    /// Grid size, filled by GameSizeValues inside createElements; bounds checks against neighbours
    /// use these.
    /// </summary>
    private int _xGrid = 0;
    private int _yGrid = 0;
    /// <summary>
    /// Running min and max of all piece bounds, built up in createElements.
    /// </summary>
    private Vector2 _minBoardPosition = Vector2.zero;
    private Vector2 _maxBoardPosition = Vector2.zero;

    private TouchPincher _pincher = new TouchPincher();

    /// <summary>
    /// Pinch zoom range; the lower bound is computed in Start so the whole mask fits the board
    /// area.
    /// </summary>
    private readonly float maxPinchScreenScale = 4f;
    private float minPinchScreenScale;

    /// <summary>
    /// The piece whose double-tap rotation is in progress; while set, further double taps are
    /// refused and drag moves of it are ignored.
    /// </summary>
    private PuzzleElement _elementRotation = null;

    [SerializeField]
    private GSButton timerButton;

    [SerializeField]
    private GSButton menuButton;
    private System.Action pauseClick;

    [SerializeField]
    private GSButton btnPreview;
    private System.Action previewClick;

    [SerializeField]
    private GSSwitchButton btnBorders;
    [SerializeField]
    private Toggle btnBordersUI;
    private System.Action bordersClick;

    [SerializeField]
    private GSSwitchButton lockButton;

    [SerializeField]
    private RotationOffPopup rotationOff;

    /// <summary>
    /// Filled from GbParams.LayerMaskDimension in Start and used as the board size for pinch
    /// limits.
    /// </summary>
    Vector2 GAMEBOARD_SIZE = new Vector2();
    GameboardSettings.GameboardConfig gameboardConfig;

    [SerializeField]
    private SideListScroll sideScroll;

    bool _controlsVisible = true;
    EvbeLio.Action _actionControlsHide;
    EvbeLio.Action _actionControlsShow;

    private bool _isBoardMoveLocked = false;
    /// <summary>
    /// True while the border-only filter is active; the preview fade-in and the post-join check
    /// read it.
    /// </summary>
    private bool _isBorders = false;

    /// <summary>
    /// Stays -1 until CreateGameboard loads an existing save or creates a new one.
    /// </summary>
    private int saveid = -1;

    private float _timer = 0f;

    private bool blockBtns = false;

    private PuzzleElement lastTouchedElement;

    /// <summary>
    /// Guard that keeps bulk moves and the border filter from overlapping; set when one starts and
    /// cleared by UnlockSortButtons after a delay.
    /// </summary>
    public bool BlocSortkButtons
    {
        get
        {
            return blockBtns;
        }
        set
        {
            blockBtns = value;
            Debug.Log("set blck value: " + blockBtns);
        }
    }

    public float CompleteTimeSeconds
    {
        get
        {
            return timer.seconds;
        }
    }

    /// <summary>
    /// Toggled at the end of each _clickBtnPreview call.
    /// </summary>
    private bool _isPreview = false;
    [SerializeField]
    private JalteVio.LORRONEXThreadedSprite _spritePreview;
    EvbeLio.Action _actionPreviewHide;
    EvbeLio.Action _actionPreviewShow;

    /// <summary>
    /// Both counters are restored from and written to the save; _previewCounter only rises for
    /// user-started previews.
    /// </summary>
    private int _previewCounter = 0;
    private int _borderCounter = 0;

    private int _lockCounter = 0;

    /// <summary>
    /// Next free group id. It starts at 1 so that 0 can mean no id, and loading raises it above any
    /// saved id.
    /// </summary>
    private int _groupId = 1;

    private GSPopupManager _popupManager;

    [SerializeField]
    private Transform _trBanner;
    [SerializeField]
    private Transform _trBannerAnchorTop;
    [SerializeField]
    private Transform _trBannerAnchorBottom;
    [SerializeField]
    private Transform _anchorBannerControls;
    [SerializeField]
    private ReTransformer _anchorBannerControlsLandscape;

    /// <summary>
    /// Set when the pincher claims a touch and cleared by the next button or element touch.
    /// </summary>
    private bool _analyticsPincherFlag = false;
    private bool _pauseWasAuto = false;

    private tk2dSpriteCollectionData _collectionData;

    /// <summary>
    /// Temporary list of saved records, used only while CreateGameboard restores a save and cleared
    /// at the end.
    /// </summary>
    private List<Save> _frameSaves;

    /// <summary>
    /// Runs before Start, so the popup manager and the side scroll callbacks exist before Start
    /// hands the manager its root.
    /// </summary>
    void Awake()
    {
        Input.multiTouchEnabled = true;

        _popupManager = GSPopupManager.createPopupManager();

        sideScroll.SetOnlyBorderBtnState = SetOnlyBordersButtonsState;
        sideScroll.SaveElements = saveElementsState;
    }

    void Start()
    {
        // Takes short side over long side whatever the orientation, for example 1080/1920 = 0.5625
        // in both portrait and landscape.
        float a;
        if (Screen.height < Screen.width)
        {
            a = Screen.height / (float)Screen.width;
        }
        else
        {
            a = Screen.width / (float)Screen.height;
        }
        resscale *= defaultAspectRatio * a;

        IsPlayMode = true;

        GAMEBOARD_SIZE = GbParams.LayerMaskDimension;

        // Fits the mask inside the board: a 800x600 board with a 1000x1000 mask gives min(0.8,
        // 0.6) = 0.6.
        minPinchScreenScale = Mathf.Min(GbParams.GameBoard.x / GAMEBOARD_SIZE.x, GbParams.GameBoard.y / GAMEBOARD_SIZE.y);

        maskScaleYaxis = 1f;

        rootElementInitialOffset = GbParams.rootElementInitialOffset;
        _rootElements.transform.localPosition = new Vector3(rootElementInitialOffset.x, rootElementInitialOffset.y, 0f);

        _popupManager.Root = this;
        GSTouchPerformer _performer = this.GetComponent<GSTouchPerformer>();
        _performer.handler = this;

        _pincher.isEnabledMode_1 = true;
        _pincher.isEnabledMode_2 = true;
        _pincher.transformPinch = _rootElements;
        _pincher.handler = this;

        _popupManager.reTransform(true, GSPopupManager.ReTransformType.Create);

        // Accent hint: after 3 seconds it picks the pieces and places markers, then runs five
        // half-second phases on (whiteBlack, opacity): opacity 0 to 1 at value 0, value 0 to 1, 1
        // to 0, 0 to 1, then opacity 1 to 0 at value 1, for 5.5 seconds in all.
        _actionAccent = new Sequence(
            new Delay(3f),
            new EvbeLio.Delegate(0f, delegate (EvbeLio.Delegate action, GameObject target) {
                // From here on a new touch no longer cancels the sequence, so markers that have
                // appeared finish their animation.
                _accentCanCancel = false;
                _accentPositionElements(true, _rootElements.localPosition, _rootElements.localScale.x);
            }),
            new EvbeLio.Delegate(0.5f, delegate (EvbeLio.Delegate action, GameObject target) {
                _setAccentWhiteBlackValue(0f, action.time01);
            }), //0.5
            new EvbeLio.Delegate(0.5f, delegate (EvbeLio.Delegate action, GameObject target) {
                _setAccentWhiteBlackValue(action.time01, 1f);
            }), //1
            new EvbeLio.Delegate(0.5f, delegate (EvbeLio.Delegate action, GameObject target) {
                _setAccentWhiteBlackValue(1f - action.time01, 1f);
            }), //0.5
            new EvbeLio.Delegate(0.5f, delegate (EvbeLio.Delegate action, GameObject target) {
                _setAccentWhiteBlackValue(action.time01, 1f);
            }), //1
            new EvbeLio.Delegate(0.5f, delegate (EvbeLio.Delegate action, GameObject target) {
                _setAccentWhiteBlackValue(1f, 1f - action.time01);
            })  //0
        );

        // Hides every marker, empties the list and lets touches cancel the next run again.
        _actionAccent.delegateActionEnded = delegate (EvbeLio.Action action) {
            foreach (PuzzleElement element in _accentElements) {
                element.accentRenderer.gameObject.SetActive(false);
            }
            _accentElements.Clear();
            _accentCanCancel = true;
        };
    }

    /// <summary>
    /// Requires Start to have run first, because it uses minPinchScreenScale and _actionAccent. It
    /// builds the pieces, restores or creates the save, saves once, restacks z and shows the whole
    /// board at minimum zoom.
    /// </summary>
    public void CreateGameboard(GameboardSettings.GameboardConfig config)
    {
        gameboardConfig = config;

        connectSize = CalcConnectionSize();

        createElements();

        _spritePreview.transform.SetParent(this.picturePreviewObject.transform);

        // Restore path: records are consumed in two passes, first to place every piece, then to
        // rebuild the joined groups.
        if (gameboardConfig.ActiveSaveId != -1) {
            saveid = gameboardConfig.ActiveSaveId;
            _frameSaves = gameData.SaveLoad(saveid, ref timer.seconds, ref _previewCounter, ref _borderCounter);

            List<PuzzleElement> elementsOnList = new List<PuzzleElement>(); // список элементов которые перемещены в side list, без сейфа. Если элемент не находится в сейфе и перемещен в сайдлист, он ставится вверх в изначальном порядке.
            // First pass applies position, rotation and bit 0 of flags (bordered) to each saved
            // piece. Group 0 means loose on the board, and a negative group means in the side list
            // with ListId equal to its absolute value.
            for (int a = 0; a < _frameSaves.Count; a++) {
                Save save = _frameSaves[a];

                PuzzleElement element = _elements[save.xgrid, save.ygrid];

                element.positioned = new Vector2(save.xpos, save.ypos);
                element.transform.localPosition = element.positioned;
                element.rotation = (PuzzleElement.Rotation)save.rotation;
                element.transform.localEulerAngles = new Vector3(0f, 0f, element.rotationAngle);
                element.isBordered = (save.flags & 0x01) != 0;

                // Positive groups stay in _frameSaves for the second pass; every other record is
                // removed, and a-- keeps the index on the record that shifted into this slot.
                if (save.group > 0) {
                    continue;
                }
                else if (save.group < 0) {
                    element.inList = true;
                    element.ListId = Math.Abs(save.group);
                    elementsOnList.Add(element);
                }
                _frameSaves.RemoveAt(a);
                a--;
            }

            // Ordering by ListId puts side-list pieces back in their saved slot order.
            elementsOnList.Sort((PuzzleElement p1, PuzzleElement p2) => p1.ListId.CompareTo(p2.ListId));
            sideScroll.AddGroupItem(elementsOnList);

            // Each outer pass takes the group id of the first remaining record and pulls out all
            // records with that id; when nothing is left, group stays null and the loop ends.
            // Records with groups 3, 5, 3 give group 3 with two pieces, then group 5 with one.
            while (true) {
                ElementsGroup group = null;
                for (int a = 0; a < _frameSaves.Count; a++) {
                    Save save = _frameSaves[a];
                    if (group == null) {
                        group = new ElementsGroup();
                        _joinedGroups.Add(group);
                        group.group_id = save.group;
                        // Keeps _groupId above every restored id so groups made later never reuse
                        // one.
                        if (_groupId <= group.group_id)
                            _groupId = group.group_id + 1;
                    }
                    if (group.group_id == save.group) {
                        PuzzleElement pe = _elements[save.xgrid, save.ygrid];
                        group.Add(pe);
                        _frameSaves.RemoveAt(a);
                        a--;
                    }
                }
                // inGroupedCount is what other methods test (greater than 1) to decide whether a
                // piece belongs to a joined group.
                if (group != null) {
                    foreach (PuzzleElement p in group) {
                        p.group_id = group.group_id;
                        p.inGroupedCount = group.Count;
                    }
                }
                else {
                    break;
                }
            }
            _frameSaves.Clear();
        }
        else {
            // New game: all loose pieces go to the side list in shuffled order before the save
            // record is created.
            MovePuzzlesToSideList(); 

            saveid = gameData.SaveCreate(this.gameboardConfig);
        }

        // Saving right away makes the stored state match the starting layout, whether it was
        // restored or new.
        saveElementsState();

        reOrderElements();
        GameStaticCamera.Instance.UpdateBackground();

        __activeProcessor = this;
        ++_screenSessionCount;
        
        // Same scale as the pincher's lower bound, so the first pinch does not jump.
        _rootElements.transform.localScale = new Vector3(minPinchScreenScale,minPinchScreenScale, 1f);
    }

    /// <summary>
    /// Joining threshold from piece width: r = width/8 + 6*((cols-3)/19)^2, returned as the squared
    /// length of (r, r), that is 2r². A mask 1000 wide with 10 columns gives width 100, r = 12.5 +
    /// 0.81 = 13.31, result about 354.5.
    /// </summary>
    private float CalcConnectionSize()
    {
        int rowCount = 1, colCount = 1, z1 = 1;
        GameboardSettings.GameSizeValues(GameboardSettings.Config.ActiveGameSize, ref rowCount, ref colCount, ref z1);

        var puzzeSize = new Vector2(GbParams.LayerMaskDimension.x / colCount, GbParams.LayerMaskDimension.y / rowCount);

        // Squaring makes n grow with column count and stay non-negative even when there are fewer
        // than 3 columns.
        var n = (colCount - 3) / 19.0f;
        n *= n;

        return Vector2.SqrMagnitude(new Vector2((puzzeSize.x / 8.0f) + (6.0f * n), (puzzeSize.x / 8.0f) + (6.0f * n)));
    }


    /// <summary>
    /// Does nothing until createElements has filled _elements. It refreshes animations in two
    /// passes, then redraws the static background if any piece changed, then checks hints.
    /// </summary>
    void Update()
    {
        if (_elements != null) {
            bool backUpdateNeede = false;
            PuzzleElement element;
            for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                    element = _elements[xx, yy];

                    if (!backUpdateNeede) {
                        // && binds tighter than ||, so this reads: a static-camera action, or a
                        // non-rotation animation, or a highlight animation needs a background
                        // redraw.
                        if (element.AnyActionOnStaticCamRunning || element.isAnimating && element.isRotationAnimation == false || element.animatingHighlight)
                            backUpdateNeede = true;
                    }

                    // First pass updates free pieces and rotation leaders (pieces that point to
                    // themselves), so followers in the second pass see their leader already
                    // updated this frame.
                    if (element.relativeRotationElement == null || element.relativeRotationElement == element)
                        element.updateAnimation();
                }

            }

            for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                    element = _elements[xx, yy];

                    if (element.relativeRotationElement != null && element.relativeRotationElement != element)
                        element.updateAnimation();
                }

            }

            if (backUpdateNeede)
                GameStaticCamera.Instance.UpdateBackground();

            // Runs every frame; HighlightLastPieces returns early unless its idle and piece-count
            // conditions hold.
            HighlightLastPieces();
        }
    }

    void OnApplicationQuit()
    {

    }

    void LateUpdate()
    {
        // Re-lays out popups on orientation change each frame; the returned flag is not acted on.
        if (_popupManager.reTransform(false, GSPopupManager.ReTransformType.Orientation)) {
        }
    }

    void OnDestroy()
    {
        Advt.Intance.HideBanner();

        Input.multiTouchEnabled = false;

        // Destroys the copy of the sprite collection that createElements instantiated.
        DestroyImmediate(_collectionData);

        GSPopupManager.destroyPopupManager();
        _popupManager = null;
    }

    public virtual void buttonBegan(GSTouchPerformer.IHandler button)
    {
        if (_analyticsPincherFlag) {
            _analyticsPincherFlag = false;
        }
    }

    public virtual void buttonUpdateState(GSTouchPerformer.IHandler button)
    {
    }

    /// <summary>
    /// Matches the sender against each serialized button. pauseClick and previewClick must have
    /// been set through SetButtonCallbacks, since invoking a null delegate throws.
    /// </summary>
    public virtual void buttonClick(GSTouchPerformer.IHandler button)
    {
        if (button.Equals(menuButton)) {
            pauseClick();
        }
        else if (button.Equals(btnPreview)) {
            peek = true;
            previewClick();
        }
        else if (button.Equals(btnBorders)) {
            // The switch's new pressed state becomes the requested filter state, and the analytics
            // event that follows is sent whatever the outcome.
            HandleBordersClick(btnBorders.IsPressedState);

            Advt.Intance.LogAnalyticEvent(EventNames.Game_Pieces_Border_Switched,
                new string[]{
                    EventParameterNames.GameMode, EventManager.AdjustPictureType( GameboardSettings.Config.PictureType ),
                    EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount( GameboardSettings.Config.ActiveGameSize ).ToString(),
                    EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
                    EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
                    EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
                    EventParameterNames.SpentTime, Convert.ToInt32( timer.seconds ).ToString(),
                    EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics,
                    EventParameterNames.Source, "Game"
            });
        }
        else if (button.Equals(timerButton)) {
            timer.SwitchVIsibleState();
        }
        else if (button.Equals(lockButton)) {
            HandleLockGb(lockButton.IsPressedState);
        }
    }

    void _clickBtnPause(bool manual)
    {
        _pauseWasAuto = false;
    }

    /// <summary>
    /// Shows the preview by fading every piece out. Hiding fades pieces back in, but with the
    /// border filter on only edge cells and pieces in joined groups return, so the filtered view
    /// survives.
    /// </summary>
    void _clickBtnPreview(bool user)
    {
        if (_isPreview) {
            PuzzleElement element;
            for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                    element = _elements[xx, yy];
                    if (_isBorders == false || _isElementBorder(element) || element.inGroupedCount > 1)
                        element.fadeIn();
                }
            }

            _actionPreviewHide.reinit(gameObject);
            _actionPreviewShow.cancel();
        } else {
            // Only user-started previews count toward the saved preview counter.
            if (user)
                ++_previewCounter;

            PuzzleElement element;
            for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                    element = _elements[xx, yy];
                    element.fadeOut();
                }
            }

            _actionPreviewShow.reinit(gameObject);
            _actionPreviewHide.cancel();
        }

        _isPreview = !_isPreview;
    }

    /// <summary>
    /// A touch stops the accent run while it is still in its 3-second wait, then hands the touches
    /// of any dragged pieces back to this performer; it returns true only if the pincher takes the
    /// touch.
    /// </summary>
    public bool touchBegan(GSTouchPerformer touchPerformer, GSTouch touch, ReadOnlyCollection<GSTouchPerformer> casted)
    {
        if (_accentCanCancel) {
            _actionAccent.cancel();
        }
        if (_draggingGroup != null) {
            foreach (PuzzleElement peace in _draggingGroup) {
                GSTouchManager.shared.reassign(null, peace, GetComponent<GSTouchPerformer>());
            }
        }
        if (_pincher.touchBegan(touch)) {
            _analyticsPincherFlag = true;
            return true;
        }
        return false;
    }

    public void touchMoved(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
    {
        _pincher.touchMoved(touch);
        // Pinching moves the root, so the static background is redrawn on every move.
        GameStaticCamera.Instance.UpdateBackground();
    }

    public void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast)
    {
        _pincher.touchEnded(touch);
        // Once at most one touch remains, the accent sequence is restarted if it has finished or
        // never run, so the hint comes back after the player pauses.
        if (GSTouchManager.shared.touchesCount <= 1) {
            if (_actionAccent.completed || !_actionAccent.inited) {
                gameObject.RunAction(_actionAccent);
            }
        }
    }

    /// <summary>
    /// A duplicate to the same performer is always refused; to another performer it is allowed only
    /// when either side's handler is a PuzzleElement or this board.
    /// </summary>
    public void touchDuplicate(GSTouchPerformer from, GSTouchPerformer to, GSTouchPerformer.enTouchDuplicate mode, ref bool canDuplicate)
    {
        switch (mode) {
            case GSTouchPerformer.enTouchDuplicate.Same: {
                    canDuplicate = false;
                    break;
                }
            case GSTouchPerformer.enTouchDuplicate.Other: {
                    if (from != null && (from.handler as PuzzleElement != null || Equals(from.handler, this))) {
                    } else if (to != null && (to.handler as PuzzleElement != null || to.handler == this)) {
                    } else
                        canDuplicate = false;
                    break;
                }
        }
    }

    /// <summary>
    /// Returns false to refuse the touch when another drag is active, the piece is already bordered
    /// (fixed in place), or any affected piece is moving or animating. A double tap rotates the
    /// piece or its group; otherwise the group is lifted for dragging.
    /// </summary>
    public bool elementBegan(PuzzleElement element, GSTouch touch)
    {
        if (_analyticsPincherFlag) {
            _analyticsPincherFlag = false;
        }

        if (_draggingGroup != null) {
            return false;
        }

        if (element.isBordered)
            return false;

        bool groupFinded = false;
        // A grouped piece drags its whole group, sorted by display order so the stacking inside
        // the group is kept.
        if (element.inGroupedCount > 1) {
            foreach (ElementsGroup group in _joinedGroups) {
                if (group.Contains(element)) {
                    foreach (PuzzleElement p in group) {
                        // Returning here leaves _draggingGroup null, but pieces already visited in
                        // this loop have been moved to the active layer.
                        if (p.isActiveTouchMoving || p.isAnimating) {
                            return false;
                        }
                        p.SetActiveViewLayer();
                        GameStaticCamera.Instance.UpdateBackground();                        
                    }
                    _draggingGroup = group;
                    _draggingGroup.Sort(__CompareDisplayOrder);
                    groupFinded = true;
                    break;
                }
            }
        }
        else {
            if (element.isActiveTouchMoving || element.isAnimating) {
                return false;
            }            
            _draggingGroup = _bufferDragingGroupOne;
            _bufferDragingGroupOne[0] = element;
            element.SetActiveViewLayer();
            GameStaticCamera.Instance.UpdateBackground();
        }

        // Every refusal in the rotation branch clears _draggingGroup, because it was set above and
        // would otherwise block all later touches.
        if (touch.tapCount >= 2) {
            if (gameboardConfig.ActiveRotation == false) {
                _draggingGroup = null;

                Debug.Log("no rotate");
                rotationOff.Play();

                return false;
            }
            if (_elementRotation != null) {
                _draggingGroup = null;
                return false;
            }
            if (element.isActiveTouchMoving || element.isAnimating) {
                _draggingGroup = null;
                return false;
            }
            // Rotation advances Up, Right, Down, Left, then back to Up.
            switch (element.rotation) {
                case PuzzleElement.Rotation.Up:
                    element.rotation = PuzzleElement.Rotation.Right;
                    break;
                case PuzzleElement.Rotation.Down:
                    element.rotation = PuzzleElement.Rotation.Left;
                    break;
                case PuzzleElement.Rotation.Left:
                    element.rotation = PuzzleElement.Rotation.Up;
                    break;
                case PuzzleElement.Rotation.Right:
                    element.rotation = PuzzleElement.Rotation.Down;
                    break;
            }
            // A fresh id makes this group sort ahead of older groups in __CompareDisplayOrder,
            // which orders by descending group_id.
            if (groupFinded) {
                _draggingGroup.group_id = _groupId++;
            }
            foreach (PuzzleElement p in _draggingGroup) {
                p.group_id = _draggingGroup.group_id;
                p.isRotationAnimation = true;
                if (element != p) {
                    p.rotation = element.rotation;
                    // Followers take the leader's rotation and are placed at the leader's position
                    // plus their solved offset from it, rotated, so the group keeps its shape
                    // around the tapped piece.
                    p.positioned = element.positioned + PuzzleElement.rotateOffset(p.maskOffset - element.maskOffset, element.rotation);
                    p.relativeRotationElement = element;
                }
            }
            _rotatingGroup = new List<PuzzleElement>(_draggingGroup);
            // Resolving at once lets the rotated group join neighbours or be pulled back inside
            // the board, and the piece's animation then shows the turn.
            _graggingGroupTransformed(true, true);

            saveElementsState();

            _elementRotation = element;
        }
        else {
            // Lifts the group below -25: with 3 pieces it starts at -25.03 and the members get
            // -25.03, -25.02 and -25.01.
            float zvalue = ELEMENTS_Z_UP + _draggingGroup.Count * ELEMENTS_Z_STEP;

            if (groupFinded) {
                _draggingGroup.group_id = _groupId++;
            }

            foreach (PuzzleElement p in _draggingGroup) {
                p.group_id = _draggingGroup.group_id;
                p.isActiveTouchMoving = true;
                p.dragStartPosition = p.transform.localPosition;
                Vector3 pos = p.transform.localPosition;
                pos.z = zvalue;
                zvalue -= ELEMENTS_Z_STEP;
                p.transform.localPosition = pos;
            }
        }

        return true;
    }

    /// <summary>
    /// Screen offset is divided by the root scale to get local units; at zoom 2 a 100-pixel drag
    /// moves pieces 50 units. The rotating piece's own drag is ignored.
    /// </summary>
    public void elementMoved(PuzzleElement element, Vector2 touchOffset)
    {
        if (element != _elementRotation) {
            foreach (PuzzleElement p in _draggingGroup) {
                Vector3 pos = p.dragStartPosition + new Vector3(touchOffset.x / _rootElements.localScale.x, touchOffset.y / _rootElements.localScale.y, 0f);
                pos.z = p.transform.localPosition.z;
                p.transform.localPosition = pos;
                p.positioned = pos;
            }
        }
    }

    private DateTime timeElementTouched = new DateTime(1970, 1, 1);

    /// <summary>
    /// Stamps the time used by the hint delay. Ending a rotation only clears rotation state,
    /// because the rotation itself was resolved in elementBegan.
    /// </summary>
    public void elementEnded(PuzzleElement element, Vector2 touchOffset)
    {
        timeElementTouched = DateTime.UtcNow;

        if (element == _elementRotation) {
            _rotatingGroup = null;
            _elementRotation = null;
        }
        else {
            for (int i = 0; i < _draggingGroup.Count; i++) {
                _draggingGroup[i].SetStaticViewLayer();
            }

            GameStaticCamera.Instance.UpdateBackground();

            lastTouchedElement = element;
            if (_graggingGroupTransformed(false, true)) {
                AudioUtils.PlayItemSetSound();
            }

            // A completed puzzle is saved by WinHandle instead.
            if(!IsCompleted()) {
                saveElementsState();
            }
        }
    }

    /// <summary>
    /// Clamps zoom, then position so the board cannot be pushed past the screen anchors. With
    /// anchors at x -5 and 5 and a width of 8: at scale 2 the range is [-3, 3], while at scale 1
    /// minX 1 exceeds maxX -1, so x is locked to the initial offset.
    /// </summary>
    public virtual void pincherLimit(TouchPincher pincher, ref float scale, ref Vector2 position)
    {
        scale = Mathf.Clamp(scale, minPinchScreenScale, maxPinchScreenScale);

        float minX = trBottomRight.position.x - GAMEBOARD_SIZE.x / 2f * scale;
        float maxX = trTopLeft.position.x + GAMEBOARD_SIZE.x / 2f * scale;
        float minY = trTopLeft.position.y - GAMEBOARD_SIZE.y / 2f * scale;
        float maxY = trBottomRight.position.y + GAMEBOARD_SIZE.y / 2f * scale;

        position.x = Mathf.Clamp(position.x,
            minX < maxX ? minX : GbParams.rootElementInitialOffset.x,
            minX < maxX ? maxX : GbParams.rootElementInitialOffset.x);
        position.y = Mathf.Clamp(position.y,
            minY < maxY ? minY : GbParams.rootElementInitialOffset.y,
            minY < maxY ? maxY : GbParams.rootElementInitialOffset.y);
    }

    /// <summary>
    /// Keeps the accent markers inside the screen while panning and zooming.
    /// </summary>
    public virtual void pincherPositioned(TouchPincher pincher, float scale, Vector2 position)
    {
        _accentPositionElements(false, position, scale);
    }

    /// <summary>
    /// Unbordered before bordered, smaller groups before larger, higher group_id first, then by
    /// current z; reOrderElements walks this order to hand out depths.
    /// </summary>
    private static int __CompareDisplayOrder(PuzzleElement x, PuzzleElement y)
    {
        int local;
        if ((local = x.isBordered.CompareTo(y.isBordered)) != 0)
            return local;
        if ((local = x.inGroupedCount.CompareTo(y.inGroupedCount)) != 0)
            return local;
        if ((local = x.group_id.CompareTo(y.group_id)) != 0)
            return -local;
        return x.transform.localPosition.z.CompareTo(y.transform.localPosition.z);
    }

    /// <summary>
    /// Side-list pieces keep their z. The others get -24.99, -24.98 and so on in sorted order.
    /// </summary>
    void reOrderElements()
    {
        Array.Sort(_orderElements, __CompareDisplayOrder);

        float zvalue = ELEMENTS_Z_UP;
        foreach (PuzzleElement element in _orderElements) {
            if (element.inList)
                continue;
            zvalue -= ELEMENTS_Z_STEP;
            Vector3 pos = element.transform.localPosition;
            pos.z = zvalue;
            element.transform.localPosition = pos;
        }
        GameStaticCamera.Instance.UpdateBackground();
    }

    /// <summary>
    /// Resolves a dropped or rotated group. It marks invisible and dragged pieces to skip, then
    /// tests the four grid neighbours of each dragged piece for a join. It returns true when a join
    /// happened, and always clears the drag state, restacks z and checks for a win.
    /// </summary>
    private bool _graggingGroupTransformed(bool strongAnimate, bool allowLimit)
    {
        bool ret = false;
        List<PuzzleElement> connecions = null;

        PuzzleElement sub;
        for (int xx = 0; xx < _elements.GetLength(0); xx++) {
            for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                sub = _elements[xx, yy];
                if (sub.isVisible == false) {
                    sub.flags.skip = true;
                }
                else {
                    sub.flags.skip = _draggingGroup.Contains(sub);
                }
            }
        }
        foreach (PuzzleElement element in _draggingGroup) {
            // Only true grid neighbours in the same rotation, both on the board, and within
            // connectSize of their joined position can connect; a matched neighbour is flagged so
            // it is collected once.
            for (int k = 0; k < 4; k++) {
                int xx = element.xGrid + _dxlist[k], yy = element.yGrid + _dylist[k];
                if (xx >= 0 && xx < _xGrid && yy >= 0 && yy < _yGrid) {
                    PuzzleElement csub = _elements[xx, yy];
                    if (csub.flags.skip)
                        continue;
                    if (element.rotation != csub.rotation)
                        continue;
                    if (element.inList || csub.inList)
                        continue;
                    float m = Vector2.SqrMagnitude(PuzzleElement.elementJoinDistance(element, csub));
                    if (m <= connectSize) {
                        Debug.Log("connect. sm: " + m + " c: " + connectSize);
                        csub.flags.skip = true;
                        if (connecions == null)
                            connecions = new List<PuzzleElement>();
                        connecions.Add(csub);
                    }
                }
            }
        }
        if (connecions != null) {
            foreach (PuzzleElement p in _draggingGroup) {
                p.isActiveTouchMoving = false;
            }

            // The first matched neighbour anchors the merge: each member moves by its join offset
            // to it, so the merged pieces line up on its position.
            PuzzleElement drift = connecions[0];
            for (int i = 0; i < _joinedGroups.Count; i++) {
                if (_joinedGroups[i] == _draggingGroup) {
                    _joinedGroups.RemoveAt(i);
                    break;
                }
            }
            bool isBordered = false;
            ElementsGroup joining = new ElementsGroup();
            // A new group always starts at id 0, so it takes the dragged group's id. A lone piece
            // from the one-slot buffer has 0, so the id falls to the first absorbed group, then to
            // a new one.
            if (joining.group_id == 0)
                joining.group_id = _draggingGroup.group_id;
            foreach (PuzzleElement p in connecions) {
                if (p.inGroupedCount > 1) {
                    for (int i = 0; i < _joinedGroups.Count; i++) {
                        if (_joinedGroups[i].Contains(p)) {
                            joining.AddRange(_joinedGroups[i]);
                            if (joining.group_id == 0)
                                joining.group_id = _joinedGroups[i].group_id;

                            _joinedGroups.RemoveAt(i);
                            break;
                        }
                    }
                }
                else {
                    joining.Add(p);
                }
                // If any absorbed piece is already bordered, the whole merged group becomes
                // bordered and snaps to its solved mask offsets.
                if (p.isBordered) {
                    isBordered = true;
                }
            }
            foreach (PuzzleElement p in _draggingGroup) {
                joining.Add(p);
            }
            if (joining.group_id == 0) {
                joining.group_id = _groupId++;
            }
            _joinedGroups.Add(joining);
            foreach (PuzzleElement p in joining) {
                p.group_id = joining.group_id;
                p.isBordered = isBordered;
                p.inGroupedCount = joining.Count;
                Vector2 offset = PuzzleElement.elementJoinDistance(p, drift);
                if (p.isBordered) {
                    p.positioned = p.maskOffset;
                }
                else {
                    p.positioned = p.positioned + offset;
                }
            }
            _draggingGroup = joining;
            // When the merged group needed no shift, its pieces animate into place; otherwise it
            // is resolved again, without a second limit pass, so the shifted group can still join.
            if (limitDragginGroupInBoard()) {
                foreach (PuzzleElement p in _draggingGroup) {
                    p.startAnimation(true);
                }
                // With the border filter on, once no loose, unbordered, visible piece remains the
                // filter turns itself off and every piece fades back in.
                if (_isBorders) {
                    bool anyBorder = false;
                    PuzzleElement nextBorder;
                    for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                        for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                            nextBorder = _elements[xx, yy];
                            if (nextBorder.inGroupedCount <= 1 && nextBorder.isBordered == false && nextBorder.isVisible) {
                                anyBorder = true;
                                break;
                            }
                        }
                    }
                    if (anyBorder == false) {
                        _isBorders = false;
                        for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                            for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                                nextBorder = _elements[xx, yy];
                                nextBorder.fadeIn();
                            }
                        }
                    }
                }
            }
            else {
                _graggingGroupTransformed(true, false);
            }
            _draggingGroup = null;
            ret = true;
        }
        else if (allowLimit == false || limitDragginGroupInBoard()) {
            bool invertedBoardDrop = false;
            foreach (PuzzleElement p in _draggingGroup) {
                if (_isElementToBorder(p)) {
                    invertedBoardDrop = true;
                    break;
                }
            }
            foreach (PuzzleElement p in _draggingGroup) {
                p.isActiveTouchMoving = false;
                if (invertedBoardDrop) {
                    p.isBordered = true;
                    p.positioned = p.maskOffset;
                    p.startAnimation(false);
                }
                else if (strongAnimate) {
                    p.startAnimation(false);
                }

            }
        }
        else {
            if (_graggingGroupTransformed(true, false))
                ret = true;
        }

        _draggingGroup = null;
        _bufferDragingGroupOne[0] = null;

        reOrderElements();

        if (IsCompleted()) {
            WinHandle();
        }

            return ret;
    }

    /// <summary>
    /// IsPlayMode makes this run once; touches are blocked and the timer paused before the result
    /// is saved and reported.
    /// </summary>
    private void WinHandle()
    {
        if (!IsPlayMode)
            return;
        IsPlayMode = false;
        tk2dTouchBlock.SetActive(true);
        PauseTimer();

        saveElementsState();
        gameData.SendCompletedPuzzle(GameboardSettings.Config, timer.seconds);

        StartCoroutine(DelayedWinHandle());
    }

    /// <summary>
    /// After half a second, puts every piece and the root on the active layer, completes the save,
    /// zooms back over 1.2 seconds, blinks at 1.2 seconds, and at 2 seconds hides all pieces and
    /// fires PuzzleCompleted.
    /// </summary>
    private IEnumerator DelayedWinHandle()
    {
        yield return new WaitForSeconds(0.5f);

        PuzzleElement current;
        for (int x = 0; x < _elements.GetLength(0); x++) {
            for (int y = 0; y < _elements.GetLength(1); y++) {
                current = _elements[x, y];
                current.SetActiveViewLayer();
            }
        }
        _rootElements.gameObject.layer = PuzzleElement.ActiveViewLayer;
        GameStaticCamera.Instance.UpdateBackground();

        Debug.Log("win");
        gameData.CompleteSave(saveid, timer.seconds, _previewCounter, _borderCounter, GameboardSettings.Config.PictureType == GameboardSettings.PictureType.Daily);

        _actionAccent.cancel();
        AudioUtils.PlayPuzzleCompletedSound();

        EvbeLioHelper.RunAction(_rootElements.gameObject, new EvbeLio.Spawn(
            new Position(durationTransform, EvbeLio.DirectionMode.Absolute, new Vector3(rootElementInitialOffset.x, rootElementInitialOffset.y, _rootElements.transform.localPosition.z), true),
            new Scale(durationTransform, EvbeLio.DirectionMode.Absolute, new Vector3(minPinchScreenScale, minPinchScreenScale, 1f))
        ));

        EvbeLioHelper.RunAction(_rootElements.gameObject, new EvbeLio.Sequence(
            new EvbeLio.Delay(durationTransform),
            new EvbeLio.Delegate(0f, delegate (EvbeLio.Delegate action, UnityEngine.GameObject target) {
                winBlink.Play(durationBlink, durationPreviewFade);
            })
        ));

        EvbeLioHelper.RunAction(_rootElements.gameObject, new EvbeLio.Sequence(
            new EvbeLio.Delay(2f),
            new EvbeLio.Delegate(0f, delegate (EvbeLio.Delegate action, UnityEngine.GameObject target) {
                PuzzleElement piece;
                for (int x = 0; x < _elements.GetLength(0); x++) {
                    for (int y = 0; y < _elements.GetLength(1); y++) {
                        piece = _elements[x, y];
                        piece.gameObject.SetActive(false);
                    }
                }
                if (PuzzleCompleted != null) {
                    PuzzleCompleted();
                }
            })
        ));
    }

    /// <summary>
    /// Returns true when the group may stay (or a single piece was sent to the side list) and false
    /// after shifting positioned values, which the caller then resolves again.
    /// </summary>
    private bool limitDragginGroupInBoard()
    {
        Vector2 offset = Vector2.zero;
        Vector2 position = Vector2.zero;

        // A lone piece dropped right of the side scroll's x position goes into the side list
        // instead of being clamped.
        if (_draggingGroup.Count == 1) {
            if (_draggingGroup[0].transform.position.x > sideScroll.transform.position.x) {
                MoveSinglePuzzleToSideList(_draggingGroup[0]);
                return true;
            }
        }

        foreach (PuzzleElement p in _draggingGroup) {
            position.x += p.positioned.x;
            position.y += p.positioned.y;
        }
        position = new Vector2(position.x / _draggingGroup.Count, position.y / _draggingGroup.Count);

        // Play area corners are turned into root-local units by removing the initial offset and
        // dividing by the minimum zoom.
        Vector2 island_UL = new Vector2((gameboardAnchors.gb_gameArea_UL.position.x - GbParams.rootElementInitialOffset.x) / minPinchScreenScale,
                    (gameboardAnchors.gb_gameArea_UL.position.y - Mathf.Abs(GbParams.rootElementInitialOffset.y)) / minPinchScreenScale);
        Vector2 island_LR = new Vector2((gameboardAnchors.gb_gameArea_LR.position.x - GbParams.rootElementInitialOffset.x) / minPinchScreenScale,
                    (gameboardAnchors.gb_gameArea_LR.position.y + Mathf.Abs(GbParams.rootElementInitialOffset.y)) / minPinchScreenScale);
        // The group's average position is tested against the area; offset starts at zero, so these
        // tests reduce to "outside on this side". A centre at x -450 with the left edge at -400
        // gives offset.x = 50.
        if (offset.x >= 0 && position.x < island_UL.x) {
            offset.x = Mathf.Max(offset.x, island_UL.x - position.x);
        } else if (offset.x <= 0 && position.x > island_LR.x) {
            offset.x = Mathf.Min(offset.x, island_LR.x - position.x);
        }
        if (offset.y >= 0 && position.y < island_LR.y) {
            offset.y = Mathf.Max(offset.y, island_LR.y - position.y);
        } else if (offset.y <= 0 && position.y > island_UL.y) {
            offset.y = Mathf.Min(offset.y, island_UL.y - position.y);
        }

        if (Math.Abs(offset.x) < 0.001f && Math.Abs(offset.y) < 0.001f)
            return true;

        int outside = 0;
        bool someInside = false;

        Vector2 size = GAMEBOARD_SIZE * minPinchScreenScale;

        // The area rectangle is padded by 1 unit on every side for the inside test.
        Rect border = new Rect(
            Mathf.Min(island_UL.x, island_LR.x) - 1f, Mathf.Min(island_UL.y, island_LR.y) - 1f,
            Mathf.Abs(island_UL.x - island_LR.x) + 2f, Mathf.Abs(island_UL.y - island_LR.y) + 2f
        );

        // As written, the fallback below runs only when no shifted piece lands inside the padded
        // area.
        for (int i = 0; i < _draggingGroup.Count; i++) {
            if (border.Contains(_draggingGroup[i].positioned + offset)) {
                someInside = false;
                break;
            }
            outside++;
            someInside = true;
        }
        if (outside == _draggingGroup.Count || someInside) {
            // Fallback limits against half the full board size, measured from the last touched
            // piece.
            position = lastTouchedElement.positioned;
            if (offset.x >= 0 && position.x < -size.x / 2) {
                offset.x = Mathf.Max(offset.x, -size.x / 2 - position.x);
            } else if (offset.x <= 0 && position.x > size.x / 2) {
                offset.x = Mathf.Min(offset.x, size.x / 2 - position.x);
            }
            if (offset.y >= 0 && position.y < -size.y / 2) {
                offset.y = Mathf.Max(offset.y, -size.y / 2 - position.y);
            } else if (offset.y <= 0 && position.y > size.y / 2) {
                offset.y = Mathf.Min(offset.y, size.y / 2 - position.y);
            }
        }

        foreach (PuzzleElement p in _draggingGroup) {
            p.positioned += offset;
        }

        return false;
    }

    /// <summary>
    /// True for pieces in the outer row or column of the grid.
    /// </summary>
    private bool _isElementBorder(PuzzleElement element)
    {
        if (element.xGrid == 0 || element.yGrid == 0 ||
            element.xGrid == _xGrid - 1 || element.yGrid == _yGrid - 1)
            return true;

        return false;
    }

    /// <summary>
    /// One record per piece. group above 0 is a joined group id, 0 means loose on the board, below
    /// 0 means in the side list at slot -group; bit 0 of flags means bordered.
    /// </summary>
    [Serializable]
    public struct Save
    {
        public int xgrid;
        public int ygrid;
        public int group;
        public float xpos;
        public float ypos;
        public int rotation;
        public int flags;
    }

    /// <summary>
    /// Passes the whole grid with the timer and both counters; gameData builds the records.
    /// </summary>
    private void saveElementsState()
    {
        gameData.SaveCurrentState(saveid, timer.seconds, _previewCounter, _borderCounter, _elements);
    }

    /// <summary>
    /// Only an edge cell in its unrotated state, within connectSize of its solved position, counts
    /// as dropped into place.
    /// </summary>
    private bool _isElementToBorder(PuzzleElement element)
    {
        if (element.rotation == PuzzleElement.Rotation.Up &&
            _isElementBorder(element)) {
            float diff = (element.positioned - element.maskOffset).sqrMagnitude;
            if (diff <= connectSize) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Done when a single joined group holds at least every cell and its first piece is bordered.
    /// </summary>
    private bool IsCompleted()
    {
        return _joinedGroups.Count == 1 && _joinedGroups[0].Count >= _xGrid * _yGrid && _joinedGroups[0][0].isBordered;
    }

    #region Hints system
    /// <summary>
    /// While it returns early for three seconds after the last drop, a non-empty side list or an
    /// active drag, Highlight is called again on each remaining piece every frame.
    /// </summary>
    private void HighlightLastPieces()
    {
        var dtNow = DateTime.UtcNow;
        var diff = (dtNow - timeElementTouched).TotalSeconds;

        if (sideScroll.items.Count > 0 || _draggingGroup != null || diff < DelayBeforeHighlightElements) {
            return;
        }

        var notBordered_List = new List<PuzzleElement>();
        PuzzleElement element;
        for (int xx = 0; xx < _elements.GetLength(0); xx++) {
            for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                element = _elements[xx, yy];
                if (!element.isBordered) {
                    notBordered_List.Add(element);
                }
            }            
        }
        if (notBordered_List.Count > 0 && notBordered_List.Count <= MaxHighlightElementsCount) {
            notBordered_List.ForEach(piece => {
                piece.Highlight();
            });
        }        
    }
    #endregion

    #region Accent

    /// <summary>
    /// One accent material per distinct mask texture, shared by all pieces with that mask, so the
    /// fade drives each of them once.
    /// </summary>
    Dictionary<Texture2D, UnityEngine.Material> _accentMaterials = new Dictionary<Texture2D, UnityEngine.Material>();
    EvbeLio.Action _actionAccent;

    bool _accentCanCancel = true;
    private List<PuzzleElement> _accentElements = new List<PuzzleElement>();

    private void _setAccentWhiteBlackValue(float val, float opacity)
    {
        // Scales opacity down: a full 1 becomes 0.3.
        opacity *= 0.3f;
        foreach (KeyValuePair<Texture2D, UnityEngine.Material> pair in _accentMaterials) {
            pair.Value.SetFloat("_whiteBlack", val);
            pair.Value.SetFloat("_opacity", opacity);
        }
    }

    /// <summary>
    /// Candidates are visible, unbordered pieces in groups of five or fewer. If they exceed 15% of
    /// all pieces none are shown, so 100 pieces with 16 candidates shows nothing.
    /// </summary>
    private void _accentPositionElements(bool recreateList, Vector2 position, float scale)
    {
        if (recreateList) {
            _accentElements.Clear();
            PuzzleElement element;
            for (int xx = 0; xx < _elements.GetLength(0); xx++) {
                for (int yy = 0; yy < _elements.GetLength(1); yy++) {
                    element = _elements[xx, yy];
                    element.accentRenderer.gameObject.SetActive(false);
                    if (!element.isBordered && element.inGroupedCount <= 5 && element.isVisible) {
                        _accentElements.Add(element);
                    }
                }
            }
            if (_accentElements.Count > (0.15f * (float)_elements.Length)) {
                _accentElements.Clear();
            }
            foreach (PuzzleElement accent in _accentElements) {
                accent.accentRenderer.gameObject.SetActive(true);
            }
        }

        Transform left_bottom = _trBoardScreen_BannerBottom_TopLeft;
        Transform right_top = _trBoardScreen_BannerTop_BottomRight;

        foreach (PuzzleElement element in _accentElements) {
            Vector2 sz = element.rotatedSize;
            // Each marker follows its piece but is clamped half its rotated size inside the screen
            // corners, and sits 0.1 lower in z.
            element.accentRenderer.transform.position = new Vector3(
                Mathf.Clamp(element.transform.position.x, left_bottom.position.x + sz.x * 0.5f, right_top.position.x - sz.x * 0.5f),
                Mathf.Clamp(element.transform.position.y, left_bottom.position.y + sz.y * 0.5f, right_top.position.y - sz.y * 0.5f),
                element.transform.position.z - 0.1f
            );
        }
    }
    #endregion

    bool _controlsTips()
    {
        return false;
    }

    #region Popup Manager
    /// <summary>
    /// Popups are created under this board's object at depth 50.
    /// </summary>
    public virtual GameObject popupGetRoot()
    {
        return this.gameObject;
    }

    public virtual void popupOpening(GSPopupManager.IHandler popup, bool opened)
    {
    }

    public virtual void popupClosing(GSPopupManager.IHandler popup, bool closed)
    {
    }

    public virtual float popupDepth()
    {
        return 50f;
    }

    public virtual void popupBeforeReTransform(ReTransformer reTransformer, GSPopupManager.ReTransformType type)
    {
    }

    public virtual void popupReTransformAnchors()
    {
    }

    public virtual void popupAfterReTransform(ReTransformer reTransformer, GSPopupManager.ReTransformType type)
    {
    }
    #endregion

    #region apachePuzzle mechanic
    /// <summary>
    /// Loads and copies the sprite collection for the shape and size, then builds every piece from
    /// the pool and scatters it randomly.
    /// </summary>
    private void createElements()
    {
        string collectionName = GameboardSettings.GetCollectionName(gameboardConfig.ActiveGameShape, gameboardConfig.ActiveGameSize);
        int z1 = 0;
        GameboardSettings.GameSizeValues(gameboardConfig.ActiveGameSize, ref _xGrid, ref _yGrid, ref z1);

        _collectionData = GameObject.Instantiate(Resources.Load<tk2dSpriteCollectionData>(collectionName).gameObject).GetComponent<tk2dSpriteCollectionData>();
        Dictionary<Texture2D, UnityEngine.Material> materials = new Dictionary<Texture2D, UnityEngine.Material>();
        SharedData.StabilityLog("gbCollectionLoaded");

        _elements = new PuzzleElement[_xGrid, _yGrid];
        _orderElements = new PuzzleElement[_xGrid * _yGrid];
        _minBoardPosition = Vector2.zero;
        _maxBoardPosition = Vector2.zero;

        float elementMaxSide = 0f;
        int orderIterator = -1;

        for (int xx = 0; xx < _xGrid; xx++) {
            for (int yy = 0; yy < _yGrid; yy++) {
                ++orderIterator;

                GameObject peaceContainer = _poolElements.instantiatePool();
                PuzzleElement element = peaceContainer.GetComponent<PuzzleElement>();
                element.moveToGbCallback = MoveSinglePuzzleToGameBoard;
                element.transform.parent = _rootElements;
                // Marks the outer ring of cells as edge pieces.
                element.isBorderElement = (xx == 0) || (yy == 0) || (xx == _xGrid - 1) || (yy == _yGrid - 1);

                _elements[xx, yy] = element;
                _orderElements[orderIterator] = element;

                Texture2D maskTexture = null;
                Bounds bounds;
                // Order numbers passed to pieces are 1-based.
                element.initializeElement(xx, yy, orderIterator + 1, z1, _collectionData, maskScaleYaxis, this, out maskTexture, out bounds);
                // Keeps the whole piece inside the mask: a mask 1000 wide and a piece 100 wide
                // give x in [-450, 450]. Depth rises by 0.01 per piece in creation order.
                element.transform.localPosition = new Vector3(
                    Random.Range(-GbParams.LayerMaskDimension.x / 2f + element.size.x * 0.5f, GbParams.LayerMaskDimension.x / 2f - element.size.x * 0.5f),
                    Random.Range(-GbParams.LayerMaskDimension.y * maskScaleYaxis / 2f + element.size.y * 0.5f, GbParams.LayerMaskDimension.y * maskScaleYaxis / 2f - element.size.y * 0.5f),
                    ELEMENTS_Z_UP - (orderIterator + 1) * ELEMENTS_Z_STEP
                );
                element.positioned = element.transform.localPosition;
                if (gameboardConfig.ActiveRotation) {
                    switch (Random.Range(0, 4)) {
                        case 0:
                            element.rotation = PuzzleElement.Rotation.Up;
                            break;
                        case 1:
                            element.rotation = PuzzleElement.Rotation.Down;
                            break;
                        case 2:
                            element.rotation = PuzzleElement.Rotation.Left;
                            break;
                        case 3:
                            element.rotation = PuzzleElement.Rotation.Right;
                            break;
                    }
                    element.transform.localEulerAngles = new Vector3(0f, 0f, element.rotationAngle);
                }
                if (xx == 0 && yy == 0) {
                    _minBoardPosition = bounds.min;
                    _maxBoardPosition = bounds.max;
                }
                else {
                    if (_minBoardPosition.x > bounds.min.x) {
                        _minBoardPosition.x = bounds.min.x;
                    }
                    if (_minBoardPosition.y > bounds.min.y) {
                        _minBoardPosition.y = bounds.min.y;
                    }
                    if (_maxBoardPosition.x < bounds.max.x) {
                        _maxBoardPosition.x = bounds.max.x;
                    }
                    if (_maxBoardPosition.y < bounds.max.y) {                        
                        _maxBoardPosition.y = bounds.max.y;
                    }
                }

                // Materials are cached per mask texture, so pieces that share a mask also share
                // one material.
                UnityEngine.Material material = null;
                if (materials.ContainsKey(maskTexture)) {
                    material = materials[maskTexture];
                }
                else {
                    material = new UnityEngine.Material(_shaderElements);
                    material.hideFlags = HideFlags.DontSave;
                    material.name = "PuzzlesMask";
                    material.SetTexture("_PictureTex", _spritePreview.sprite.texture);
                    material.SetTexture("_MaskTex", maskTexture);
                    materials.Add(maskTexture, material);
                }
                GSUtils.renderer(element).material = material;

                UnityEngine.Material accentMaterial = null;
                if (_accentMaterials.ContainsKey(maskTexture)) {
                    accentMaterial = _accentMaterials[maskTexture];
                }
                else {
                    accentMaterial = new UnityEngine.Material(_shaderAccent);
                    accentMaterial.hideFlags = HideFlags.DontSave;
                    accentMaterial.name = "Accent";
                    accentMaterial.SetTexture("_MaskTex", maskTexture);
                    _accentMaterials.Add(maskTexture, accentMaterial);
                }
                element.accentRenderer.material = accentMaterial;

                if (element.size.x > elementMaxSide)
                    elementMaxSide = element.size.x;
                if (element.size.y > elementMaxSide)
                    elementMaxSide = element.size.y;

                peaceContainer.SetActive(true);
            }
        }
        // Frees pool objects left over from a larger earlier board.
        _poolElements.destroyUnused();

        // Scales pieces so the largest side fits the side list width: width 150 with a largest
        // side of 120 gives 1.25.
        GbParams.SideListScaleFactor = sideScroll.Width / elementMaxSide;
    }
    #endregion

    /// <summary>
    /// Progress means any joined group or any piece fixed in place; CommitSave uses this to keep or
    /// delete the save.
    /// </summary>
    private bool IsAnyProgress()
    {
        if (_joinedGroups.Count > 0)
            return true;

        PuzzleElement element;
        for (int x = 0; x < _elements.GetLength(0); x++) {
            for (int y = 0; y < _elements.GetLength(1); y++) {
                element = _elements[x, y];
                if (element.isBordered)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignored while another bulk action is running. It collects loose, unbordered board pieces,
    /// disables their colliders and hands them to the side list in shuffled order.
    /// </summary>
    private void MovePuzzlesToSideList()
    {
        if (BlocSortkButtons) {
            Debug.Log("blocked MovePuzzlesToSideList");
            return;
        }
        Debug.Log("MovePuzzlesToSideList");

        BlocSortkButtons = true;
        AudioUtils.PlayMovePeacesToSideListSound();

        var elementsToMove = new List<PuzzleElement>();
        PuzzleElement element;
        for (int x = 0; x < _elements.GetLength(0); x++) {
            for (int y = 0; y < _elements.GetLength(1); y++) {
                element = _elements[x, y];
                if (!element.inList && element.inGroupedCount <= 1 && element.isBordered == false) {
                    element.SetOffCollider();
                    elementsToMove.Add(element);
                }
            }
        }

        if (elementsToMove.Count > 0) {
            elementsToMove.Shuffle();
            sideScroll.AddGroupItem(elementsToMove);
        }

        StartCoroutine(UnlockSortButtons());
    }

    /// <summary>
    /// Row height uses the piece's on-screen height after rotation: size.y when upright or upside
    /// down, size.x when turned sideways.
    /// </summary>
    private void MoveSinglePuzzleToSideList(PuzzleElement element)
    {
        float scale;
        switch (element.rotation) {
            case PuzzleElement.Rotation.Up:
            case PuzzleElement.Rotation.Down:
                scale = element.size.y * GbParams.SideListScaleFactor;
                break;
            case PuzzleElement.Rotation.Left:
            case PuzzleElement.Rotation.Right:
                scale = element.size.x * GbParams.SideListScaleFactor;
                break;
            default:
                scale = element.size.y * GbParams.SideListScaleFactor;
                break;
        }
        element.SetOffCollider();
        // Slots are stored 1-based; on load a negative save group becomes ListId, and group 0
        // would be read as a loose piece.
        int pozition = sideScroll.AddItemAtPosition(element, scale) + 1;
        element.ListId = pozition;

        element.transform.localScale = new Vector3(GbParams.SideListScaleFactor, GbParams.SideListScaleFactor, GbParams.SideListScaleFactor);
        element.inList = true;
        element.SetActiveViewLayer();
        saveElementsState();
    }

    /// <summary>
    /// Brings back loose side-list pieces that the scroll agrees to release, stacking them from
    /// -25.01 downward, and resets the border filter.
    /// </summary>
    private void MovePuzzlesToGameBoard()
    {
        if (BlocSortkButtons) {
            Debug.Log("blocked MovePuzzlesToGameBoard");
            return;
        }
        Debug.Log("MovePuzzlesToGameBoard");

        BlocSortkButtons = true;
        AudioUtils.PlayMovePeacesToGameboardSound();

        float zvalue = ELEMENTS_Z_UP + ELEMENTS_Z_STEP;
        PuzzleElement element;
        for (int x = 0; x < _elements.GetLength(0); x++) {
            for (int y = 0; y < _elements.GetLength(1); y++) {
                element = _elements[x, y];
                if (element.inList && element.inGroupedCount <= 1 && sideScroll.RemoveItem(element)) {
                    element.SetOnCollider();
                    element.transform.parent = _rootElements.transform;
                    element.transform.localScale = Vector3.one;
                    element.inList = false;
                    element.SetStaticViewLayer();

                    element.MoveIn();

                    Vector3 pos = element.transform.localPosition;
                    pos.z = zvalue;
                    zvalue += ELEMENTS_Z_STEP;
                    element.transform.localPosition = pos;
                }
            }
        }

        sideScroll.OnlyBorders(false, true);
        SetOnlyBordersButtonsState(false);

        // The final restack and save wait for the move animation, and the guard is released after
        // twice that time.
        StartCoroutine(ReorderAfterMoveInBoard());
        StartCoroutine(UnlockSortButtons());
    }

    private IEnumerator ReorderAfterMoveInBoard()
    {
        yield return new WaitForSeconds(GbParams.PuzzleFlushTime);

        reOrderElements();
        saveElementsState();
    }

    private IEnumerator UnlockSortButtons()
    {
        yield return new WaitForSeconds(GbParams.PuzzleFlushTime * 2);

        BlocSortkButtons = false;
    }

    /// <summary>
    /// Called from a piece leaving the side list; it sets up a single-piece drag like elementBegan,
    /// with z -50, so that elementMoved and elementEnded handle it normally.
    /// </summary>
    private void MoveSinglePuzzleToGameBoard(PuzzleElement element)
    {
        _draggingGroup = _bufferDragingGroupOne;
        _bufferDragingGroupOne[0] = element;
        _draggingGroup[0].isActiveTouchMoving = true;
        element.SetOnCollider();
        if (sideScroll.RemoveWithShift(element)) {
            element.transform.parent = _rootElements.transform;
            element.positioned = element.transform.localPosition;
            element.transform.localScale = Vector3.one;
            element.inList = false;
        }
        else {
            Debug.Log("FALSE REMOVE WITH SHIFT");
        }
        float zvalue = -50f;
        // elementMoved adds offsets to this start position.
        element.dragStartPosition = element.transform.localPosition;
        Vector3 pos = element.transform.localPosition;
        pos.z = zvalue;
        element.transform.localPosition = pos;

        element.StartLastMoveTimer();

    }

    #region  IHandle controls

    public void SetButtonCallbacks(System.Action onExitClick, System.Action onPreviewClick, System.Action onOnlyBordersClick)
    {
        pauseClick = onExitClick;
        previewClick = onPreviewClick;
        bordersClick = onOnlyBordersClick;
    }

    /// <summary>
    /// A save with no joined group and no placed piece is deleted instead of committed.
    /// </summary>
    public void CommitSave()
    {
        if (IsAnyProgress()) {
            gameData.SaveCommit(saveid, timer.seconds, _previewCounter, _borderCounter);
        }
        else {
            DeleteCurrentSave();
        }
    }

    public void DeleteCurrentSave()
    {
        gameData.SaveDelete(saveid);
    }

    /// <summary>
    /// The banner is hidden while paused and shown again on resume.
    /// </summary>
    public void PauseTimer()
    {
        Debug.Log("gb pause timer");
        Advt.Intance.HideBanner();
        timer.Pause();
    }

    public void ResumeTimer()
    {
        Debug.Log("gb resume timer");
        Advt.Intance.ShowBanner();
        timer.Resume();
    }

    /// <summary>
    /// Locking disables both pinch modes, freezing pan and zoom.
    /// </summary>
    private void HandleLockGb(bool locked)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.LockGameboard);

        lockButton.SetState(locked);
        _pincher.isEnabledMode_1 = !locked;
        _pincher.isEnabledMode_2 = !locked;
    }

    /// <summary>
    /// While blocked, the switch is set back to its previous state. Enabling the filter is undone
    /// when the side scroll reports it could not apply it.
    /// </summary>
    private void HandleBordersClick(bool isBorders, bool sendEvent = true)
    {
        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, EventParameterNames.Source, EventManager.currentView, EventParameterNames.ButtonName, ButtonNames.OnlyBordersGameboard);

        if (BlocSortkButtons) {
            SetOnlyBordersButtonsState(!isBorders);
            Debug.Log("border touch block");
            return;
        }
        BlocSortkButtons = true;

        SetOnlyBordersButtonsState(isBorders);

        AudioUtils.PlayFilterSound();

        if (isBorders == false) {
            sideScroll.OnlyBorders(false, true);
        }
        else {
            if (sideScroll.OnlyBorders(true, true) == false) {
                SetOnlyBordersButtonsState(false);
            }
        }
        StartCoroutine(UnlockSortButtons());
    }

    void SetOnlyBordersButtonsState(bool value)
    {
        btnBorders.SetState(value);
        btnBordersUI.Set(value, false);
    }

    /// <summary>
    /// Same as the board switch, but logged as coming from the pause screen.
    /// </summary>
    public void OnOnlyBordersClick(bool value)
    {
        HandleBordersClick(value, false);

        Advt.Intance.LogAnalyticEvent(EventNames.Button_Clicked, 
              EventParameterNames.Source, EventManager.currentView,
              EventParameterNames.ButtonName, ButtonNames.OnlyBordersPause);

        Advt.Intance.LogAnalyticEvent(EventNames.Game_Pieces_Border_Switched,
            new string[]{
                EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
                EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
                EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
                EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
                EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
                EventParameterNames.SpentTime, Convert.ToInt32( timer.seconds ).ToString(),
                EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics,
                EventParameterNames.Source, "Game_Pause"
        });
    }

    /// <summary>
    /// Bulk move triggered from outside the board, followed by an analytics event.
    /// </summary>
    public void OnMovePzlsToGameboardClick()
    {
        MovePuzzlesToGameBoard();

        Advt.Intance.LogAnalyticEvent(EventNames.Game_Pieces_PanelToBoard_Moved,
            new string[]{
                EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
                EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
                EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
                EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
                EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
                EventParameterNames.SpentTime, Convert.ToInt32( timer.seconds ).ToString(),
                EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics});
    }

    public void OnMovePzlsToSidelistClick()
    {
        MovePuzzlesToSideList();

        Advt.Intance.LogAnalyticEvent(EventNames.Game_Pieces_BoardToPanel_Moved,
            new string[]{
                EventParameterNames.GameMode, EventManager.AdjustPictureType(GameboardSettings.Config.PictureType),
                EventParameterNames.Size, GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize).ToString(),
                EventParameterNames.Slice, GameboardSettings.Config.ActiveGameShape.ToString(),
                EventParameterNames.Rotation, GameboardSettings.Config.ActiveRotation ? "Yes" : "No",
                EventParameterNames.ImageId, GameboardSettings.Config.ActivePictureIdForAnalytics,
                EventParameterNames.SpentTime, Convert.ToInt32( timer.seconds ).ToString(),
                EventParameterNames.PackId, GameboardSettings.Config.ActivePackIdForAnalytics});
    }
    #endregion
}
