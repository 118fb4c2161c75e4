/*
 * On each exit from an animator state it is attached to, notifies a PrizeSparkle on the animator's
 * GameObject, if one exists.
 */
using UnityEngine;


public class PrizeSparkleBehaviour : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (null != animator.GetComponent<PrizeSparkle>()) { 
            animator.GetComponent<PrizeSparkle>().HandleAnimationComplete();
        }

    }
}
