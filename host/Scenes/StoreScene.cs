// The Store scene, set up in code: main page, category page, pack preview, side popups (downloads, news,
// gifts), offers and popups; the scroll views and the pools with their prefabs named explicitly.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneSetup;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Every hand-made part goes through one StoreParts, which records it. All recorded parts
        /// are wired with 1 once everything is built, the popup manager with 0, and Activate runs
        /// last.
        /// </summary>
        static void Store()
        {
            var scene = new SceneSetup();
            // Parts made with no parent go under b's inactive holder, so prefabs and their
            // contents stay asleep.
            var b = new StoreParts();
            scene.Root<UnityEngine.EventSystems.EventSystem>();
            scene.Root<StoreData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var popups = scene.Root<PopupManagerStore>();
            Offers(scene);
            var content = scene.Root<StoreDownloadedContent>();
            content.gameObject.AddComponent<RectTransform>();
            var mainPage = scene.Root<StoreMainPage>();
            var categories = scene.Root<CategoriesStore>();
            var preview = scene.Root<PackPreviewStore>();
            scene.Root<StoreSidePopups>();
            var downloads = scene.Root<DownloadPopup>();
            var news = scene.Root<NewsPopup>();
            var gifts = scene.Root<FacebookStorePopup>();
            var menu = scene.Root<StoreMenu>();
            scene.Root<StoreBackButtonHandle>();
            // Toast adds the achievement toast root, as its own scene root.
            Toast(scene);

            // What the scene file holds: scroll views with their content, pools with their prefabs.
            b.Pool(menu, "loadingIndcatorPool", b.Prefab<LoadIndicator>("loadIndicator").gameObject);
            // Scroll puts the controller in the named field of mainPage, with a ScrollRect,
            // content, two scrollbars and the loader. Pool then adds a cellPool on that
            // controller.
            b.Pool(b.Scroll<StoreMainPageController>(mainPage, "storeMainPageController", typeof(ScrollVerticalDynamicLoader)), "cellPool", b.CategoryCell());
            // PackRow(null) builds a row prefab under the holder, while the row inside
            // CategoryCell is built under its cell.
            b.Pool(b.Scroll<CategoriesStoreController>(categories, "categoriesStoreController", typeof(ScrollVerticalDynamicLoader)), "rowPool", b.PackRow(null).gameObject);
            var tab = b.Prefab<CategoryTabItem>("tab");
            tab.gameObject.AddComponent<LayoutElement>();
            // Add makes a "toggle" child and stores it in the tab's toggle field.
            var toggle = b.Add<Toggle>(tab, "toggle");
            toggle.targetGraphic = toggle.gameObject.AddComponent<Image>();
            tab.toggleSprites = Sprites("tab");
            // A null loader type means the tab strip gets no dynamic loader.
            var strip = b.Scroll<CategoriesToggleController>(menu, "categoriesToggle", null);
            toggle.group = strip.gameObject.AddComponent<ToggleGroup>();   // one tab on at a time
            b.Pool(strip, "pool", tab.gameObject);
            // The featured section lives under the downloaded content, and the menu's featured
            // field points at the same object.
            var featuredStore = b.Add<FeaturedStore>(content, "featuredStore");
            Set(menu, "featured", featuredStore);
            var featured = b.Scroll<FeaturedGridController>(featuredStore, "featuredGridController", typeof(ScrollHorizontalDynamicLoader));
            featured.GetComponent<ScrollRect>().content.gameObject.AddComponent<HorizontalLayoutGroup>();
            foreach (string pool in new[] { "saleFeaturingPool", "featuringPool" })
            {
                // featuringPool gets featuredItem and saleFeaturingPool gets saleFeaturedItem.
                // Both prefabs get the same two backgrounds and six labels.
                var item = b.Prefab<FeaturedItem>(pool == "featuringPool" ? "featuredItem" : "saleFeaturedItem");
                Set(item, "saleBackgrounds", Sprites("sale", "saleTitled"));
                Set(item, "labels", Sprites("green", "orange", "yellow", "blue", "violet", "featured"));
                b.Pool(featured, pool, item.gameObject);
            }
            var previews = b.Scroll<PackPreviewStoreController>(preview, "packPreviewController", typeof(ScrollVerticalDynamicLoader));
            // contentContainer is set to the content child that Scroll created, so the controller
            // and the ScrollRect share it.
            Set(previews, "contentContainer", previews.GetComponent<ScrollRect>().content);
            previews.GetComponent<ScrollRect>().content.gameObject.AddComponent<GridLayoutGroup>();
            b.Pool(previews, "previewPool", b.Prefab<StorePackPreviewItem>("preview").gameObject);
            // Gifts reuse the news item prefab, under the name "gift", in a field also called
            // newsPool on the gift controller.
            b.Pool(b.Scroll<GiftGridController>(gifts, "giftGridController", typeof(ScrollVerticalDynamicLoader)), "newsPool", b.NewsPrefab("gift"));
            b.Pool(b.Scroll<NewsPopupController>(news, "newsPopupController", typeof(ScrollVerticalDynamicLoader)), "newsPool", b.NewsPrefab("news"));
            b.Add<Assets.Scripts.UI.NewsPopupButton>(news, "newsPopupButton").gameObject.AddComponent<Button>();
            var downloadList = b.Scroll<Assets.Scripts.UI.DownloadPopupController>(downloads, "downloadPopupController", typeof(ScrollVerticalDynamicLoader));
            downloadList.GetComponent<ScrollRect>().content.gameObject.AddComponent<GridLayoutGroup>();
            var downloadItem = b.Prefab<DownloadItem>("downloadItem");
            downloadItem.gameObject.AddComponent<Image>();
            downloadItem.bgSprites = Sprites("even", "odd");
            b.Pool(downloadList, "downloadskPool", downloadItem.gameObject);
            b.Add<DownloadPopupButton>(downloads, "downloadButton").gameObject.AddComponent<Button>();
            // A null field adds TermsPopup on the terms popup's own object rather than a child.
            // The terms popup itself is a child in the manager's "terms" field.
            b.Add<TermsPopup>(b.Add<Popup>(popups, "terms"), null).gameObject.AddComponent<Animation>();
            // b.parts includes every object made through it, prefabs and their pool items too, in
            // creation order.
            foreach (Component part in b.parts)
                scene.Wire(part, 1);
            scene.Wire(popups, 0);
            // The true argument reaches inactive popups as well.
            foreach (Popup popup in popups.GetComponentsInChildren<Popup>(true))
                popup.gameObject.AddComponent<PopupShown>();
            scene.Activate();
        }

        /// <summary>The Store's hand-made parts; each is wired like a root's child once all are made.</summary>
        class StoreParts
        {
            /// <summary>
            /// Each helper below adds what it makes here, so the scene can wire them all after
            /// building is done.
            /// </summary>
            public readonly List<Component> parts = new List<Component>();
            /// <summary>Inactive, so that no part wakes before it is wired, and the prefabs never.</summary>
            public readonly GameObject holder = new GameObject("prefabs");

            public StoreParts()
            {
                // Unity treats children of an inactive object as inactive in the hierarchy, so
                // everything parented here stays asleep.
                holder.SetActive(false);
            }

            /// <summary>A child object with the component.</summary>
            public T Child<T>(Transform parent, string name) where T : Component
            {
                // A null parent means the holder.
                T made = SceneSetup.Child<T>(parent ?? holder.transform, name);
                parts.Add(made);
                return made;
            }

            /// <summary>A child with the component in the owner's field (on the owner's own object when field is null).</summary>
            public T Add<T>(Component owner, string field) where T : Component
            {
                // A null field adds the component to the owner's own object, and no field is set.
                if (field == null)
                {
                    T same = owner.gameObject.AddComponent<T>();
                    parts.Add(same);
                    return same;
                }
                // Child records the part; Set then stores it in the owner's field of that name.
                T made = Child<T>(owner.transform, field);
                Set(owner, field, made);
                return made;
            }

            /// <summary>A pool prefab: an object with a pool item, a rect and the component.</summary>
            public T Prefab<T>(string name, Transform parent = null) where T : Component
            {
                // The pool item is recorded too, so one prefab adds two entries to parts.
                var item = Child<GSInstantiatePoolItem>(parent, name);
                item.gameObject.AddComponent<RectTransform>();
                // An existing component is reused. Prefab<RectTransform> returns the rect added
                // just above rather than adding a second one.
                T made = item.GetComponent<T>() ?? item.gameObject.AddComponent<T>();
                parts.Add(made);
                return made;
            }

            /// <summary>A scroll view: the controller with its ScrollRect, content, scrollbars and dynamic loader.</summary>
            public T Scroll<T>(Component owner, string field, Type loader) where T : Component
            {
                // Add stores the controller in the owner's field before the ScrollRect and its
                // children are added.
                T made = Add<T>(owner, field);
                var rect = made.gameObject.AddComponent<ScrollRect>();
                rect.content = Child<RectTransform>(made.transform, "content");
                rect.verticalScrollbar = Child<Scrollbar>(made.transform, "verticalScrollbar");
                rect.horizontalScrollbar = Child<Scrollbar>(made.transform, "horizontalScrollbar");
                // The loader is added by Type, so a null loader skips it.
                if (loader != null) made.gameObject.AddComponent(loader);
                return made;
            }

            /// <summary>Gives a pool its prefab, which stays asleep under the holder as a prefab asset does.</summary>
            public void Pool(Component owner, string field, GameObject prefab)
            {
                // The pool goes into the owner's field. Its _items holds one element, the prefab's
                // pool item, and every prefab made by Prefab has one.
                var pool = Add<GSInstantiatePool>(owner, field);
                Set(pool, "_items", new[] { prefab.GetComponent<GSInstantiatePoolItem>() });
            }

            /// <summary>A main page cell: the category's tab and a row of its packs.</summary>
            public GameObject CategoryCell()
            {
                // The cell is made under the holder; its tab goes on a child stored in
                // categoryTabItem.
                var cell = Prefab<CategoryCellItem>("cell");
                var tab = Add<CategoryTabItem>(cell, "categoryTabItem");
                tab.gameObject.AddComponent<Image>();
                tab.gameObject.AddComponent<GlowingCategoryStore>();
                tab.mainPageSprites = Sprites("category");
                // This row is parented to the cell, but its pack and box prefabs, made with no
                // parent, go under the holder.
                Set(cell, "storePackRow", PackRow(cell.transform));
                return cell.gameObject;
            }

            /// <summary>A row of up to three pack cells, padded with empty boxes.</summary>
            public StorePackRow PackRow(Transform parent)
            {
                var row = Prefab<StorePackRow>("storePackRow", parent);
                var pack = Prefab<StorePackItem>("pack");
                Set(pack, "cartSprites", Sprites("cart", "cartAlt"));
                Set(pack, "labels", Sprites("green", "orange", "yellow", "blue", "violet"));
                Pool(row, "packPool", pack.gameObject);
                // The box prefab is a bare pool item with only a RectTransform.
                Pool(row, "boxPool", Prefab<RectTransform>("dummy").gameObject);
                return row;
            }

            /// <summary>
            /// Used for both news and gift items: an Image and two background sprites, "even" and
            /// "odd".
            /// </summary>
            public GameObject NewsPrefab(string name)
            {
                var item = Prefab<NewsItem>(name);
                item.gameObject.AddComponent<Image>();
                Set(item, "bgSprites", Sprites("even", "odd"));
                return item.gameObject;
            }
        }
    }
}
