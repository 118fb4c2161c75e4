/*
 * Shows a link code with a live countdown. Initialize sets the code text and starts a coroutine
 * that redraws the minutes-and-seconds timer once a second. When the count reaches zero, the
 * coroutine raises onCodeExpired. Closing the dialog stops the coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LinkAnotherPlatformDialog : LinkDialogBase
{
	[SerializeField]
	private Text _code;
	[SerializeField]
	private Text _codeExpiresTitle;
	[SerializeField]
	private Text _codeExpiresTimer;
	[SerializeField]
	private Text _notes;
	
	public Action onCodeExpired;
	
	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkAnotherPlatformContent.GetLocalized();
		_codeExpiresTitle.text = UILocalizationSettings.main.linkAnotherPlatformCodeExpiresTitle.GetLocalized();
		_notes.text = UILocalizationSettings.main.linkAnotherPlatformNotes.GetLocalized();
	}

	public void Initialize(string code, double expiryTimeSeconds)
	{
		_code.text = code;
		StartCoroutine(ExpiryTimeSequence(expiryTimeSeconds));
	}

	protected override void OnClosed(DialogBase dialog)
	{
		// Stopping coroutines first means a closed dialog stops updating its timer and can no
		// longer raise onCodeExpired.
		StopAllCoroutines();
		base.OnClosed(dialog);
	}

	private IEnumerator ExpiryTimeSequence(double totalSeconds)
	{
		YieldInstruction interval = new WaitForSeconds(1.0f);
		TimeSpan expiryTimeSpan = TimeSpan.FromSeconds(totalSeconds);
		TimeSpan oneSecond = new TimeSpan(0, 0, 1);
		// The loop runs once per whole second left, rounding up. For 90 it shows 1:30 down to 0:01
		// and fires a second later. For 2.5 it runs three times, showing 0:02, 0:01 and 0:00.
		while (totalSeconds > 0)
		{
			_codeExpiresTimer.text = UILocalizationSettings.main.linkAnotherPlatformCodeExpiresTimer.FormatLocalized(expiryTimeSpan.Minutes, expiryTimeSpan.Seconds);
			expiryTimeSpan = expiryTimeSpan.Subtract(oneSecond);
			totalSeconds -= 1;
			yield return interval;
		}

		if (onCodeExpired != null)
		{
			onCodeExpired.Invoke();
		}
	}
}
