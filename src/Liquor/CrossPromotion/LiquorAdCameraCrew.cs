/*
 * Component on each camera-crew prefab instance: Initialize links it to its controller and caches
 * its RectTransform, presses play a sound and defer to the controller, and destruction reports
 * back so stale references get cleared.
 */
using SoltaVex;
using UnityEngine;

public class LiquorAdCameraCrew : MonoBehaviour
{
  private LiquorAdController _controller;
  private RectTransform _rectTransform;

  public RectTransform rectTransform {get {return _rectTransform;}}

  public void Initialize(LiquorAdController controller)
  {
    _controller = controller;
    _rectTransform = GetComponent<RectTransform>();
  }

  public void OnCameraCrewPressed()
  {
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.tvCrew.asset, 1f);
    _controller.OnCameraCrewPressed();
  }

  private void OnDestroy()
  {
    _controller.OnCameraCrewDestroyed(this);
  }
}
