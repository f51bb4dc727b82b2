/*
 * Handles a click on a wagon: when its train is user-controlled, it toggles the train's stop state
 * and bobs every wagon toward the side nearer the click.
 */
using UnityEngine;

public class WagonInteract : MonoBehaviour, Interactable {
	public void interact(Vector3 point) {
		Wagon clickedWagon = transform.parent.GetComponent<Wagon>();

		Train train = clickedWagon.getTrain();

		if (!train.userControl) return;

		train.ToggleStop();

		Vector3 right = clickedWagon.transform.position + clickedWagon.transform.right * 5;
		Vector3 left = clickedWagon.transform.position - clickedWagon.transform.right * 5;

		// dir is -1 when the click lies closer to the left probe point, otherwise 1, so a tie
		// gives 1.
		float dir = 0;
		if (Vector3.Distance(point, right) > Vector3.Distance(point, left)) {
			dir = -1;
		} else {
			dir = 1;
		}

		foreach (Wagon wagon in train.wagons) {
			Bobbing bobber = wagon.meshes.GetComponent<Bobbing>();
			if (bobber == null) bobber = wagon.meshes.AddComponent<Bobbing>();

			bobber.StartBob(dir);
		}
	}
}
