/*
 * A map-side ICameraCrewParent that always accepts a camera crew. It moves the crew under itself,
 * keeping local transform values, and tracks only whether one is assigned. RemoveCameraCrew clears
 * that flag without moving or destroying the crew.
 */
using UnityEngine;

public class MapCameraCrewParent : MonoBehaviour, ICameraCrewParent
{
  private bool _isCameraCrewAssigned;

  Transform ICameraCrewParent.transform {get {return transform;}}

  public bool IsAvailableForCameraCrew()
  {
    return true;
  }

  public bool IsCameraCrewAssigned()
  {
    return _isCameraCrewAssigned;
  }

  public void AssignCameraCrew(LiquorAdCameraCrew cameraCrew)
  {
    cameraCrew.transform.SetParent(transform, false);
    _isCameraCrewAssigned = true;
  }

  public void RemoveCameraCrew()
  {
    _isCameraCrewAssigned = false;
  }
} 
