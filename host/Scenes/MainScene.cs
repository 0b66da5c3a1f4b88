// The Main scene, set up in code: the main menu, its settings panel, popups and the daily puzzle.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.SceneSetup;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The main menu with its managers; a popup whose content wakes on each opening holds it on its first child.</summary>
        static void MainScene()
        {
            // Roots are created in this order, with the offer popup built by Offers between the
            // settings manager and the menu; DailyAnimation goes on the daily popup's own object,
            // not on a root of its own.
            var scene = new SceneSetup();
            scene.Root<UnityEngine.EventSystems.EventSystem>();
            scene.Root<MainData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            var popups = scene.Root<PopupManagerMain>();
            var settings = scene.Root<SettingsPopupManager>();
            Offers(scene);
            var menu = scene.Root<MainMenu>();
            var back = scene.Root<MMBackButtonHandler>();
            var daily = scene.Root<DailyPopup>();
            scene.Wire(scene.Add<DailyAnimation>(daily.gameObject), 1);

            // The four popups' contents are made and wired with 1 first; the popups themselves are
            // then taken from each content with PopupOf and stored in their owners' fields.
            var start = scene.Popup<StartGamePopup>(menu, "startGamePopup", "rootPopup");
            var premium = scene.Popup<PremiumPopup>(popups, "premium", "rootPopup");
            var language = scene.Popup<LanguageController>(settings, "language", "rootPopup");
            var achievements = scene.Popup<AchievementController>(settings, "achievements", "rootPopup");
            foreach (Component content in new Component[] { start, premium, language, achievements })
                scene.Wire(content, 1);
            // One expression stores the start popup in both the back handler's field and the
            // menu's startGamePopup, so both hold the same popup; the toggle step below reads it
            // back through the menu.
            Set(back, "startGamePopup", menu.startGamePopup = PopupOf(start));
            Set(popups, "premium", PopupOf(premium));
            Set(settings, "language", PopupOf(language));
            Set(settings, "achievements", PopupOf(achievements));
            foreach (Component part in new Component[] { popups, settings, menu, back, daily })
                scene.Wire(part, 0);
            Get<UnityEngine.UI.Toggle>(settings, "soundToggle").onValueChanged.AddListener(settings.OnSoundcValueChanged);
            Get<UnityEngine.UI.Toggle>(settings, "musicToggle").onValueChanged.AddListener(settings.OnMusicValueChanged);
            // The true argument also finds ToggleExtended components on inactive objects, and each
            // one gets a uGUI Toggle on its object.
            foreach (var toggle in menu.startGamePopup.GetComponentsInChildren<ToggleExtended>(true))
                toggle.gameObject.AddComponent<UnityEngine.UI.Toggle>();
            scene.Wire(Prefab<LanguageItem>(Get<GSInstantiatePool>(language, "pool"), "LanguageItem"), 2);
            scene.Wire(Prefab<LoadIndicator>(Get<GSInstantiatePool>(daily, "loadingIndcatorPool"), "LoadIndicator"), 2);

            // The achievements list: a row per achievement, its state drawn locked or unlocked.
            var rows = Get<List<AchievementItem>>(achievements, "achievementItems");
            // Rows achievement0 to achievement27 are looked up as children of the controller. Each
            // is given the locked and unlocked sprites in that order and is appended to the
            // controller's achievementItems list in index order.
            for (int i = 0; i < 28; i++)
            {
                var item = Child<AchievementItem>(achievements, "achievement" + i);
                Set(item, "stateSprites", Sprites("locked", "unlocked"));
                scene.Wire(item, 2);
                rows.Add(item);
            }
            // Every popup shows its children only while open.
            foreach (Popup popup in new Component[] { popups, settings, menu, daily }.SelectMany(r => r.GetComponentsInChildren<Popup>(true)))
                if (popup.GetComponent<PopupShown>() == null)
                    popup.gameObject.AddComponent<PopupShown>();
            // By the time Activate runs, every popup under the four roots, inactive ones included,
            // carries exactly one PopupShown, because the loop above adds one only where none is
            // found.
            scene.Activate();
        }
    }
}
