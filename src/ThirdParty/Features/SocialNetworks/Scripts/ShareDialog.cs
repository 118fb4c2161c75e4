/*
 * Opens the share dialog through the screen manager, sets its text to the given string and returns
 * it. Pressing share only closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.ThirdParty.TaskManager;

public class ShareDialog : DialogBase
{
    public Text Text;

    public static ShareDialog Show(string text)
    {
        ShareDialog shareDialog = ScreenManager.instance.ShowDialogSync<ShareDialog> ("ShareDialog", true, false);
        shareDialog.Text.text = text;
        return shareDialog;
    }

    private void SetData(string text)
    {
        Text.text = text;
    }

    public void OnSharePressedHandler ()
    {
        Close ();
    }
}
