/*
 * An animator state behaviour that tells the animator's BossPrizeItem, if one is present, when a
 * state exits.
 */
using UnityEngine;

public class BossPrizeItemBehaviour : StateMachineBehaviour
{
    #region Public Functions

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null != animator.GetComponent<BossPrizeItem>())
            animator.GetComponent<BossPrizeItem>().HandleAnimationComplete();
    }
    #endregion
}
