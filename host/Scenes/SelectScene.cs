// The Select scene, set up in code: my packs and the featured strip, a pack's pictures and the start-game
// popup, in progress, own photos with scale and crop, Facebook albums, news and downloads.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneSetup;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The scene is built in a fixed order: roots, then popups and their wiring, then the parts
        /// a scene file would hold, and Activate last. The crop panel is hidden, and the delete
        /// placeholder destroyed, only after Activate has run on the finished hierarchy.
        /// </summary>
        static void Select()
        {
            var scene = new SceneSetup();
            scene.Root<EventSystem>();
            var menu = scene.Root<SelectPackMenu>(scene.Root<SelectData>("SelectPackMenu"));
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var popups = scene.Root<PopupManagerSelect>();
            // Offers builds the same offer popup the Store scene uses and wires its parts with 1
            // itself, so none of them appear in the wiring list below.
            Offers(scene);
            var preview = scene.Root<PackPreview>();
            var crop = scene.Root<ScaleAndCrop>();
            var side = scene.Root<SelectSidePopups>();
            var back = scene.Root<SelectBackButtonHandle>();

            // The start-game popup and the Facebook login popup hold their content as first child.
            var start = scene.Popup<StartGamePopup>(menu, "startGamePopup", "StartGamePopup");
            var login = scene.Popup<FBLoginPopup>(popups, "facebookPopup", "FBLoginPopup");
            Set(back, "startGamePopup", menu.startGamePopup = PopupOf(start));
            Set(popups, "faceboPopup", PopupOf(login));
            Rect(menu.startGamePopup, popups.FacebookPopup);
            // The ten roots, both popups and their content objects are wired with 0; only the
            // terms popup's TermsPopup child below is wired with 1.
            foreach (Component root in new Component[] { menu, popups, preview, crop, side, back, menu.startGamePopup, start, popups.FacebookPopup, login })
                scene.Wire(root, 0);
            scene.Wire(Child<TermsPopup>(Get<Popup>(popups, "terms"), "TermsPopup"), 1);
            // Passing true to GetComponentsInChildren takes in inactive popups too, so every Popup
            // under the menu and the popup manager gets a PopupShown, hidden ones included.
            foreach (var popup in new Component[] { menu, popups }.SelectMany(root => root.GetComponentsInChildren<Popup>(true)))
                popup.gameObject.AddComponent<PopupShown>();

            // What the scene file sets: rects, scroll views, pool prefabs, toggles and the crop frame.
            var grid = Get<CategoryGridController>(menu.categories, "categoryGridController");
            // Each panel gets its own RectTransform; dailyItem is reached through the category
            // grid fetched just above.
            Rect(menu.categories, menu.progress, menu.own, crop, grid.dailyItem);
            Pool<LoadIndicator>(menu.loadingIndcatorPool, "LoadIndicator");
            Scroll<ScrollGridDynamicLoader>(grid);
            var pack = Pool<PackItem>(grid.packPool, "PackItem");
            // The pack prefab gets a Button, and its download progress and redownload button start
            // hidden on the prefab, so every instance starts hidden as well.
            pack.gameObject.AddComponent<Button>();
            Get<DownloadProgress>(pack, "downloadProgress").gameObject.SetActive(false);
            Get<GameObject>(pack, "redownloadButton").SetActive(false);
            var featured = Get<FeaturedGridController>(Get<FeaturedCategories>(menu.categories, "featuredSection"), "featuredGridController");
            Scroll<ScrollHorizontalDynamicLoader>(featured);
            // SpriteFields with ("labels", 6, "saleBackgrounds", 2) fills labels with labels_0 to
            // labels_5 and saleBackgrounds with two sprites. The plain and sale featured prefabs
            // get identical lists.
            SpriteFields(Pool<FeaturedItem>(Get<GSInstantiatePool>(featured, "featuringPool"), "FeaturedItem"), "labels", 6, "saleBackgrounds", 2);
            SpriteFields(Pool<FeaturedItem>(Get<GSInstantiatePool>(featured, "saleFeaturingPool"), "SaleFeaturedItem"), "labels", 6, "saleBackgrounds", 2);
            // The preview popup and the own-photos panel share this setup; each passes its
            // contentContainer as the scroll content instead of a child named "content".
            foreach (var pictures in new[] { Get<PackPreviewController>(preview, "packPreviewController"), Get<PackPreviewController>(menu.own, "packPreviewController") })
            {
                Scroll<ScrollGridDynamicLoader>(pictures, Get<RectTransform>(pictures, "contentContainer"));
                Pool<PackPreviewItem>(Get<GSInstantiatePool>(pictures, "previewPool"), "PackPreviewItem");
            }
            var progressGrid = Get<ProgressGridController>(menu.progress, "progressGridController");
            Scroll<ScrollGridDynamicLoader>(progressGrid, Get<RectTransform>(progressGrid, "container"));
            // ProgressItem gets three shapeTypeSprites, shapeTypeSprites_0 to shapeTypeSprites_2.
            // Its shapeType image gets an Animation.
            var progressItem = SpriteFields(Pool<ProgressItem>(Get<GSInstantiatePool>(progressGrid, "progressPool"), "ProgressItem"), "shapeTypeSprites", 3);
            Get<Image>(progressItem, "shapeType").gameObject.AddComponent<Animation>();

            var facebook = Get<FacebookSelect>(menu.own, "facebookSelect");
            var albums = Get<FBAlbumController>(facebook, "albumController");
            Scroll<ScrollGridDynamicLoader>(albums);
            // The Toggle is added to the album prefab itself, and its group is a ToggleGroup on
            // the album controller.
            SpriteFields(Pool<FBAlbumItem>(albums.albumPool, "FBAlbumItem"), "sprites", 2).gameObject.AddComponent<Toggle>().group =
                albums.gameObject.AddComponent<ToggleGroup>();   // one album on at a time
            var photos = Get<FBPreviewController>(facebook, "previewController");
            Scroll<ScrollGridDynamicLoader>(photos);
            ((RectTransform)photos.transform).sizeDelta = new Vector2(300, 700);   // two photos a row: pages of 14
            Pool<FBPreviewItem>(photos.previewPool, "FBPreviewItem");

            var news = Get<NewsPopupController>(side.newsPopup, "newsPopupController");
            Scroll<ScrollGridDynamicLoader>(news);
            // News and download items each get bgSprites_0 and bgSprites_1 and an Image of their
            // own.
            SpriteFields(Pool<NewsItem>(Get<GSInstantiatePool>(news, "newsPool"), "NewsItem"), "bgSprites", 2).gameObject.AddComponent<Image>();
            Get<Component>(side.newsPopup, "newsPopupButton").gameObject.AddComponent<Button>();
            var downloads = Get<Assets.Scripts.UI.DownloadPopupController>(side.downloadPopup, "downloadPopupController");
            Scroll<ScrollGridDynamicLoader>(downloads);
            SpriteFields(Pool<DownloadItem>(Get<GSInstantiatePool>(downloads, "downloadskPool"), "DownloadItem"), "bgSprites", 2).gameObject.AddComponent<Image>();
            Get<Component>(side.downloadPopup, "downloadButton").gameObject.AddComponent<Button>();

            foreach (var toggle in start.GetComponentsInChildren<ToggleExtended>(true))
                toggle.gameObject.AddComponent<Toggle>();
            var shapes = start.gameObject.AddComponent<ToggleGroup>();
            foreach (string shape in new[] { "classicShape", "waveShape", "rectangleShape" })
                Get<ToggleExtended>(start, shape).GetComponent<Toggle>().group = shapes;
            // The start popup's existing toggles list is filled in the order 3x4, 6x7, 7x9, 10x12.
            // Each child is named by size.ToString(), for example "_3x4".
            var sizes = Get<System.Collections.Generic.List<GameboardSizeToggle>>(start, "toggles");
            var sizeGroup = Child<ToggleGroup>(start, "sizes");
            foreach (var size in new[] { GameboardSettings.GameSize._3x4, GameboardSettings.GameSize._6x7, GameboardSettings.GameSize._7x9, GameboardSettings.GameSize._10x12 })
            {
                var toggle = Child<GameboardSizeToggle>(start, size.ToString());
                toggle.gameSize = size;
                // All four size toggles join the ToggleGroup on the "sizes" child, separate from
                // the shape group on the popup's own object.
                toggle.gameObject.AddComponent<Toggle>().group = sizeGroup;
                toggle.gameObject.AddComponent<ToggleExtended>();
                sizes.Add(toggle);
            }
            crop.gameObject.AddComponent<Canvas>();   // the crop panel fills the screen, so touches on it reach its pan
            crop.picTL = Child<RectTransform>(crop, "picTL");
            crop.picBR = Child<RectTransform>(crop, "picBR");
            // The crop corners sit at (-300, 200) and (300, -200), a 600 by 400 frame centred on
            // the panel.
            crop.picTL.localPosition = new Vector3(-300, 200, 0);
            crop.picBR.localPosition = new Vector3(300, -200, 0);

            scene.Activate();
            crop.gameObject.SetActive(false);
            Object.DestroyImmediate(popups.ownItemToDelete.gameObject);   // set by a delete click, not by the scene
        }

        /// <summary>UI rects for panels that move by their anchored position.</summary>
        static void Rect(params Component[] panels)
        {
            // One RectTransform is added per component. With no arguments, nothing happens.
            foreach (Component panel in panels)
                panel.gameObject.AddComponent<RectTransform>();
        }

        /// <summary>A scroll view on the component's object: a content with a grid, a scrollbar and the visibility loader.</summary>
        static void Scroll<TLoader>(Component view, RectTransform content = null) where TLoader : ScrollDynamicLoader
        {
            var scroll = view.gameObject.AddComponent<ScrollRect>();
            // Without an explicit content, a child named "content" is made and used.
            scroll.content = content ?? Child<RectTransform>(scroll, "content");
            scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            scroll.content.gameObject.AddComponent<HorizontalLayoutGroup>();
            // One Scrollbar child serves both axes.
            scroll.verticalScrollbar = scroll.horizontalScrollbar = Child<Scrollbar>(scroll, "scrollbar");
            // The loader is added last, on the same object as the ScrollRect made above.
            view.gameObject.AddComponent<TLoader>();
        }

        /// <summary>A pool's prefab under the pool, wired on its own (sharing no roots).</summary>
        static T Pool<T>(GSInstantiatePool pool, string name) where T : Component
        {
            // Prefab places the component under the pool. A fresh SceneSetup wires it with 1,
            // apart from the scene's own setup.
            T component = Prefab<T>(pool, name);
            new SceneSetup().Wire(component, 1);
            return component;
        }

        /// <summary>Placeholder sprites for a prefab's sprite lists: field name, count pairs.</summary>
        static T SpriteFields<T>(T item, params object[] lists) where T : Component
        {
            // The arguments come in pairs: a field name at even indices and its count after it.
            // ("bgSprites", 2) makes sprites named bgSprites_0 and bgSprites_1.
            for (int i = 0; i < lists.Length; i += 2)
            {
                string name = (string)lists[i];
                Sprite[] sprites = Sprites(Enumerable.Range(0, (int)lists[i + 1]).Select(n => name + "_" + n).ToArray());
                FieldInfo field = Field(item, name);
                // An array field takes the Sprite[] as is; any other field gets a List built with
                // ToList.
                field.SetValue(item, field.FieldType.IsArray ? (object)sprites : sprites.ToList());
            }
            return item;
        }
    }
}
