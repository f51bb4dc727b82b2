/*
 * Forwards this component's enable and disable callbacks to two UnityEvents that can be wired in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class EnableEvent : MonoBehaviour {
	public UnityEvent onEnable   = new UnityEvent();
	public UnityEvent onDisable  = new UnityEvent();

	
	
	private void OnEnable() {
		onEnable.Invoke();
	}

	private void OnDisable() {
		onDisable.Invoke();
	}
}
