// The Main scene, set up in code: the main menu, its settings panel, popups and the daily puzzle.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void MainScene()
        {
            MainSceneParts.Build();
        }
    }

    public static class MainSceneParts
    {
        /// <summary>The main menu with its managers; a popup whose content wakes on each opening holds it on its first child.</summary>
        public static void Build()
        {
            var scene = new SceneSetup();
            scene.Root<UnityEngine.EventSystems.EventSystem>();
            scene.Root<MainData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var popups = scene.Root<PopupManagerMain>();
            var settings = scene.Root<SettingsPopupManager>();
            scene.Root<OfferManager>();
            var menu = scene.Root<MainMenu>();
            var back = scene.Root<MMBackButtonHandler>();
            var daily = scene.Root<DailyPopup>();
            scene.Wire(scene.Add<DailyAnimation>(daily.gameObject), 1);

            menu.startGamePopup = Popup<StartGamePopup>(scene, menu, "startGamePopup").transform.parent.GetComponent<Popup>();
            Set(back, "startGamePopup", menu.startGamePopup);
            Set(popups, "premium", Popup<PremiumPopup>(scene, popups, "premium").transform.parent.GetComponent<Popup>());
            var language = Popup<LanguageController>(scene, settings, "language");
            Set(settings, "language", language.transform.parent.GetComponent<Popup>());
            var achievements = Popup<AchievementController>(scene, settings, "achievements");
            Set(settings, "achievements", achievements.transform.parent.GetComponent<Popup>());
            foreach (Component part in new Component[] { popups, settings, menu, back, daily })
                scene.Wire(part, 0);
            ((UnityEngine.UI.Toggle)Get(settings, "soundToggle")).onValueChanged.AddListener(settings.OnSoundcValueChanged);
            ((UnityEngine.UI.Toggle)Get(settings, "musicToggle")).onValueChanged.AddListener(settings.OnMusicValueChanged);
            foreach (var toggle in menu.startGamePopup.GetComponentsInChildren<ToggleExtended>(true))
                toggle.gameObject.AddComponent<UnityEngine.UI.Toggle>();
            Prefab<LanguageItem>(scene, (GSInstantiatePool)Get(language, "pool"), "LanguageItem");
            Prefab<LoadIndicator>(scene, (GSInstantiatePool)Get(daily, "loadingIndcatorPool"), "LoadIndicator");

            // The achievements list: a row per achievement, its state drawn locked or unlocked.
            var rows = (List<AchievementItem>)Get(achievements, "achievementItems");
            for (int i = 0; i < 28; i++)
            {
                var item = scene.Add<AchievementItem>(Child(achievements, "achievement" + i));
                Set(item, "stateSprites", new[] { Sprite("locked"), Sprite("unlocked") });
                scene.Wire(item, 2);
                rows.Add(item);
            }
            // Every popup shows its children only while open.
            foreach (Popup popup in new Component[] { popups, settings, menu, daily }.SelectMany(r => r.GetComponentsInChildren<Popup>(true)))
                if (popup.GetComponent<PopupShown>() == null)
                    popup.gameObject.AddComponent<PopupShown>();
            EngineHost.RegisterClip("openPopup", 0.3f);
            EngineHost.RegisterClip("closePopup", 0.3f);
            EngineHost.RegisterClip("popupManagerOpen", 0.3f);
            EngineHost.RegisterClip("popupManagerClose", 0.3f);
            EngineHost.RegisterClip("showPremiumPrice", 0.3f);
            EngineHost.RegisterClip("offerOpen", 0.3f, Scenes.Event(0.3f, "OnOpened"));
            EngineHost.RegisterClip("offerClose", 0.3f, Scenes.Event(0.3f, "OnClosing"));
            scene.Activate();
        }

        /// <summary>A popup (with its clips) under the parent, holding its content T on its first child.</summary>
        static T Popup<T>(SceneSetup scene, Component parent, string name) where T : Component
        {
            var content = scene.Add<T>(Child(scene.Add<Popup>(Child(parent, name)), "rootPopup"));
            scene.Wire(content, 1);
            return content;
        }

        /// <summary>A new object under the parent, so that it wakes with the scene.</summary>
        static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>The pool's one prefab, a UI object with its T and pool item.</summary>
        static void Prefab<T>(SceneSetup scene, GSInstantiatePool pool, string name) where T : Component
        {
            GameObject go = Child(pool, name);
            go.AddComponent<RectTransform>();
            var prefab = scene.Add<T>(go);
            scene.Wire(prefab, 2);
            Set(pool, "_items", new[] { prefab.GetComponent<GSInstantiatePoolItem>() ?? prefab.gameObject.AddComponent<GSInstantiatePoolItem>() });
        }

        static Sprite Sprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>A serialized field set as a scene file would, private ones included.</summary>
        static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        static FieldInfo Field(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            throw new System.ArgumentException("no field " + field);
        }
    }
}
