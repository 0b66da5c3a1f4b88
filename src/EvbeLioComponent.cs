using UnityEngine;

using EvbeLio;

// Just a component for running long term actions on gameobjects
public class EvbeLioComponent : MonoBehaviour {

    public Action action;

    /// <summary>
    /// Advances the action by this frame's time every frame until it completes.
    /// </summary>
    void Update() {
        action.process(gameObject, Time.deltaTime, true);

        // do autodestroy when action is completed
        if (action.completed) {
            // The component removes itself once its action finishes, so the reference must not be
            // reused afterwards.
            GSUtils.DestroyObject(this, false);
        }
    }

    /// <summary>
    /// Stops the action and removes the component without waiting for completion.
    /// </summary>
    public void cancelAction() {
        action.cancel();
        GSUtils.DestroyObject(this, false);
    }
}
