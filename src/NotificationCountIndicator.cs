using UnityEngine;
using UnityEngine.UI;

public class NotificationCountIndicator : MonoBehaviour
{
    [SerializeField]
    Text text;

    /// <summary>
    /// The count is shown as plain text, with no upper limit or abbreviation.
    /// </summary>
    public void SetCount(int count)
    {
        text.text = count.ToString();
    }
}
