using UnityEngine;

/// <summary>
/// An object that the tutorial dim screen can lift above the dim by showing a duplicate in its place.
/// </summary>
public interface IDuplicatable
{
    bool IsReadyToDuplicate();
    GameObject CreateVisualDuplicate();
}
