/*
 * Lays out three buttons in a vertical column inside the area marked by the UL and LR transforms.
 * Start centers the group between the markers with its top at UL, gets a fitting scale and width
 * from CalculateButtonSize, scales each sprite in buttonSprites while keeping its z scale, and
 * spaces the preview, border and menu buttons with equal gaps. The two branches differ only in
 * that non-tablets hide the lock button.
 */
using UnityEngine;

public class ButtonGroupGameboard : MonoBehaviour
{
    public Transform UL;
    public Transform LR;
    public GSButton previewButton;
    public GSButton menuButton;
    public GSSwitchButton borderButton;
    public GSSwitchButton lockButton;
    public tk2dSprite[] buttonSprites;
    /// <summary>
    /// Button width at the sprites' starting scale; each size calculation starts again from this
    /// value.
    /// </summary>
    private int defaultButtonWidth = 65;
    private float buttonSizeRate = 0.9f;
    private float scale = 1f;
    private int buttonWidth = 65;

    void Start() {
        float height = UL.position.y - LR.position.y;
        float z = transform.position.z;

        transform.position = new Vector3(UL.position.x / 2.0f + LR.position.x / 2.0f, UL.position.y, z);

        if (GeneralSettings.IsTablet) {
            CalculateButtonSize(3);
            for (int i = 0; i < buttonSprites.Length; ++i) {
                buttonSprites[i].scale = new Vector3(scale, 
                                                     scale, 
                                                     buttonSprites[i].scale.z);
            }
                
            // There are four equal gaps, above, between and below the three buttons. For example,
            // height 300 and width 65 give an offset of 26.25, so the centers fall at -58.75, -150
            // and -241.25.
            float offset = (height - buttonWidth * 3) / 4.0f;

            previewButton.transform.localPosition = new Vector3(0, -offset - buttonWidth / 2f);
            borderButton.transform.localPosition = new Vector3(0, -offset * 2 - (buttonWidth * 3) / 2f);
            menuButton.transform.localPosition = new Vector3(0, -offset * 3 - buttonWidth / 2f - buttonWidth * 2);
        } else {
            CalculateButtonSize(3);
            for (int i = 0; i < buttonSprites.Length; ++i) {
                buttonSprites[i].scale = new Vector3(scale,
                                                     scale,
                                                     buttonSprites[i].scale.z);
            }

            // Only the tablet layout keeps the lock button.
            lockButton.gameObject.SetActive(false);

            float offset = (height - buttonWidth * 3) / 4.0f;

            previewButton.transform.localPosition = new Vector3(0, -offset - buttonWidth / 2f);
            borderButton.transform.localPosition = new Vector3(0, -offset * 2 - (buttonWidth * 3) / 2f);
            menuButton.transform.localPosition = new Vector3(0, -offset * 3 - buttonWidth / 2f - buttonWidth * 2);
        }
    }

    private void CalculateButtonSize(int btnCount) {
        // inicijalno postavljaj tako kako je inicijalno postavljeno na sceni
        buttonWidth = defaultButtonWidth;

        float w = (LR.position.x - UL.position.x) * buttonSizeRate;
        float h = UL.position.y - LR.position.y;

        // The button grows to fill 90% of the area width when that is wider than the default.
        // Scale is multiplied by the width ratio, so it builds on its current value.
        if (w > buttonWidth) {
            // inicijalnu scale poveca puta odnos nove i stare sirine
            scale *= w / buttonWidth;
            // novu sirinu postavi na vrednost nove sirine roditelja
            buttonWidth = (int)w;
        }

        // If three buttons, each padded by dividing by buttonSizeRate, are taller than the area,
        // the button shrinks to fit. For example, with h 200 and width 65, 216.7 > 200, so the new
        // width is 200 / 3 * 0.9 = 60 and scale is multiplied by 60/65.
        if (h - buttonWidth * btnCount / buttonSizeRate < 0) {
            // ako nema visine za temu sa buttonSizeRate-om, krece iznova jednom
            // novom sirinom. Scale je ista za sve ove iteracije
            float newButtonWidth = h / btnCount * buttonSizeRate;
            scale *= newButtonWidth / buttonWidth;
            buttonWidth = (int)newButtonWidth;
        }
    }

    void Update() { }
}
