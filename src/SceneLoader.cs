/*
 * Runs scene changes behind a loading animation. LoadScene stores the target and opens the
 * animation, and when the opening finishes the stored scene is loaded. A caller must then call
 * ManualFinishSceneLoading to start the closing animation. Once closing finishes, IsAnimating is
 * cleared and SceneLoaded is raised with a null sender. The static lastScene and currentScene
 * fields track the previous and current scene, and both start at the main scene.
 */
using Assets.Scripts.UI;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {
    [SerializeField]
    private LoadingAnimation loadingAnimation;

    public event EventHandler SceneLoaded;
    public bool IsAnimating { get; private set; }
    private GameScene sceneToLoad;

    public static readonly GameScene selectScene = new GameScene("Select");
    public static readonly GameScene mainScene = new GameScene("Main");
    public static readonly GameScene storeScene = new GameScene("Store");
    public static readonly GameScene gameScene = new GameScene("Game");

    public static GameScene lastScene = mainScene;
    public static GameScene currentScene = mainScene;

    private void Awake() {
        // Starts as true because the loader is treated as animating until its first closing
        // animation finishes.
        IsAnimating = true;
        loadingAnimation.OnCloseAnimationFinished += (object sender, EventArgs args) => {
            IsAnimating = false;
            if (SceneLoaded != null) {
                SceneLoaded(null, EventArgs.Empty);
            }
        };
        // One handler for the loader's lifetime: the open animation finishing loads the scene
        // requested last.
        loadingAnimation.OnOpenAnimationFinished += (object sender, EventArgs args) => {
            LoadSceneImmidietly(sceneToLoad);
        };
    }

    /// <summary>
    /// A second call before the opening finishes replaces the stored target, so only the last
    /// requested scene loads.
    /// </summary>
    public void LoadScene(GameScene scene) {
        IsAnimating = true;
        sceneToLoad = scene;
        loadingAnimation.Open();
    }

    /// <summary>
    /// Updates the static scene history only after asking Unity to load, so lastScene holds the
    /// scene being left.
    /// </summary>
    public void LoadSceneImmidietly(GameScene scene) {
        SceneManager.LoadScene(scene.sceneName);

        lastScene = currentScene;
        currentScene = scene;
    }

    public void ManualFinishSceneLoading() {
        loadingAnimation.Close();
    }
}

public class GameScene {
    public readonly string sceneName;

    public GameScene(string sceneName) {
        this.sceneName = sceneName;
    }
}
