/*
 * Runs queued callbacks one at a time. Each callback receives a completion action, and the next
 * callback starts only after that action is called. An idle coroutine polls each frame until
 * something is queued; StartNextSequence then waits while delaySequence is set, dequeues the front
 * entry and invokes it. Initialize must be called to start the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void SequenceStartCallback(Action onSequenceEnd);

public class SequenceService : ServiceBase
{
	private static SequenceService _instance;
    public static SequenceService instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<SequenceService>();
            }

            return _instance;
        }
    }

	private List<SequenceStartCallback> _sequenceQueue = new List<SequenceStartCallback>();
	private SequenceStartCallback _currentSequence = null;
	
	public bool isSequenceActive
	{
		// True while a callback is running or waiting in the queue.
		get { return _currentSequence != null || _sequenceQueue.Count > 0; }
	}

	public override void Initialize()
	{
		StartCoroutine( EmptySequenceCoroutine() );
	}

	protected override void OnDestroy()
	{
		_sequenceQueue.Clear();
		_currentSequence = null;
	}
	
	public void QueueSequence(SequenceStartCallback onSequenceStart)
	{
		_sequenceQueue.Add( onSequenceStart );
	}

	public void QueueSequenceAtFront(SequenceStartCallback onSequenceStart)
	{
		// Goes ahead of waiting entries but does not interrupt the running one.
		_sequenceQueue.Insert( 0, onSequenceStart );
	}

	private bool _delaySequence = false;
	public bool delaySequence
	{
		get{ return _delaySequence; }
		set{ _delaySequence = value; }
	}

	private IEnumerator StartNextSequence()
	{
		// Keeping delaySequence true pauses before the next entry is dequeued, and entries can
		// still be queued during the pause.
		while(_delaySequence)
		{
			yield return null;
		}

		_currentSequence = _sequenceQueue[0];
		_sequenceQueue.RemoveAt(0);
		_currentSequence(OnSequenceComplete);
	}

	private void OnSequenceComplete()
	{
		// A destroyed Unity object compares equal to null, so a completion arriving after
		// destruction is ignored.
		if(this == null || this.Equals(null))
		{
			return;
		}

		_currentSequence = null;
		if(_sequenceQueue.Count > 0)
		{
			StartCoroutine( StartNextSequence() );            
		}
		else
		{
			StartCoroutine( EmptySequenceCoroutine() );
		}
	}

	private IEnumerator EmptySequenceCoroutine()
	{
		while(_currentSequence == null && _sequenceQueue.Count == 0)
		{
			yield return null;
		}
		StartCoroutine( StartNextSequence() );
	}
}
