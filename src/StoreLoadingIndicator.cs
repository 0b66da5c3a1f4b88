/*
 * Each time the indicator is enabled, its localized long-load message starts hidden and appears
 * after five seconds; deactivating the object stops the coroutine, so re-enabling restarts the
 * wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StoreLoadingIndicator : MonoBehaviour
{
	[SerializeField]
	private Text loadingText;

	void Start()
	{
		loadingText.text = SharedData.GetLocalizedString(LocalizationKeys.LoadTimeoutToAlternative);
	}

	void OnEnable()
	{
		loadingText.gameObject.SetActive(false);
		StartCoroutine(LongLoadMessage());
	}

	IEnumerator LongLoadMessage()
	{
		yield return new WaitForSeconds(5.0f);
		loadingText.gameObject.SetActive(true);
	}

    // Update is called once per frame
    void Update()
    {
        
    }
}
