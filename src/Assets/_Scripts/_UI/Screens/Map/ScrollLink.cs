/*
 * Copies a linked object's world position onto this object every frame so it follows that object.
 * ForceUpdate applies the copy at once; with no linked object set, nothing moves.
 */
using UnityEngine;

public class ScrollLink : MonoBehaviour
{
    private GameObject _linkedObject;

    public void SetLinkedObject(GameObject baseObject)
    {
        _linkedObject = baseObject;
    }

    public void ForceUpdate()
    {
        Update();
    }

    void Update()
    {
        if (null != _linkedObject)
        {
            gameObject.transform.position = _linkedObject.transform.position;
        }
    }
}
