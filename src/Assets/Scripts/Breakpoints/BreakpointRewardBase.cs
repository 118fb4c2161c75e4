/*
 * Base for breakpoint reward widgets. Setup fixes the order: it caches the Animator, binds the
 * sequence and registers this reward with it, then calls CreateTrigger and OnSetup. OnDestroy
 * cancels any pending trigger and stops the stored coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public abstract class BreakpointRewardBase : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI _amountText;
    [SerializeField] protected float _actionDelay = 1f;
    [SerializeField] protected float _moveDuration = 1f;

    protected TimerService.TimerEventRequest _eventTrigger = null;
    protected Coroutine _moveCoroutine = null;
    protected BreakpointSequenceData _sequence;
    protected Animator _animator;
    protected Vector2 _moveTowardsPosition;

    protected virtual void OnDestroy()
    {
        InterruptSequence();
    }

    public void Setup(BreakpointSequenceData sequence)
    {
        // The Animator and the sequence are set before the subclass hooks run, because those hooks
        // read them.
        _animator = GetComponent<Animator>();
        _sequence = sequence;
        _sequence.AddReward(this);
        CreateTrigger(sequence);
        OnSetup(sequence);
    }

    public void InterruptSequence()
    {
        // The timer service is checked as well, so cancelling is skipped when no service instance
        // exists.
        if (_eventTrigger != null && TimerService.instance != null)
        {
            TimerService.instance.CancelTrigger(ref _eventTrigger);
        }

        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
        }

        // Both handles are cleared, so a second call, such as the one OnDestroy makes, does
        // nothing.
        _eventTrigger = null;
        _moveCoroutine = null;
    }

    protected abstract void CreateTrigger(BreakpointSequenceData sequence);

    protected abstract void OnSetup(BreakpointSequenceData sequence);

    protected abstract void OnTriggerComplete();

    protected abstract IEnumerator Move();
}
