/*
 * Keeps the star row for RateGameDialog and turns a star tap into a rating. Setup must run first,
 * so that the rating starts at -1 and the parent dialog is known.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateGameStars : MonoBehaviour {
	[SerializeField]
	GameObject[] 	_starImages;

	int 			_currentRating;

	RateGameDialog		_parentDialog;

	public int currentRating { get { return _currentRating; } }

	public void Setup(RateGameDialog parentDialog) {
		_parentDialog = parentDialog;
		_currentRating = -1;
		DisableAllStars ();
	}

	public void CleanUp() {
	}

	public void OnRateStarPressed(GameObject rateStarPressed) {
		int i;
		bool activeStar;

		activeStar = true;

		// Stars up to and including the pressed one become active and the rest inactive. With five
		// stars, pressing the third (index 2) lights three and sets the rating to 3.
		for (i=0; i<_starImages.Length; i++) {
			GameObject starObject = _starImages[i];
			if(activeStar)
			{
				starObject.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageActive.asset;		
			}
			else
			{
				starObject.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageInactive.asset;
			}
			if (starObject == rateStarPressed) {
				activeStar = false;
				_currentRating = i+1;
			}
		}

		_parentDialog.OnRateStarPressed ();
	}

	void DisableAllStars() {
		foreach (GameObject star in _starImages) {
			star.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageInactive.asset;		
		}
	}
	
}
