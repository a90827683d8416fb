/*
 * Animator state behaviour storing start and end positions and a transition time.
 */
using UnityEngine;

public class IllegalMotion : StateMachineBehaviour
{
    public Vector3 initialPosition;
    public Vector3 finalPosition;
    public float transitionTime;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
