/*
 * On start, sets the label to localized tap-to-continue text and moves this RectTransform's X to
 * the converted root offset, keeping Y.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoordAdapter : MonoBehaviour {
	[SerializeField]
	private Text lblTapToPlay;

    private void Start() {
        lblTapToPlay.text = SharedData.GetLocalizedString(LocalizationKeys.GameResultTapToContinue);
        RectTransform rTransform = GetComponent<RectTransform>();
        rTransform.anchoredPosition = new Vector2(tk2dUIHelper.ToUGuiXCoord(GbParams.rootElementInitialOffset.x), rTransform.anchoredPosition.y);
    }
}
