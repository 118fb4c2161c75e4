/*
 * Animator state behaviour that tells the animator's ItemPresentation its animation has finished
 * whenever the state exits.
 */
using UnityEngine;

public class NewUnlockBehavior : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<ItemPresentation>().HandleAnimationComplete();
    }
}
