using System;
using UnityEngine;

/// <summary>
/// Generic unlock icon data that can be shared across different felds. A class to hold an icon along with a description
/// of what it represents or why it was awarded.
/// </summary>
[Serializable]
public class UnlockIconData
{
    /// <summary>
    /// A plain serializable class, so Unity stores it inline in its owner.
    /// </summary>
    public Sprite icon;
    public string text;
}
