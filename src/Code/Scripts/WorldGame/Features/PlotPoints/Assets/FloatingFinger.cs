/*
 * Shows an animated pointing finger next to a UI target. GetOrCreateFloatingFinger instantiates it
 * from the configured asset and caches it in PlotPointDialog.floatingFinger. Setup places it under
 * the target container and picks its animation. While a dim overlay exists, the finger moves to
 * the HUD effects container and a coroutine keeps it at its offset from the container.
 */
using UnityEngine;
using SoltaVex.Core;
using System.Collections;
using System.Collections.Generic;

public class FloatingFinger : MonoBehaviour
{
	#region Members
	Coroutine _trackParentContainerSequence = null;
	Transform _parentContainer = null;
	#endregion Members

	#region Init
	public static FloatingFinger GetOrCreateFloatingFinger()
	{
		if (PlotPointDialog.floatingFinger == null)
		{
            
            GameObject dimObjectPrefab = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.floatingFingerAssetReference.asset;
            // Instantiated without a parent; Setup gives it one.
            GameObject dimObject = GameObject.Instantiate(dimObjectPrefab, new Vector2(0, 0), Quaternion.identity);
			PlotPointDialog.floatingFinger = dimObject;
		}
		return PlotPointDialog.floatingFinger.GetComponent<FloatingFinger>();
	}

	public void Setup(Transform parentContainer, Vector3 localPosition, FloatingFingerState fingerState, bool flip)
	{
		if (_trackParentContainerSequence != null)
		{
			StopCoroutine(_trackParentContainerSequence);
			_trackParentContainerSequence = null;
		}
		
		_parentContainer = parentContainer;
		
		transform.SetParent(_parentContainer, false);
		transform.localPosition = localPosition;

		// Flipping negates the current x scale, so two flipped Setup calls in a row cancel out: 1
		// becomes -1, then 1 again.
		if (flip)
			{
				Vector3 scale = transform.localScale;
				scale.x *= -1;
				transform.localScale = scale;
			}

		if (PlotPointDialog.dimScreen != null)
		{
			// Keeps the world position while moving to the effects container, then follows the
			// original container from there.
			transform.SetParent(HudManager.instance.effectsContainer, true);
			TrackParentContainer();
		}

		Animator anim = gameObject.GetComponentInChildren<Animator>();
		if (anim != null)
		{
			switch(fingerState)
			{
				case FloatingFingerState.NormalTap:
					anim.SetTrigger("Normal Tap");	
					break;
				case FloatingFingerState.FastTap:
					anim.SetTrigger("Fast Tap");
					break;
				case FloatingFingerState.Swipe:
					anim.SetTrigger("Swipe");					
					break;
			}
		}
	}
	#endregion Init
	
	#region Destroy
	void OnDestroy()
	{
		if (_trackParentContainerSequence != null)
		{
			StopCoroutine(_trackParentContainerSequence);
			_trackParentContainerSequence = null;
		}

		_parentContainer = null;
	}
	#endregion Destroy

	#region TrackParentContainer
	void TrackParentContainer()
	{
		_trackParentContainerSequence = StartCoroutine(TrackParentContainerSequence());
	}

	IEnumerator TrackParentContainerSequence()
	{
		// The offset is taken once; the loop runs until Setup or OnDestroy stops it.
		Vector3 diff = transform.position - _parentContainer.position;

		while (true)
		{
			transform.position = _parentContainer.position + diff;
			yield return null;
		}
	}
	#endregion TrackParentContainer	
}
