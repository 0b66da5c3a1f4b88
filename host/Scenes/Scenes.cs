// The game's five scenes, set up in code (see SceneSetup), and the animation clips they play.
using UnityEngine;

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

        public static AnimationEvent Event(float time, string function)
        {
            return new AnimationEvent { time = time, functionName = function };
        }
    }
}
