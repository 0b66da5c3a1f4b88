/*
 * Shows a touch overlay for the help dialog that opened it; closing the overlay hides it and
 * closes that dialog, which opens any queued one.
 */
using UnityEngine;

public class HelpTouchAssistant : MonoBehaviour 
{
    private HelpDialog activeDialog = null;

    public void Open(HelpDialog dialog)
    {
        Debug.Log("TA open " + dialog.index.ToString());
        activeDialog = dialog;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        Debug.Log("TA close ");
        gameObject.SetActive(false);

        if(activeDialog != null)
            activeDialog.Close();
    }
}
