/*
 * Moves a transform under a new parent and puts it back when the helper component on that parent
 * is destroyed, including after nested moves. A static map keeps the latest helper for each
 * target, so only that helper restores it.
 */
using System.Collections.Generic;

using SoltaVex.Services.Debugging;

using UnityEngine;

public class ParentTransferHelper : MonoBehaviour
{
    private Transform  _target;
    private Transform _oldParent;
    private Transform _reparentedTo;
    private int       _oldSiblingIndex;

    private static Dictionary<Transform, ParentTransferHelper> _ownership;

    public Transform target { get { return _target; } }

    /// <summary>
    /// The helper lives on the new parent, so destroying that parent or the component triggers the
    /// restore; the old parent and sibling index are saved before SetParent changes them.
    /// </summary>
    public static ParentTransferHelper Transfer(Transform target, Transform newParent)
    {
        ParentTransferHelper transferHelper = newParent.gameObject.AddComponent<ParentTransferHelper>();
                             transferHelper._target = target;
                             transferHelper._oldParent = target.parent;
                             transferHelper._oldSiblingIndex = target.GetSiblingIndex();

                             target.SetParent(newParent, false);

                             transferHelper._reparentedTo = newParent;
                             _ownership = _ownership ?? new Dictionary<Transform, ParentTransferHelper>();
                             _ownership[target] = transferHelper;

        return transferHelper;
    }

    void OnDestroy()
    {
        // Equals(null) also catches an old parent that Unity has destroyed but that is not a null
        // reference.
        if (_ownership[target] == this && _oldParent != null && !_oldParent.Equals(null))
        {
            _target.SetParent(_oldParent, false);
            _target.SetSiblingIndex(_oldSiblingIndex);
            _ownership[target] = null;
        }
        else if (_ownership[target] != this && _ownership[target] != null && _ownership[target]._oldParent == _reparentedTo)
        {
            _ownership[target]._oldParent = _oldParent;
            _ownership[target]._oldSiblingIndex = _oldSiblingIndex;
        }
    }
}
