/*
 * Button that flips a kept pressed state on each release over itself, shows the pressed sprite
 * while held or toggled on, and reports each such release to its click handlers.
 */
using UnityEngine;

[AddComponentMenu("[GS]/[GS] GSSwitchButton")]
[RequireComponent(typeof(GSTouchPerformer))]
public class GSSwitchButton : GSButton {
    private bool isPressedState = false;

    public bool IsPressedState {
        get { return isPressedState; }
    }

    public override void refreshPressed() {
        _initialize();
        // Only the sprite reflects the toggled state; the colour follows the live _pressed flag
        // alone.
        sprite.spriteId = disabledSpriteActive && !_isEnabled ? disabledSpriteId :
                          pressedSpriteActive && (_pressed || isPressedState) ? pressedSpriteId : spriteIdUnpressed;

        sprite.color = disabledColorActive && !_isEnabled ? disabledColor : 
                       pressedColorActive && _pressed ? pressedColor : Color.white;
    }

    public override void touchEnded(GSTouchPerformer touchPerformer, GSTouch touch, bool isRayCast) {
        pressed = false;
        if (isRayCast) {
            isPressedState = !isPressedState;
            foreach (IHandler handler in _ehandlers) {
                handler.buttonClick(this);
            }
        }
    }

    /// <summary>
    /// Sets the state and redraws without notifying any handler.
    /// </summary>
    public void SetState(bool isNewPressedState) {
        isPressedState = isNewPressedState;
        refreshPressed();
    }
}
