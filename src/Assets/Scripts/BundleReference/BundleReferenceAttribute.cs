/*
 * Marks a serialized field with a root and a bundle path that are fixed at construction; as a
 * PropertyAttribute it lets a matching property drawer recognise the field.
 */
using UnityEngine;

public class BundleReferenceAttribute : PropertyAttribute
{
    #region Fields

    private string _root = string.Empty;
    private string _bundlePath = string.Empty;

    #endregion

    #region Public Methods

    public BundleReferenceAttribute(string root = "", string bundlePath = "")
    {
        _root = root;
        _bundlePath = bundlePath;
    }

    #endregion

    #region Public Properties

    public string root { get { return _root; } }
    public string bundlePath { get { return _bundlePath; } }
    #endregion
}
