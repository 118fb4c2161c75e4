/*
 * Animator state hook that, on entering its state, tells a CrateDialog on the animator's object
 * that its animation is complete. It only falls back to a FinaleCrateDialog when no CrateDialog is
 * present.
 */
using UnityEngine;

public class CrateDialogBehaviour : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (null != animator.GetComponent<CrateDialog>())
        {
            animator.GetComponent<CrateDialog>().HandleAnimationComplete();
        }
        else if (null != animator.GetComponent<FinaleCrateDialog>())
        {
            animator.GetComponent<FinaleCrateDialog>().HandleAnimationComplete();
        }
	}
}
