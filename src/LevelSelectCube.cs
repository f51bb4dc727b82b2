/*
 * Invisible map marker for one level that can burst star particles from its own position.
 */
using UnityEngine;

public class LevelSelectCube : MonoBehaviour {

	[SerializeField] private ParticleSystem stars;
	[SerializeField] private LevelId levelId;

	/// <summary>
	/// Renames the object after its level id whenever inspector values change.
	/// </summary>
	private void OnValidate() {
		name = "Level " + levelId;
	}

	private void Start() {
		GetComponent<Renderer>().enabled = false;
	}

	public void starBurst() {
		if(stars != null) {
			stars.transform.localPosition = Vector3.zero;
			stars.Emit(20);
		}
	}

	public LevelId getLevelId() {
		return levelId;
	}
}
