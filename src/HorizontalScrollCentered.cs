using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder behaviour with no logic.
/// </summary>
public class HorizontalScrollCentered : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
