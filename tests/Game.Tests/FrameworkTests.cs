/*
 * Checks that SceneLoader loads only the last of two quick requests, once, and only after the
 * loading animation's clips raise their events. The scenes are registered as callbacks that count
 * their loads.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void SceneLoadHappensOnceAfterTheLoadingAnimationEvent()
        {
            InProcess.Begin();
            int mainLoads = 0, selectLoads = 0;
            SceneLoader loader = null;
            EngineHost.RegisterScene("Start", () => {
                var scene = new SceneSetup();
                loader = scene.Root<SceneLoader>();
                scene.Root<Assets.Scripts.UI.LoadingAnimation>();
                scene.Activate();
            });
            EngineHost.RegisterScene("Main", () => mainLoads++);
            EngineHost.RegisterScene("Select", () => selectLoads++);
            EngineHost.RegisterClip("LoadScreenOpen", 0.5f, Scenes.Event(0.5f, "OnOpenFinished"));
            EngineHost.RegisterClip("LoadingScreen", 0.5f, Scenes.Event(0.5f, "OnClosingFinished"));
            EngineHost.Start("Start");
            // Sets the starting scene to the store scene so that the final lastScene check has a
            // known value.
            SceneLoader.currentScene = SceneLoader.storeScene;

            loader.LoadScene(SceneLoader.mainScene);
            loader.LoadScene(SceneLoader.selectScene);
            // After 10 frames nothing has loaded yet, because the 0.5-second clips have not raised
            // their events.
            Program.Frames(10);
            Assert.Equal(0, mainLoads + selectLoads);
            Program.Frames(30);
            // Main was asked for first but never loads; only the later Select request is carried
            // out.
            Assert.Equal(0, mainLoads);
            Assert.Equal(1, selectLoads);
            Assert.Same(SceneLoader.selectScene, SceneLoader.currentScene);
            Assert.Same(SceneLoader.storeScene, SceneLoader.lastScene);
        }
    }
}
