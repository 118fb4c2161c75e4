/*
 * Shows a tutorial message that can't be dismissed right away. Initialize sets the three texts,
 * hides the OK button, disables the overlay button and schedules a TimerService trigger
 * buttonDelay seconds ahead. When the trigger fires, both buttons are enabled again, and until
 * then the back key does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FTUEDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title = null;
    [SerializeField]
    private TextMeshProUGUI _content = null;
    [SerializeField]
    private Button _okButton = null;
    [SerializeField]
    private Button _overlayButton = null;
    [SerializeField]
    private TextMeshProUGUI _okButtonText = null;
    
    public void Initialize(string title, string content, string okButtonText, float buttonDelay)
    {
        this._title.text = title;
        this._content.text = content;
        this._okButtonText.text = okButtonText;
        this._okButton.gameObject.SetActive(false);
        this._overlayButton.interactable = false;
        // The trigger id combines a prefix with the title, so each tutorial message gets its own
        // label in TimerService.
        TimerService.instance.CreateTrigger
        (
            TimerService.instance.now,
            TimerService.instance.now.AddSeconds(buttonDelay),
            this.OnButtonTriggerComplete,
            false
        ).id = "FTUE: " + title;

        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
    }

    protected override void HandleBackButtonPressed()
    {
        // The OK button's activeSelf serves as the "delay elapsed" flag, because only
        // OnButtonTriggerComplete turns it on.
        if (_okButton.gameObject.activeSelf)
        {
            this.HandleCloseButtonPress();
        }
    }

    private void OnButtonTriggerComplete()
    {
        // The trigger can fire after the dialog has been destroyed. Unity's overloaded null
        // comparison then reports the destroyed buttons as null, and the update is skipped.
        if (null != this._okButton && null != this._overlayButton)
        {
            this._okButton.gameObject.SetActive(true);
            this._overlayButton.interactable = true;
        }
    }
}
