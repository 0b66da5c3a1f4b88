// The Game scene, set up in code: the tk2d camera and its layout anchors, the board with its piece
// pool, side list and buttons, and the uGUI screen with its popups.
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Host.SceneSetup;

namespace Host
{
    public static partial class Scenes
    {
        static void Game()
        {
            var scene = new SceneSetup();
            // Inactive: the pools' prefabs sleep here, as prefab assets do.
            var prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            scene.Root<UnityEngine.EventSystems.EventSystem>();
            // The tk2d camera shows the screen's pixels, centred on the origin; UL and LR are its corner anchors.
            var camera = scene.Root<tk2dCamera>("Camera");
            camera.gameObject.AddComponent<Camera>().tag = "MainCamera";
            var touches = scene.Root<GSTouchManager>();
            scene.Root<GameData>();
            scene.Root<StoreData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var anchors = scene.Root<GameboardAnchors>();
            anchors.UL = Anchor(camera, "UL", tk2dBaseSprite.Anchor.UpperLeft).transform;
            anchors.LR = Anchor(camera, "LR", tk2dBaseSprite.Anchor.LowerRight).transform;
            Points(anchors);
            anchors.banner.AddComponent<tk2dSprite>();

            // The static camera renders the resting pieces into a texture shown on its View.
            var staticCamera = scene.Root<GameStaticCamera>();
            staticCamera.gameObject.AddComponent<Camera>().enabled = false;
            staticCamera.View = Child<MeshFilter>(staticCamera, "View").transform;
            staticCamera.StaticViewMaterial = new Material(Shader.Find("Unlit/Texture"));

            var board = scene.Root<Gameboard>();
            board.gameObject.AddComponent<GSTouchPerformer>();
            Set(board, "_rootElements", Child<Transform>(board, "Elements"));
            Set(board, "trTopLeft", anchors.gb_gameArea_UL);
            Set(board, "trBottomRight", anchors.gb_gameArea_LR);
            // The hints stay between the board area's lower left and upper right corners.
            Set(board, "_trBoardScreen_BannerBottom_TopLeft", anchors.gbLMaskUL);
            Set(board, "_trBoardScreen_BannerTop_BottomRight", anchors.gbUMaskLR);
            var preview = Child<JalteVio.LORRONEXThreadedSprite>(board, "Picture");
            Set(board, "_spritePreview", preview);
            var blink = Child<USpriteBlink>(board, "WinBlink");
            blink.gameObject.AddComponent<UnityEngine.UI.Image>();
            blink.gameObject.SetActive(false);
            Set(board, "winBlink", blink);
            Set(board, "tk2dTouchBlock", Child<Transform>(board, "TouchBlock").gameObject).SetActive(false);
            var timer = Child<CompleteTimer>(board, "Timer");
            timer.anchor = anchors.timerAnchor;
            Set(board, "timer", timer);
            Set(board, "timerButton", timer.gameObject.AddComponent<GSButton>());
            // The timer's four digits are sprites of its digit collection: digit d is sprite 10 + d.
            var digits = Child<tk2dSpriteCollectionData>(prefabs.transform, "digits");
            foreach (var name in new[] { "hourOne", "hourTwo", "minOne", "minTwo" })
                Set(timer, name, Child<tk2dSprite>(timer, name)).Collection = digits;
            // The piece prefab of the pool: a mesh with a touch box and an accent renderer.
            var pool = Child<GSInstantiatePool>(board, "PiecePool");
            var piece = Prefab<PuzzleElement>(pool, "Puzzle", prefabs.transform, false);
            piece.accentRenderer = Child<MeshRenderer>(piece, "Accent");
            Set(board, "_poolElements", pool);
            // The side list: its touch box spans the list's anchors, below the pieces it holds.
            var list = Child<SideListScroll>(board, "SideList");
            list.anchorTL = anchors.list_UL;
            list.anchorBR = anchors.list_LR;
            list.moveSpeed = 3000f;
            var listBox = list.gameObject.AddComponent<GSTouchBoxScaler>();
            listBox.UL = anchors.list_UL;
            listBox.LR = anchors.list_LR;
            list.transform.position = new Vector3(0f, 0f, -1f);
            Set(board, "sideScroll", list);
            // The buttons column under the list.
            var group = Child<ButtonGroupGameboard>(board, "Buttons");
            group.transform.position = new Vector3(0f, 0f, -5f);
            group.UL = anchors.buttonGroupUL;
            group.LR = anchors.buttonGroupLR;
            group.previewButton = Button<GSButton>(group, "Preview");
            group.borderButton = Button<GSSwitchButton>(group, "Borders");
            group.menuButton = Button<GSButton>(group, "Menu");
            group.lockButton = Button<GSSwitchButton>(group, "Lock");
            group.buttonSprites = group.GetComponentsInChildren<tk2dSprite>(true);
            Set(board, "btnPreview", group.previewButton);
            Set(board, "btnBorders", group.borderButton);
            Set(board, "menuButton", group.menuButton);
            Set(board, "lockButton", group.lockButton);
            // The board takes the buttons' clicks (GSTouchManager's default button handler in the scene).
            touches.defaultButtonHandler = board;

            Offers(scene);
            var toast = Toast(scene);
            // The picture's loader wakes before the screen that starts the load.
            var picture = scene.Root<PicturePreviewGameboard>("PicturePreview");
            var screen = scene.Root<GameScreen>();
            screen.gameObject.AddComponent<RectTransform>();
            Set(picture, "sprite", preview);
            screen.picturePreview = picture;
            screen.gameboard = board;
            screen.buttonGroup = group.gameObject;
            var result = scene.Popup<ResultPopup>(screen, "ResultPopup");
            Set(result, "winBlink", blink);
            Set(result, "previewImage", preview);
            var next = Child<ResultPopupNextImage>(result, "nextImage");
            Set(result, "nextImage", next);
            Set(next, "nextPicturePreview", Child<PicturePreviewGameboard>(result, "NextPicturePreview"));
            screen.resultPopup = PopupOf(result);
            screen.recommendations = Child<ResultPopupRecommendations>(result, "Recommendations");
            // A recommendation: a caption over a store pack cell.
            var recommended = Prefab<RecommendedItem>(screen.recommendations.itemPool = Child<GSInstantiatePool>(screen.recommendations, "itemPool"), "RecommendedItem", prefabs.transform);
            var pack = Prefab<StorePackItem>(recommended.packPool = Child<GSInstantiatePool>(recommended, "packPool"), "StorePackItem", prefabs.transform);
            Set(pack, "cartSprites", Sprites("cart", "cartAlt"));
            Set(pack, "labels", Sprites("green", "orange", "yellow", "blue", "violet"));
            Set(result, "recommendations", screen.recommendations);
            screen.pauseMenu = PopupOf(scene.Popup<PauseMenu>(screen, "PauseMenu"));
            screen.preview = PopupOf(scene.Popup<UnityEngine.UI.RawImage>(screen, "Preview"));
            screen.help = scene.Popup<GbHelpController>(screen, "Help");
            screen.premium = PopupOf(scene.Popup<PremiumPopup>(screen, "Premium"));
            screen.facebookLogin = PopupOf(scene.Popup<FBLoginPopup>(screen, "FacebookLogin"));
            screen.facebookShare = PopupOf(scene.Popup<FBSharePopup>(screen, "FacebookShare"));
            var back = scene.Root<GameBackButtonHandle>();
            Set(back, "pauseMenu", screen.pauseMenu);
            Set(back, "help", PopupOf(screen.help));
            Set(back, "preview", screen.preview);
            Set(back, "premium", screen.premium);
            Set(back, "fbLogin", screen.facebookLogin);
            Set(back, "shareRoot", screen.facebookShare);
            Set(back, "sharePopup", screen.facebookShare.GetComponentInChildren<FBSharePopup>(true));

            // The remaining references are fresh children; each popup shows its children only while open.
            var popups = scene.Root<PopupManagerGame>();
            // The spinners' pool goes last, as the pictures' loaders still use it while the scene is unloaded.
            var indicators = scene.Root<GSInstantiatePool>("LoadIndicators");
            Prefab<LoadIndicator>(indicators, "LoadIndicator");
            Set(screen, "loadingIndcatorPool", indicators);
            var built = new Component[] { anchors, board, toast, screen, back, popups, prefabs.transform };
            foreach (var part in built.SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
                scene.Wire(part, 0);
            // The Facebook share shows the picture.
            Set(screen.facebookShare.GetComponentInChildren<FBSharePopup>(true), "source", preview.GetComponentInChildren<UnityEngine.UI.RawImage>(true));
            // The result popup's tiles: the next-picture placeholders (Next, Random, Store) and the zoom icons.
            Set(next, "imageTextures", new Texture[] { new Texture2D(2, 2) { name = "next" }, new Texture2D(2, 2) { name = "random" }, new Texture2D(2, 2) { name = "store" } });
            foreach (var tile in new ResultPopupImage[] { Get<ResultPopupPreviewImage>(result, "completeImage"), next })
                Child<UnityEngine.UI.Image>(tile.btnPicture, "imgMagnifier");
            // The screen is a uGUI layout: its objects are rect transforms, its popups fill it.
            foreach (var part in screen.GetComponentsInChildren<Transform>(true).Where(t => !(t is RectTransform)).ToList())
                part.gameObject.AddComponent<RectTransform>();
            foreach (var part in screen.GetComponentsInChildren<Popup>(true).SelectMany(p => new[] { p.transform, p.transform.GetChild(0) }))
            {
                var rect = (RectTransform)part;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }
            // The first-run help (HelpManager's dialog 0) is the help popup.
            screen.help.transform.parent.gameObject.AddComponent<HelpDialog>();
            foreach (var popup in built.SelectMany(root => root.GetComponentsInChildren<Popup>(true)))
                if (popup.GetComponent<Animation>() != null)
                    popup.gameObject.AddComponent<PopupShown>();
            scene.Activate();
            // The board's own touch box (pinch and pan) is its game area.
            var area = new Rect(anchors.gb_gameArea_UL.position.x, anchors.gb_gameArea_LR.position.y,
                anchors.gb_gameArea_LR.position.x - anchors.gb_gameArea_UL.position.x, anchors.gb_gameArea_UL.position.y - anchors.gb_gameArea_LR.position.y);
            board.GetComponent<GSTouchPerformer>().boxCenter = area.center;
            board.GetComponent<GSTouchPerformer>().boxSize = area.size;
        }

        static T Button<T>(Component parent, string name) where T : GSButton
        {
            var button = Child<T>(parent, name);
            button.gameObject.AddComponent<tk2dSprite>();
            button.GetComponent<GSTouchPerformer>().boxSize = new Vector2(65f, 65f);
            return button;
        }

        static tk2dCameraAnchor Anchor(Component camera, string name, tk2dBaseSprite.Anchor point)
        {
            var anchor = Child<tk2dCameraAnchor>(camera, name);
            anchor.AnchorPoint = point;
            return anchor;
        }

        /// <summary>Each null Transform or GameObject field of the component becomes a fresh child: points of its layout.</summary>
        static void Points(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (field.GetValue(component) == null && (field.FieldType == typeof(Transform) || field.FieldType == typeof(GameObject)))
                {
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(component.transform, false);
                    field.SetValue(component, field.FieldType == typeof(Transform) ? (object)child.transform : child);
                }
        }
    }
}

