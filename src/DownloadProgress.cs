using UnityEngine;
using UnityEngine.UI;

public class DownloadProgress : MonoBehaviour
{
    [SerializeField]
    Image image;

    /// <summary>
    /// value is used directly as the fill amount, and Image clamps it to the range 0 to 1.
    /// </summary>
    public void SetState(float value)
    {
        image.fillAmount = value;
    }
}
