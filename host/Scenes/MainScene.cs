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

            menu.startGamePopup = Popup<StartGamePopup>(scene, menu, "startGamePopup").GetComponentInParent<Popup>();
            Set(back, "startGamePopup", menu.startGamePopup);
            Set(popups, "premium", Popup<PremiumPopup>(scene, popups, "premium").GetComponentInParent<Popup>());
            var language = Popup<LanguageController>(scene, settings, "language");
            Set(settings, "language", language.GetComponentInParent<Popup>());
            var pool = (GSInstantiatePool)Get(language, "pool");
            var row = scene.Add<LanguageItem>(Child(pool, "LanguageItem"));
            Set(pool, "_items", new[] { row.gameObject.AddComponent<GSInstantiatePoolItem>() });

            // The achievements list: a row per achievement, its state drawn locked or unlocked.
            var achievements = Popup<AchievementController>(scene, settings, "achievements");
            Set(settings, "achievements", achievements.GetComponentInParent<Popup>());
            var rows = (List<AchievementItem>)Get(achievements, "achievementItems");
            for (int i = 0; i < 28; i++)
            {
                var item = scene.Add<AchievementItem>(Child(achievements, "achievement" + i));
                Set(item, "stateSprites", new[] { Sprite("locked"), Sprite("unlocked") });
                rows.Add(item);
            }

            // Wired before the popups get their mirrors, so that every popup, wired ones included, has one.
            foreach (Component part in new Component[] { popups, settings, menu, back, daily, row }.Concat(rows))
                scene.Wire(part, 1);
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
