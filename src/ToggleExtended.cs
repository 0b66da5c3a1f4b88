using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Reports the toggle's isOn state on each pointer click.
/// </summary>
public class ToggleExtended : MonoBehaviour, IPointerClickHandler
{
    private Toggle toggle;

    [SerializeField]
    private ToggleExtEvent onClick = new ToggleExtEvent();

    public ToggleExtEvent OnClick
    {
        get { return onClick; }
        set { onClick = value; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // No ordering is guaranteed against Toggle's own click handler on the same object, so the
        // reported value may come from before or after the flip.
        onClick.Invoke(IsActive);
    }

    public bool IsActive
    {
        // The Toggle is looked up lazily, so IsActive works even before Awake has run.
        get
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }
            return toggle.isOn;
        }
        set
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }
            toggle.isOn = value;
        }
    }

    [Serializable]
    public class ToggleExtEvent : UnityEngine.Events.UnityEvent<bool>
    {

    }
}
