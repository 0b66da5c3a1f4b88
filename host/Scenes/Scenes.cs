// The game's five scenes, set up in code (see SceneSetup), the parts several scenes share, and the
// animation clips they play.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneSetup;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            tk2dResources.Register();
            EngineHost.RegisterScene("Start", Start);
            EngineHost.RegisterScene("Store", Store);
            EngineHost.RegisterScene("Main", MainScene);
            EngineHost.RegisterScene("Game", Game);
            EngineHost.RegisterScene("Select", Select);
            // The loading screen of every scene: opening ends in loading the next scene, closing in SceneLoaded.
            EngineHost.RegisterClip("LoadScreenOpen", 0.5f, Event(0.5f, "OnOpenFinished"));
            EngineHost.RegisterClip("LoadingScreen", 0.5f, Event(0.5f, "OnClosingFinished"));
            // The clips the scenes' objects play (the table is global): the ones whose end the code waits for call it back.
            EngineHost.RegisterClip("startLoad", 2f, Event(2f, "OnStartScreenLoaded"));
            EngineHost.RegisterClip("achievementShow", 2f, Event(2f, "OnShown"));
            EngineHost.RegisterClip("rotationOff", 1f);
            EngineHost.RegisterClip("offerHint", 1f);
            foreach (string clip in new[] { "preview_open", "slidePopupOpen", "offerOpen" })
                EngineHost.RegisterClip(clip, 0.3f, Event(0.3f, "OnOpened"));
            foreach (string clip in new[] { "preview_close", "slidePopupClose", "fbCloseAlbums" })
                EngineHost.RegisterClip(clip, 0.3f, Event(0.3f, "OnClosed"));
            EngineHost.RegisterClip("offerClose", 0.3f, Event(0.3f, "OnClosing"));
            foreach (string clip in new[] { "openPopup", "closePopup", "popupManagerOpen", "popupManagerClose", "showPremiumPrice",
                "fbOpenAlbums", "sfo", "sfc", "featuringOpen", "featuringClose" })
                EngineHost.RegisterClip(clip, 0.3f);
        }

        /// <summary>The unlock toast: one achievement row, shown while its clip plays.</summary>
        static AchievementAnimController Toast(SceneSetup scene)
        {
            var toast = scene.Root<AchievementAnimController>();
            var row = Set(toast, "item", Child<AchievementItem>(toast, "item"));
            Set(row, "stateSprites", Sprites("locked", "unlocked"));
            row.gameObject.SetActive(false);
            scene.Wire(row, 1);
            return toast;
        }

        /// <summary>The offer popup: its page counter sits in a badge of its own, its cards in a pool; the offer button shows only with offers.</summary>
        static OfferManager Offers(SceneSetup scene)
        {
            var offers = scene.Root<OfferManager>();
            var popup = Set(offers, "offerPopup", Child<OfferPopup>(offers, "offerPopup"));
            var layout = Set(popup, "offerLayoutController", Child<OfferLayoutController>(popup, "offerLayoutController"));
            layout.gameObject.AddComponent<RectTransform>();
            layout.gameObject.AddComponent<Animation>();
            Set(layout, "count", Child<Text>(Child<RectTransform>(layout, "counter"), "count"));
            var offer = Prefab<OfferItem>(Set(layout, "pool", Child<GSInstantiatePool>(layout, "pool")), "offerItem");
            foreach (string texts in new[] { "packName", "packPrice" })
                Set(offer, texts + "s", Enumerable.Range(0, 4).Select(i => Child<Text>(offer, texts + i)).ToArray());
            Set(offers, "offerButton", Child<OfferButton>(offers, "offerButton")).gameObject.SetActive(false);
            foreach (MonoBehaviour part in offers.GetComponentsInChildren<MonoBehaviour>(true))
                if (part != offers) scene.Wire(part, 1);
            return offers;
        }

        public static AnimationEvent Event(float time, string function)
        {
            return new AnimationEvent { time = time, functionName = function };
        }
    }
}
