/*
 * Popup with an extra cancel label; SetText writes all four labels directly, using an empty string
 * for null or empty input and skipping any label that isn't assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopup : Popup
{
    [SerializeField]
    public Text lblCancel;

    public void SetText(string title, string text, string confirm, string cancel)
    {
        if (this.title != null)
        {
            this.title.text = String.IsNullOrEmpty(title) ? String.Empty : title;
        }
        if (content != null)
        {
            content.text = String.IsNullOrEmpty(text) ? String.Empty : text;
        }
        if (lblConfirm != null)
        {
            lblConfirm.text = String.IsNullOrEmpty(confirm) ? String.Empty : confirm;
        }
        if (lblCancel != null)
        {
            lblCancel.text = String.IsNullOrEmpty(cancel) ? String.Empty : cancel;
        }
    }
}
