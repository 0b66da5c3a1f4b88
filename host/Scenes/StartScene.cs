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
            scene.Root<UnityEngine.EventSystems.EventSystem>();
            scene.Root<SharedData>();
            scene.Root<SceneLoader>();
            scene.Root<Assets.Scripts.UI.LoadingAnimation>();
            scene.Root<GDPRManager>();
            // The ads plug-in answers on "AdvtAndroidPlugin"; deep links and push on the processor's own object.
            scene.Root<AdvtAndroidPlugin>();
            GameProcessorObject processor = scene.Root<GameProcessorObject>();
            scene.Add<WELLATRODeepLink>(processor.gameObject);
            scene.Add<WELLATROPushNotifications>(processor.gameObject);
            scene.Root<StartScreen>();
            scene.Activate();
            // The choice popup dims its accept-selected button's own image while nothing is chosen.
            var acceptSelected = GameObject.Find("GDPRManager/ConsentChoicePopup/BtnAcceptSelected").GetComponent<UnityEngine.UI.Button>();
            acceptSelected.targetGraphic = acceptSelected.gameObject.AddComponent<UnityEngine.UI.Image>();
        }
    }
}
