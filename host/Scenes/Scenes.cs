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
        }

        public static AnimationEvent Event(float time, string function)
        {
            return new AnimationEvent { time = time, functionName = function };
        }
    }
}
