/*
 * Drives a level-select chest through locked, available and opened states and plays its opening
 * sequence. setState sets every visual and the collider from the state. interact starts the
 * sequence only in the available state. The coroutine fires onBeginUnlock, shakes the chest for 2
 * seconds, opens it, and after 1.5 seconds fires onUnlock with the enclosing CampaignWorld.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A concrete subclass lets Unity serialize the event and show it in the inspector.
/// </summary>
[System.Serializable]
public sealed class CampaignWorldEvent : UnityEvent<CampaignWorld>
{
}

public sealed class LevelSelectChest : MonoBehaviour, Interactable
{
	public enum State
	{
		locked,
		available,
		opened
	}

	[SerializeField] private Pulse pulseEffect = null;
	[SerializeField] private GreyifyAnimation greyify = null;
	[SerializeField] private BoxCollider boxCollider = null;
	[SerializeField] private GameObject openGlow = null;
	[SerializeField] private GameObject openChest = null;
	[SerializeField] private GameObject closedChest = null;
	[SerializeField] private LevelSelectChestShake chestShake = null;
	[SerializeField] private ParticleSystem particles = null;
	[SerializeField] private AudioSource audioSource = null;
	private State state;
	public UnityEvent onBeginUnlock = new UnityEvent();
	public CampaignWorldEvent onUnlock = new CampaignWorldEvent();

	public void setState(State state)
	{
		this.state = state;
		chestShake.enabled = false;
		greyify.setGrey(state == State.locked ? 1 : 0);
		pulseEffect.gameObject.SetActive(state == State.available);
		boxCollider.enabled = state == State.available;
		openChest.SetActive(state == State.opened);
		closedChest.SetActive(state != State.opened);
		// The glow is always cleared here, so callers that want it must turn it on after setState.
		openGlow.SetActive(false);
	}

	private void OnValidate()
	{
		if (pulseEffect == null)
		{
			pulseEffect = GetComponentInChildren<Pulse>();
		}
		if (greyify == null)
		{
			greyify = GetComponentInChildren<GreyifyAnimation>();
		}
		if (boxCollider == null)
		{
			boxCollider = GetComponent<BoxCollider>();
		}
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
	}

	public void interact(Vector3 point)
	{
		if (state == State.available)
		{
			StartCoroutine(animateOpening(onBeginUnlock, onUnlock));
		}
	}

	public IEnumerator animateOpening(UnityEvent invokeEventBefore, CampaignWorldEvent invokeEventAfter)
	{
		invokeEventBefore?.Invoke();
		Camera.main.GetComponent<CameraHandler>().startFollowing(gameObject);
		// The token returned here is handed back at the end, so this sequence lifts only its own
		// input block.
		var token = Camera.main.GetComponent<InputHandler>().startBlockingInteractions();
		audioSource.Play();
		chestShake.enabled = true;
		yield return new WaitForSeconds(2.0f);
		// Integer Random.Range excludes its upper bound, so 30 to 39 particles are emitted.
		particles.Emit(Random.Range(30, 40));
		setState(State.opened);
		// Must follow setState, which switches the glow off.
		openGlow.SetActive(true);
		yield return new WaitForSeconds(1.5f);
		invokeEventAfter?.Invoke(GetComponentInParent<CampaignWorld>());
		Camera.main.GetComponent<InputHandler>().stopBlockingInteractions(token);
	}
}
