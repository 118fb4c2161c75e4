using UnityEngine;

/// <summary>
/// A place on the map where the liquor ad camera crew can stand.
/// </summary>
public interface ICameraCrewParent
{
    Transform transform { get; }

    bool IsAvailableForCameraCrew();
    void AssignCameraCrew(LiquorAdCameraCrew cameraCrew);
    void RemoveCameraCrew();
}
