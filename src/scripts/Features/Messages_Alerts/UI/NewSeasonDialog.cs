/*
 * Shows the new-season screen over a black overlay. Awake hides every group. Show stores the
 * season and goes straight to the new-season group, which shows the season's name and description,
 * plays a title stinger unless the intro sequence is running, and reveals the go button after one
 * second. On close the overlay stays up only when the current season has an intro sequence.
 */
using System.Collections;
using UnityEngine;
using SoltaVex;

public class NewSeasonDialog : DialogBase
{
	[SerializeField]
    [Header("Next Season")]
	GameObject _nextSeasonGroup = null;
	[SerializeField] GameObject _nextSeasonBusinessItemPrefab = null;
	[SerializeField] Transform _nextSeasonBusinessListContainer = null;

    [SerializeField]
    [Header("One Time Offer")]
	GameObject _offerGroup = null;

    [SerializeField]
    [Header("New Season")]
	GameObject _newSeasonGroup = null;
	[SerializeField] TMPro.TextMeshProUGUI _newSeasonTitleText = null;
	[SerializeField] TMPro.TextMeshProUGUI _newSeasonContentText = null;

	[SerializeField] GameObject _goButton = null;

	private SeasonData _seasonData;
	
	private void Awake()
	{
		// Ensure no groups are active to start
		_nextSeasonGroup.SetActive(false);
		_offerGroup.SetActive(false);
		_newSeasonGroup.SetActive(false);
	}

	public void Show(SeasonData seasonData)
    {
		// Must be set before the handler below runs, because it reads the name and description
		// from this.
		_seasonData = seasonData;

		HandleOfferOkButtonPressed();

		ScreenManager.instance.ShowOverlay(Color.black);
		ScreenManager.instance.keepOverlayActive = true;
	}

	#region Event Handlers
	protected override void OnClosed(DialogBase dialog)
	{
		_seasonData = null;

		ScreenManager.instance.ShowOverlay(Color.black, 1f);
		ScreenManager.instance.keepOverlayActive = true;

		// keepOverlayActive is set to true just above and is turned off again only when the
		// current season has no intro plot point sequence.
		if(SeasonService.instance.currentSeasonData.introPlotPointSequenceData == null)
		{
			ScreenManager.instance.keepOverlayActive = false;
		}

		base.OnClosed(dialog);
	}

	public void HandleNextSeasonOkButtonPressed()
	{
		_nextSeasonGroup.SetActive(false);
		_offerGroup.SetActive(true);
	}

	public void HandleOfferOkButtonPressed()
	{
		_offerGroup.SetActive(false);
		_newSeasonGroup.SetActive(true);
		_goButton.SetActive(false);

		_newSeasonTitleText.text = _seasonData.displayName;
		_newSeasonContentText.text = _seasonData.description;

		if (!(BaseGameController.instance as GameController).introSequenceActive)
		{
			Singleton<AudioController>.instance.PlayStinger(Singleton<DataManager>.instance.audioConfigurationData.seasonTitleStinger.asset);
		}

		StartCoroutine(ShowGoButton());
	}

	private IEnumerator ShowGoButton()
	{
		yield return new WaitForSeconds(1f);

		_goButton.SetActive(true);
	}
	#endregion
}
