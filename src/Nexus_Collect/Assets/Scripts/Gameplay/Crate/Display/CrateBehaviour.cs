/*
 * Animator state hook that notifies the Crate on the animator's object when a TrunkOpening state
 * exits.
 */
using UnityEngine;

public class CrateBehaviour : StateMachineBehaviour
{
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(null != animator.GetComponent<Crate>() && stateInfo.IsName("TrunkOpening"))
		{
			animator.GetComponent<Crate>().HandleOpenAnimationComplete();
		}
	}
}
