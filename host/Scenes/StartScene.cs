// The Start scene, set up in code.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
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
