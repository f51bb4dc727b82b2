/*
 * Fades an audio source's volume over time along an eased curve, measured relative to the volume
 * it had on Awake. setVolume records a fade, and Update advances it each frame until it completes
 * and the state is cleared.
 */
using UnityEngine;

public class AudioSourceVolume : MonoBehaviour
{
	[SerializeField] private AudioSource audioSource;
	[SerializeField] private AnimationCurve curve;

	private float initialVolume;
	private State? state;

	private struct State
	{
		public float startTime;
		public float startValue;
		public float targetValue;
		public float duration;
	}

	private void OnValidate()
	{
		audioSource = GetComponent<AudioSource>();

		if (curve == null)
			curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	}

	private void Awake() =>
		initialVolume = audioSource.volume;

	public void setVolume(float volume, float duration)
	{
		// Values are fractions of the initial volume: with initial 0.8 and current 0.4, startValue
		// is 0.5, and a target of 1 restores 0.8.
		state = new State
		{
			startTime = Time.time,
			startValue = audioSource.volume / initialVolume,
			targetValue = volume,
			duration = duration
		};
	}

	private void Update()
	{
		if (state != null)
			updateState(state.Value);
	}

    private void updateState(State state)
    {
        float elapsed = (Time.time - state.startTime) / state.duration;
        float value = curve.Evaluate(Mathf.Clamp01(elapsed));
        audioSource.volume = Mathf.Lerp(state.startValue, state.targetValue, value) * initialVolume;

        if (elapsed >= 1f)
            this.state = null;
    }
}
