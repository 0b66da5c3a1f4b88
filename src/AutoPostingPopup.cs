using UnityEngine;
using UnityEngine.UI;

public class AutoPostingPopup : MonoBehaviour
{
    [SerializeField]
    private Toggle facebookToggle;

    [SerializeField]
    private Toggle galaryToggle;

    /// <summary>
    /// The toggles are reset each time the popup is shown.
    /// </summary>
    void OnEnable()
    {
        UpdatePostingSettings();
    }

    void UpdatePostingSettings()
    {
        facebookToggle.isOn = Random.Range(0, 3) > 1;
        galaryToggle.isOn = Random.Range(0, 3) > 1;
    }

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
