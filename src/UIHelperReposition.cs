/*
 * Lines this object up horizontally with content's second child when content has more than two
 * children, keeping its own vertical position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHelperReposition : MonoBehaviour
{
    public GameObject content;

    void Start()
    {
        if (content.transform.childCount > 2)
        {
            RectTransform leftButton = (RectTransform)content.transform.GetChild(1);
            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(leftButton.anchoredPosition.x, rectTransform.anchoredPosition.y);
        }
    }
}
