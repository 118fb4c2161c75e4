/*
 * Holds a bundle reference as three strings filled in by Unity serialization, and exposes the
 * bundle name and path read-only; nothing in this class writes them.
 */
using System;
using UnityEngine;

[Serializable]
public class BundleReference
{
    #region Fields

    [SerializeField] private string _guid = null;
    [SerializeField] private string _bundle = null;
    [SerializeField] private string _bundlePath = null;

    #endregion

    #region Public Properties

    public string bundle
    {
        get
        {
            return _bundle;
        }
    }

    public string bundlePath
    {
        get
        {
            return _bundlePath;
        }
    }

    #endregion
}
