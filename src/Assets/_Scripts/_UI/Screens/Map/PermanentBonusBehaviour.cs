/*
 * On leaving its animator state, calls FinishPermanentDisplay on the BusinessTimer of the
 * animator's object.
 */
using UnityEngine;

public class PermanentBonusBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<BusinessTimer>().FinishPermanentDisplay();
    }
}
