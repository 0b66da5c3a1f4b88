// The Select scene, set up in code: my packs and the featured strip, a pack's pictures and the start-game
// popup, in progress, own photos with scale and crop, Facebook albums, news and downloads.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void Select()
        {
            var scene = new SceneSetup();
            scene.Root<EventSystem>();
            var menu = scene.Root<SelectPackMenu>(scene.Root<SelectData>("SelectPackMenu"));
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var popups = scene.Root<PopupManagerSelect>();
            scene.Root<OfferManager>();
            var preview = scene.Root<PackPreview>();
            var crop = scene.Root<ScaleAndCrop>();
            var side = scene.Root<SelectSidePopups>();
            var back = scene.Root<SelectBackButtonHandle>();

            // The start-game popup and the Facebook login popup hold their content as first child.
            menu.startGamePopup = scene.Add<Popup>(Child<RectTransform>(menu, "startGamePopup").gameObject);
            Set(back, "startGamePopup", menu.startGamePopup);
            var start = Child<StartGamePopup>(menu.startGamePopup, "StartGamePopup");
            Set(popups, "faceboPopup", scene.Add<Popup>(Child<RectTransform>(popups, "facebookPopup").gameObject));
            Child<FBLoginPopup>(popups.FacebookPopup, "FBLoginPopup");
            foreach (Component root in new Component[] { menu, popups, preview, crop, side, back, menu.startGamePopup, start, popups.FacebookPopup, popups.FacebookPopup.GetComponentInChildren<FBLoginPopup>(true) })
                scene.Wire(root, 0);
            scene.Wire(Child<TermsPopup>(Get<Popup>(popups, "terms"), "TermsPopup"), 1);
            foreach (var popup in new Component[] { menu, popups }.SelectMany(root => root.GetComponentsInChildren<Popup>(true)))
                popup.gameObject.AddComponent<PopupShown>();

            // What the scene file sets: rects, scroll views, pool prefabs, toggles and the crop frame.
            var grid = Get<CategoryGridController>(menu.categories, "categoryGridController");
            Rect(menu.categories, menu.progress, menu.own, crop, grid.dailyItem);
            Pool<LoadIndicator>(menu.loadingIndcatorPool, "LoadIndicator");
            Scroll<ScrollGridDynamicLoader>(grid);
            var pack = Pool<PackItem>(grid.packPool, "PackItem");
            pack.gameObject.AddComponent<Button>();
            Get<DownloadProgress>(pack, "downloadProgress").gameObject.SetActive(false);
            Get<GameObject>(pack, "redownloadButton").SetActive(false);
            var featured = Get<FeaturedGridController>(Get<FeaturedCategories>(menu.categories, "featuredSection"), "featuredGridController");
            Scroll<ScrollHorizontalDynamicLoader>(featured);
            Sprites(Pool<FeaturedItem>(Get<GSInstantiatePool>(featured, "featuringPool"), "FeaturedItem"), "labels", 6, "saleBackgrounds", 2);
            Sprites(Pool<FeaturedItem>(Get<GSInstantiatePool>(featured, "saleFeaturingPool"), "SaleFeaturedItem"), "labels", 6, "saleBackgrounds", 2);
            foreach (var pictures in new[] { Get<PackPreviewController>(preview, "packPreviewController"), Get<PackPreviewController>(menu.own, "packPreviewController") })
            {
                Scroll<ScrollGridDynamicLoader>(pictures, Get<RectTransform>(pictures, "contentContainer"));
                Pool<PackPreviewItem>(Get<GSInstantiatePool>(pictures, "previewPool"), "PackPreviewItem");
            }
            var progressGrid = Get<ProgressGridController>(menu.progress, "progressGridController");
            Scroll<ScrollGridDynamicLoader>(progressGrid, Get<RectTransform>(progressGrid, "container"));
            var progressItem = Sprites(Pool<ProgressItem>(Get<GSInstantiatePool>(progressGrid, "progressPool"), "ProgressItem"), "shapeTypeSprites", 3);
            Get<Image>(progressItem, "shapeType").gameObject.AddComponent<Animation>();

            var facebook = Get<FacebookSelect>(menu.own, "facebookSelect");
            var albums = Get<FBAlbumController>(facebook, "albumController");
            Scroll<ScrollGridDynamicLoader>(albums);
            Sprites(Pool<FBAlbumItem>(albums.albumPool, "FBAlbumItem"), "sprites", 2).gameObject.AddComponent<Toggle>();
            var photos = Get<FBPreviewController>(facebook, "previewController");
            Scroll<ScrollGridDynamicLoader>(photos);
            ((RectTransform)photos.transform).sizeDelta = new Vector2(300, 700);   // two photos a row: pages of 14
            Pool<FBPreviewItem>(photos.previewPool, "FBPreviewItem");

            var news = Get<NewsPopupController>(side.newsPopup, "newsPopupController");
            Scroll<ScrollGridDynamicLoader>(news);
            Sprites(Pool<NewsItem>(Get<GSInstantiatePool>(news, "newsPool"), "NewsItem"), "bgSprites", 2).gameObject.AddComponent<Image>();
            Get<Component>(side.newsPopup, "newsPopupButton").gameObject.AddComponent<Button>();
            var downloads = Get<Assets.Scripts.UI.DownloadPopupController>(side.downloadPopup, "downloadPopupController");
            Scroll<ScrollGridDynamicLoader>(downloads);
            Sprites(Pool<DownloadItem>(Get<GSInstantiatePool>(downloads, "downloadskPool"), "DownloadItem"), "bgSprites", 2).gameObject.AddComponent<Image>();
            Get<Component>(side.downloadPopup, "downloadButton").gameObject.AddComponent<Button>();

            foreach (var toggle in start.GetComponentsInChildren<ToggleExtended>(true))
                toggle.gameObject.AddComponent<Toggle>();
            var shapes = start.gameObject.AddComponent<ToggleGroup>();
            foreach (string shape in new[] { "classicShape", "waveShape", "rectangleShape" })
                Get<ToggleExtended>(start, shape).GetComponent<Toggle>().group = shapes;
            var sizes = Get<System.Collections.Generic.List<GameboardSizeToggle>>(start, "toggles");
            var sizeGroup = Child<ToggleGroup>(start, "sizes");
            foreach (var size in new[] { GameboardSettings.GameSize._3x4, GameboardSettings.GameSize._6x7, GameboardSettings.GameSize._10x12 })
            {
                var toggle = Child<GameboardSizeToggle>(start, size.ToString());
                toggle.gameSize = size;
                toggle.gameObject.AddComponent<Toggle>().group = sizeGroup;
                toggle.gameObject.AddComponent<ToggleExtended>();
                sizes.Add(toggle);
            }
            crop.picTL = Child<RectTransform>(crop, "picTL");
            crop.picBR = Child<RectTransform>(crop, "picBR");
            crop.picTL.localPosition = new Vector3(-300, 200, 0);
            crop.picBR.localPosition = new Vector3(300, -200, 0);

            EngineHost.RegisterClip("preview_open", 0.3f, Event(0.3f, "OnOpened"));
            EngineHost.RegisterClip("preview_close", 0.3f, Event(0.3f, "OnClosed"));
            EngineHost.RegisterClip("slidePopupOpen", 0.3f, Event(0.3f, "OnOpened"));
            EngineHost.RegisterClip("slidePopupClose", 0.3f, Event(0.3f, "OnClosed"));
            EngineHost.RegisterClip("fbOpenAlbums", 0.3f);
            EngineHost.RegisterClip("fbCloseAlbums", 0.3f, Event(0.3f, "OnClosed"));
            EngineHost.RegisterClip("sfo", 0.3f);
            EngineHost.RegisterClip("sfc", 0.3f);
            EngineHost.RegisterClip("openPopup", 0.3f);
            EngineHost.RegisterClip("closePopup", 0.3f);
            scene.Activate();
            crop.gameObject.SetActive(false);
            Object.DestroyImmediate(popups.ownItemToDelete.gameObject);   // set by a delete click, not by the scene
        }

        /// <summary>A child object with a component, under a parent.</summary>
        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>UI rects for panels that move by their anchored position.</summary>
        static void Rect(params Component[] panels)
        {
            foreach (Component panel in panels)
                panel.gameObject.AddComponent<RectTransform>();
        }

        /// <summary>A scroll view on the component's object: a content with a grid, a scrollbar and the visibility loader.</summary>
        static void Scroll<TLoader>(Component view, RectTransform content = null) where TLoader : ScrollDynamicLoader
        {
            var scroll = view.gameObject.AddComponent<ScrollRect>();
            scroll.content = content ?? Child<RectTransform>(scroll, "content");
            scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            scroll.content.gameObject.AddComponent<HorizontalLayoutGroup>();
            scroll.verticalScrollbar = scroll.horizontalScrollbar = Child<Scrollbar>(scroll, "scrollbar");
            view.gameObject.AddComponent<TLoader>();
        }

        /// <summary>A pool's prefab: an item object under the pool, taken as the pool's first item.</summary>
        static T Pool<T>(GSInstantiatePool pool, string name) where T : Component
        {
            var item = Child<RectTransform>(pool, name).gameObject.AddComponent<GSInstantiatePoolItem>();
            Set(pool, "_items", new[] { item });
            T component = item.gameObject.AddComponent<T>();
            new SceneSetup().Wire(component, 1);
            return component;
        }

        /// <summary>Placeholder sprites for a prefab's sprite lists: field name, count pairs.</summary>
        static T Sprites<T>(T item, params object[] lists) where T : Component
        {
            for (int i = 0; i < lists.Length; i += 2)
            {
                var sprites = new Sprite[(int)lists[i + 1]];
                for (int n = 0; n < sprites.Length; n++)
                    sprites[n] = Sprite.Create(new Texture2D(8, 8) { name = lists[i] + "_" + n }, new UnityEngine.Rect(0, 0, 8, 8), Vector2.zero);
                FieldInfo field = Field(item.GetType(), (string)lists[i]);
                field.SetValue(item, field.FieldType.IsArray ? (object)sprites : new System.Collections.Generic.List<Sprite>(sprites));
            }
            return item;
        }

        static T Get<T>(object target, string field)
        {
            return (T)Field(target.GetType(), field).GetValue(target);
        }

        static void Set(object target, string field, object value)
        {
            Field(target.GetType(), field).SetValue(target, value);
        }

        static FieldInfo Field(System.Type type, string name)
        {
            for (System.Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            throw new System.MissingFieldException(type.Name, name);
        }
    }
}
