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
            // The loading screen of every scene: opening ends in loading the next scene, closing in SceneLoaded.
            EngineHost.RegisterClip("LoadScreenOpen", 0.5f, Event(0.5f, "OnOpenFinished"));
            EngineHost.RegisterClip("LoadingScreen", 0.5f, Event(0.5f, "OnClosingFinished"));
        }

        public static AnimationEvent Event(float time, string function)
        {
            return new AnimationEvent { time = time, functionName = function };
        }

        /// <summary>The first scene: the intro, the services' persistent object and the consent popups.</summary>
        static void Start()
        {
            var scene = new SceneSetup();
            scene.Root<SharedData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            scene.Root<GDPRManager>();
            scene.Root<GameProcessorObject>();
            scene.Root<StartScreen>();
            EngineHost.RegisterClip("startLoad", 2f, Event(2f, "OnStartScreenLoaded"));
            scene.Activate();
        }
    }
}
