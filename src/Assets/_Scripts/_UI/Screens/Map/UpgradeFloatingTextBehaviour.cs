/*
 * When the animator leaves the state this is attached to, tells the UpgradeFloatingText on the
 * same object that its animation finished.
 */
using UnityEngine;

public class UpgradeFloatingTextBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<UpgradeFloatingText>().HandleAnimationComplete();
    }
}
