using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Wagon : MonoBehaviour
{
	[HideInInspector]
	public TrackPoint fromPoint, toPoint;
	[HideInInspector]
	public float progress;
	[HideInInspector]
	public Wagon parent;
	[HideInInspector]
	public int? type;
	[HideInInspector]
	public int capacity;

	[SerializeField]
	private bool usePlayerSkin = true;

	public float length = 3.5f;

	[Header("Prefab properties, do not edit")]
	public List<GameObject> seats;
	public GameObject meshes;
	public GameObject personPrefab, coinPrefab;
	public ParticleSystem[] brakeParticles;
	public GameObject explosionObject;
	public GameObject[] brakeLights;

	public Material[] materials;
	public AudioSource motorSound;
	public CrashEvent onCrash = new CrashEvent();

	public int collisionThrowouts; //Number of passengers that should be thrown out on a crash
	public Mesh onCollisionMesh;
	public GameObject mesh;

	private float targetCapacityMeterSize;
	private bool? brakeParticlesEnabled;
	private TrackPoint currentToPoint;
	private float currentProgress;
	private Renderer[] meshRenderers;

	private bool crashed = false;
	[HideInInspector]
	public int passengers = 0;

	[Header("Wagon properties")]
	public Wagon wagon;
	public static Transform crashParent = null;

	private LayerMask interactableLayer;

	private void Awake() {
		interactableLayer = LayerMask.NameToLayer("Interactable");
	}

	public void setSkin(int index) {
		if (meshes == null) return;
		for (int i = 0; i < meshes.transform.childCount; i++) {
			meshes.transform.GetChild(i).gameObject.SetActive(i == index);
			if (i == index) mesh = meshes.transform.GetChild(i).gameObject;
		}
	}

	public void updateType(int? type) {
		this.type = type;
		//Skip if there are no materials set
		if (materials.Length == 0) return;

		//Typeless
		Material material = materials[(type ?? -1) + 1];

		if (!getTrain().competitorTrain) {
			if (meshRenderers != null) {
				for (int i = 0; i < meshRenderers.Length; i++) {
					if (meshRenderers[i] is MeshRenderer) {
						setTypeMaterial(material, (MeshRenderer)meshRenderers[i]);
					}
					if (meshRenderers[i] is SkinnedMeshRenderer) {
						setTypeMaterial(material, (SkinnedMeshRenderer)meshRenderers[i]);
					}
				}
			}
		}
		for (int i = 0; i < seats.Count; i++) {
			setTypeMaterial(material, seats[i].GetComponent<MeshRenderer>());
		}
	}

	private void setTypeMaterial(Material material, MeshRenderer meshRenderer) {
		if (!meshRenderer) return;
		Material[] materials = meshRenderer.sharedMaterials;
		for (int i = 0; i < materials.Length; i++) {
			if (materials[i] == null) Debug.Log("Missing material!", meshRenderer.gameObject);
			else if (materials[i].name.StartsWith("Variable")) {
				materials[i] = material;
				break;
			}
		}
		meshRenderer.sharedMaterials = materials;
	}

	private void setTypeMaterial(Material material, SkinnedMeshRenderer skinnedMeshRenderer) {
		if (!skinnedMeshRenderer) return;
		Material[] materials = skinnedMeshRenderer.sharedMaterials;
		for (int i = 0; i < materials.Length; i++) {
			if (materials[i] == null) Debug.Log("Missing material!", skinnedMeshRenderer.gameObject);
			else if (materials[i].name.StartsWith("Variable")) {
				materials[i] = material;
				break;
			}
		}
		skinnedMeshRenderer.sharedMaterials = materials;
	}

	public void setTrainType(int type) {
		updateType(type);

		if (wagon != null) {
			wagon.setTrainType(type);
		}
	}

	public void Init(TrackPoint to, TrackPoint from, float progress) {
		setBrakeLights(false);
		if (usePlayerSkin) {
			setSkin(Preferences.skin);
		}

		if (mesh.GetComponent<Renderer>()) {
			meshRenderers = new Renderer[] { mesh.GetComponent<Renderer>() };
		} else {
			meshRenderers = mesh.GetComponentsInChildren<Renderer>();
		}

		updateType(null);

		toPoint = to;
		fromPoint = from;
		progress -= length;
		this.progress = progress;

		capacity = seats.Count;
		updateCapacityMeter();

		if (wagon != null) {
			wagon.parent = this;
			wagon.Init(to, from, progress);
		}
	}

	public virtual void LateUpdate() {
		updatePosition();
	}

	public void move(float length) {
		if (fromPoint == null || toPoint == null) return;

		progress += length;

		while (true) {
			if (fromPoint == null || toPoint == null) return;

			float distance = Vector3.Distance(fromPoint.position, toPoint.position);
			//Progress exceeds the current points
			if (progress >= distance) {
				progress -= distance;
				moveToNextPoint();
			} else if (progress < 0) {
				moveToPreviousPoint();
			} else {
				break;
			}
		}

		if (wagon != null) {
			wagon.move(length);
		}
	}


	public virtual void moveToNextPoint() {
		TrackPoint lastPoint = toPoint;
		toPoint = toPoint.nextPoint(fromPoint);
		if (toPoint == null) {
			Debug.Log("END OF RAIL OHNOES!!");
			getTrain().crash();
			return;
		}
		fromPoint = lastPoint;
		locationPointUpdated();
	}

	public virtual void moveToPreviousPoint() {
		TrackPoint newToPoint = fromPoint;
		fromPoint = fromPoint.nextPoint(toPoint);
		toPoint = newToPoint;

		if (fromPoint == null || toPoint == null) {
			Debug.Log("WAGON '" + name + "' ISN'T CONNECTED!!");
			crash();
			return;
		}

		float distance = Vector3.Distance(fromPoint.position, toPoint.position);
		progress += distance;

		locationPointUpdated();
	}

	public void updateCapacityMeter() {
		for (int i = 0; i < seats.Count; i++) {
			seats[i].GetComponent<Renderer>().enabled = passengers > i;
		}
	}

	public void updatePosition() {
		if (toPoint == null || fromPoint == null) return;
		if (toPoint == currentToPoint && progress == currentProgress) return;
		
		currentToPoint = toPoint;
		currentProgress = progress;

		Vector3? point = progressTo(toPoint, fromPoint, progress);
		if (point == null) return;

		transform.position = (Vector3)point;

		point = progressTo(toPoint, fromPoint, progress + length);
		if (point == null) return;
	
		//lookAt z stays uninfluenced
		float zRot = this.transform.eulerAngles.z;
		this.transform.rotation = Quaternion.LookRotation((Vector3)point - transform.position);
		Vector3 rot = transform.eulerAngles;
		rot.z = zRot;
		transform.eulerAngles = rot;
	}

	protected virtual void locationPointUpdated() { }

	private static Vector3? progressTo(TrackPoint to, TrackPoint from, float progress) {
		float distance = Vector3.Distance(from.position, to.position);
		if (progress > distance) {
			TrackPoint nextP = to.nextPoint(from);
			if (nextP == null) return null;
			return progressTo(nextP, to, progress - distance);
		}

		if (progress < 0) {
			TrackPoint previousP = from.nextPoint(to);
			if (previousP == null) return null;
			float previousDistance = Vector3.Distance(from.position, previousP.position);
			return progressTo(from, previousP, progress + previousDistance);
		}

		return pointBetween(from.position, to.position, progress);
	}


	private static Vector3 pointBetween(Vector3 point1, Vector3 point2, float progress) {
		return (point2 - point1) * (progress / Vector3.Distance(point1, point2)) + point1;
	}


	private void OnDrawGizmos() {
		if (fromPoint) {
			Gizmos.color = Color.black;
			Gizmos.DrawLine(transform.position + new Vector3(0, 0.2f, 0),
				fromPoint.position + new Vector3(0, 0.2f, 0));
		}

		if (toPoint) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(transform.position + new Vector3(0, 0.2f, 0),
				toPoint.position + new Vector3(0, 0.2f, 0));
		}
	}

	public Train getTrain() {
		if (parent == null) {
			if (this is Train train) {
				return train;
			}

			return null;
		}
		return parent.getTrain();
	}

	public virtual void OnTriggerEnter(Collider other) {
		int layer = other.gameObject.layer;
		if (layer == interactableLayer) return;

		Wagon otherWagon = other.gameObject.GetComponent<Wagon>();
		if (otherWagon == null) return;

		Train train = getTrain();
		if (train == null) return;

		Train otherTrain = otherWagon.getTrain();
		if (otherTrain == null) return;

		if (train == otherTrain) return;

		getTrain().stopped = true;
		otherWagon.getTrain().stopped = true;

		GameObject empty = new GameObject();
		empty.transform.position = transform.position;
		empty.transform.SetParent(crashParent != null ? crashParent : transform.parent, true);

		getTrain().crash();
	}

	private void spitOutPassenger(int type) {
		GameObject person = Instantiate(personPrefab, transform.parent);

		person.GetComponent<Person>().setType(type);

		person.transform.parent = mesh.transform;
		person.transform.localPosition = Vector3.zero;
		person.transform.Rotate((Random.value - 0.5f) * 180, (Random.value - 0.5f) * 180, (Random.value - 0.5f) * 180);

		person.GetComponent<BoxCollider>().enabled = true;
		person.AddComponent<Rigidbody>();

		person.GetComponent<Rigidbody>().AddForce(transform.up * 200);
	}

	private void spitOutThrowout() {
		GameObject person = Instantiate(personPrefab, transform.parent);

		person.transform.parent = mesh.transform;
		person.transform.localPosition = Vector3.zero;
		person.transform.Rotate((Random.value - 0.5f) * 180, (Random.value - 0.5f) * 180, (Random.value - 0.5f) * 180);

		person.GetComponent<Collider>().enabled = true;
		person.AddComponent<Rigidbody>();

		person.GetComponent<Rigidbody>().AddForce(transform.up * 100);
	}

	public GameObject crash() {
		if (crashed) return null;

		GameObject pivot = new GameObject();
		pivot.transform.SetParent(crashParent != null ? crashParent : transform.parent);
		pivot.transform.position = transform.position;
		onCrash.Invoke(pivot.transform);
		crashed = true;

		//Explosion
		if (this is Train && !(this is Car) && explosionObject != null) {
			GameObject explosion = Instantiate(explosionObject, transform.parent);
			explosion.transform.position = transform.position;
		}

		if (personPrefab != null && type != null) {
			for (int i = 0; i < passengers; i++) {
				spitOutPassenger((int)type);
			}
		}
		//Throwouts
		if (personPrefab != null) {
			for (int i = 0; i < collisionThrowouts; i++) {
				spitOutThrowout();
			}
		}

		GameObject newMesh = mesh;

		if (onCollisionMesh != null) {
			newMesh.GetComponent<MeshFilter>().sharedMesh = onCollisionMesh;
		}

		newMesh.transform.SetParent(crashParent != null ? crashParent : transform.parent, true);

		newMesh.AddComponent<Rigidbody>();
		newMesh.GetComponent<BoxCollider>().enabled = true;
		newMesh.GetComponent<Rigidbody>().mass = (this is Car ? 0.1f : 1);
		newMesh.GetComponent<Rigidbody>().AddForce(transform.up * 100 * Random.Range(0.5f, 2f));
		newMesh.GetComponent<Rigidbody>().AddForce(transform.forward * 100 * Random.Range(0.5f, 2f));
		newMesh.GetComponent<Rigidbody>().AddForce(Random.rotation.eulerAngles * 0.1f);

		if (wagon != null) {
			wagon.crash();
		}

		Destroy(gameObject);

		return newMesh;
	}

	public void setBrakeParticles(bool enabled) {
		if (brakeParticlesEnabled.HasValue && enabled == brakeParticlesEnabled.Value) return;
		brakeParticlesEnabled = enabled;
		foreach (ParticleSystem particles in brakeParticles) {
			if (enabled) {
				particles.gameObject.SetActive(true);
			} else {
				Dispatch.after(this, 0.5f, () => {
					// Brakes applied again within the half second keep their particles.
					if (brakeParticlesEnabled == false) particles.gameObject.SetActive(false);
				});
			}

			particles.enableEmission = enabled;
		}

		if (wagon) {
			wagon.setBrakeParticles(enabled);
		}
	}

	public void setBrakeLights(bool on) {
		foreach (GameObject brakeLight in brakeLights) {
			brakeLight.SetActive(on);
		}

		if (wagon != null) {
			wagon.setBrakeLights(on);
		}
	}
}
