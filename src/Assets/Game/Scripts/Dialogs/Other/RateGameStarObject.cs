/*
 * Passes a star tap, with this star's GameObject, to its star container if one is assigned.
 */
using UnityEngine;

public class RateGameStarObject : MonoBehaviour {
	[SerializeField]
	RateGameStars 	_starContainer;
		
	public void Setup() {
	}

	public void CleanUp() {
	}

	public void OnRateStarPressed() {
		if (null != _starContainer) {
			_starContainer.OnRateStarPressed(gameObject);
		}
	}
	
}
