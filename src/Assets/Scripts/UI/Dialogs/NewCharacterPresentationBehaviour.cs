/*
 * Animator state hook that, when the state it is attached to exits, finds the parent
 * NewCharacterDialog and unlocks its taps. If no such dialog exists, it does nothing.
 */
using UnityEngine;

public class NewCharacterPresentationBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        NewCharacterDialog newCharacterDialog = animator.GetComponentInParent<NewCharacterDialog>();
        if (null != newCharacterDialog)
        {
            newCharacterDialog.HandleAnimationComplete();
        }
    }
}
