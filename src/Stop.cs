/*
 * Animator state behaviour whose state-entry callback does nothing.
 */
using UnityEngine;

public class Stop: StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
