/*
 * An animator state behaviour whose state-enter callback does nothing.
 */
using UnityEngine;

public class GameEndStart : StateMachineBehaviour {
	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
}
