/*
 * Opens and closes the in-progress panel by moving it between its starting anchored position and
 * closedPosition. On open it records the view change and logs the screen event, then reloads the
 * grid. On close it releases the grid tiles before moving the panel away. Start must run before
 * Open or Close, because it caches the RectTransform and the starting position.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressSelectPack : MonoBehaviour {

	/// <summary>
	/// The position the panel is moved to on close; it is public, so it can be set per instance.
	/// </summary>
	public Vector2 closedPosition = new Vector2(-2000, 0);
	[SerializeField]
	private ProgressGridController progressGridController;
	private Vector2 initPosition;
	private RectTransform rectTransform;

	[SerializeField]
	Text lblEmptyProgress;

	void Awake() {
	}

	void Start() {
		rectTransform = GetComponent<RectTransform>();
		// Caches the position from the scene layout so Open can put the panel back there.
		initPosition = rectTransform.anchoredPosition;
		SetLocalizedTexts();
	}

	public void Open() {
		EventManager.ViewChanged("InProgress");
		Advt.Intance.LogAnalyticEvent(EventNames.Screen_InProgress_Opened,
			EventParameterNames.Source, EventManager.lastView
		);
		rectTransform.anchoredPosition = initPosition;
		progressGridController.FetchData();
	}
	public void Close() {
		progressGridController.ClearProgressData();
		rectTransform.anchoredPosition = closedPosition;
	}

	void Update() {
	}

	/// <summary>
	/// Reloads the grid without moving the panel or logging a view change.
	/// </summary>
	public void UpdateProgressData() {
		progressGridController.FetchData();
	}

	public void SetLocalizedTexts() {
		lblEmptyProgress.text = SharedData.GetLocalizedString(LocalizationKeys.InProgressEmptyProgress);
	}

}
