/*
 * On each enable, restarts the Animator in the configured state on layer 0 at the serialized
 * normalized-time offset; turnOff deactivates the separately assigned object.
 */
using UnityEngine;

public class BusinessAnimation : MonoBehaviour
{
    [SerializeField] private GameObject _animationObject;
    [SerializeField] private string _stateName;
    [SerializeField] private Animator _animator;
    [SerializeField] private float _offset;

    private void OnEnable()
    {
        SetOffset();
    }

    void SetOffset()
    {
        _animator.Play(_stateName, 0, _offset);
    }

    public void turnOff()
    {
        _animationObject.gameObject.SetActive(false);
    }
}
