/*
 * A test harness. After a random wait of 0 to 9 frames, Test asks sharedData for a server-events
 * content handle. Update then polls ContentState with that handle every frame until it reports
 * completion. It clears the handle so polling stops, and wraps any returned data pointer in a
 * LORRONEXJson. Awake initializes Processor.shared first.
 */
using UnityEngine;
using JalteVio;
using System.Collections;

public class TestScript : MonoBehaviour
{
	public Transform tr;

	public LORRONEXThreadedSprite image;

	[SerializeField] private SharedData sharedData;
	System.IntPtr eventLoadObj;
	void TestMethod()
	{
	}

	void Awake()
	{
		Processor.initializeShared();
	}

	void Start()
	{
		StartCoroutine(Test());
	}

	IEnumerator Test()
	{
		int t = UnityEngine.Random.Range(0, 10);
		for(int i = 0; i < t; i++)
		yield return 0;

			eventLoadObj = sharedData.ContentLoadServerEvents();
		
		Debug.Log("event PTR: " + eventLoadObj.ToString() + " id: " + gameObject.GetInstanceID());
	}

	void Update()
	{
		if (eventLoadObj != System.IntPtr.Zero)
		{
			Debug.Log("event UPD PTR: " + eventLoadObj.ToString() + " id: " + gameObject.GetInstanceID());
			System.IntPtr dataPtr = System.IntPtr.Zero;
			int status = 0;
			if (sharedData.ContentState(eventLoadObj, ref dataPtr, ref status))
			{
				// Cleared before the data is read, so later frames skip polling.
				eventLoadObj = System.IntPtr.Zero;
				Debug.Log("***************event zero PTR  id: " + gameObject.GetInstanceID());
				if (dataPtr != System.IntPtr.Zero)
				{
					LORRONEXJson answer = new LORRONEXJson(dataPtr);
					Debug.Log("##################event id: " + gameObject.GetInstanceID());
				}
			}
		}
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(100, 100, 100, 100), ""))
		{
			TestMethod();
		}
	}
}
