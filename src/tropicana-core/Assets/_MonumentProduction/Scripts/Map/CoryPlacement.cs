/*
 * Exposes an inspector-assigned container transform to other code through a read-only property.
 */
using UnityEngine;

public class CoryPlacement : MonoBehaviour
{
    [SerializeField] private Transform _coryContainer;
    
    public Transform coryContainer
    {
        get { return _coryContainer; }
    }
}
