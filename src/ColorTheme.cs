/*
 * Tints every sprite in the serialized list with one theme color, from the stored theme index on
 * Start or from any index passed to ChangeColor.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorTheme : MonoBehaviour
{

    [SerializeField]
    private List<tk2dBaseSprite> coloredSprites = new List<tk2dBaseSprite>();

    void Start() {
        ChangeColor(GameboardSettings.ThemeColorIndex);
    }

    public void ChangeColor(int index) {
        Color color = GameboardSettings.SyncThemeColor(index);

        for (int i = 0; i < coloredSprites.Count; ++i) {
            coloredSprites[i].color = color;
        }
    }
}
