using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public sealed class PassengersTransportedEvent: UnityEvent<int> {}

public class Station : MonoBehaviour {
	[Header("Prefab properties, do not edit")]

	public Transform[] platforms;
	public GameObject personPrefab;
	public GameObject stationMesh;
	public Material[] materials;
	public AudioClip loadClip;
	public AudioClip unloadClip;
	public GameObject coinPrefab;
	public int initialPassengers;

	public int type;
	public bool generateType0, generateType1, generateType2, generateType3;

	private float spawnCounter;
	private List<int> generatedPeopleTypes;
	private GameObject personTarget;

	public bool paused;

	[Header("Station properties")]

	public int spawnRate = 100;
	public int capacity = 20;
	private List<Person> people = new List<Person>();

	public PassengersTransportedEvent onPassengersTransported = new PassengersTransportedEvent();

	private int[] typeCounter = new int[4];

	private void Awake() {
		personTarget = new GameObject("Person Target");
		personTarget.transform.parent = transform;
	}

	private void Start() {

		setType(type);
		generatedPeopleTypes = new List<int> ();
		if (generateType0) {
			generatedPeopleTypes.Add (0);
		}
		if (generateType1) {
			generatedPeopleTypes.Add (1);
		}
		if (generateType2) {
			generatedPeopleTypes.Add (2);
		}
		if (generateType3) {
			generatedPeopleTypes.Add (3);
		}

		for( int i = 0; i < initialPassengers; i++ )
		{
			spawnPerson();
		}
	}

	void setType(int type) {
		this.type = type;
		Renderer stationRenderer = stationMesh.GetComponent<Renderer> ();
		Material[] mats = stationRenderer.sharedMaterials;
		if ((mats [0].name).Contains ("Variable")) {
			mats [0] = materials [type]; 
		} else {
			mats [1] = materials [type]; 
		}
		stationRenderer.sharedMaterials = mats;
	}

	private void Update() {

		if( paused ) {
			return;
		}

		spawnCounter += Time.deltaTime;
		float spawnInterval = spawnRate * 0.02f;
		if( spawnCounter >= spawnInterval ) {
			spawnCounter -= spawnInterval;
			spawnPerson();
		}
	}

	private void spawnPerson() {
		if( people.Count >= capacity )
			return;

		//no type in station prefab
		if (generatedPeopleTypes.Count () == 0) {
			return;
		}

		Person pers = Instantiate(personPrefab).GetComponent<Person>();
		pers.transform.parent = transform;

		pers.setType(generatedPeopleTypes [UnityEngine.Random.Range (0, generatedPeopleTypes.Count ())]);
		pers.transform.position = transform.position;

		Vector3 localTarget = randomPlatformPosition();

		personTarget.transform.parent = transform;
		personTarget.transform.localPosition = localTarget;
		pers.MoveTo(personTarget.transform.position, false);
		people.Add(pers);
	}

	Vector3 randomPlatformPosition()
	{
		Transform platform = platforms[UnityEngine.Random.Range(0, platforms.Count())];
		return platform.localPosition + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f) * platform.transform.localScale.x,
			UnityEngine.Random.Range(-0.5f, 0.5f) * platform.transform.localScale.y,
			UnityEngine.Random.Range(-0.5f, 0.5f) * platform.transform.localScale.z);
	}

	public void putBackPeople(List<Wagon> wagons)
	{
		int wagonCount = wagons.Count;

		for( int i = 0; i < wagonCount; i++ )
		{
			Wagon wagon = wagons[i];

			if( wagon.type == null )
			{
				continue;
			}
				
			for (int j = 0, e = wagon.passengers; j < e; j++) 
			{
					Person pers = Instantiate (personPrefab).GetComponent<Person> ();
					pers.setType (wagon.type.Value);
					pers.transform.parent = this.transform;
					pers.transform.position = wagon.mesh.transform.position;

				Vector3 localTarget = randomPlatformPosition();

				personTarget.transform.parent = transform;
				personTarget.transform.localPosition = localTarget;
				pers.MoveTo(personTarget.transform.position, false);

					people.Add (pers);

					wagon.passengers -= 1;
			}

			wagon.updateType (null);
		}

		updateTrainCapacityMeters(wagons[0]);
	}

	public void UnloadPeople(List<Wagon> wagons)
	{
		int movedPassengers = 0;
		GetComponent<AudioSource> ().clip = unloadClip;

		int wagonCount = wagons.Count;

		for( int i = 0; i < wagonCount; i++ )
		{
			Wagon wagon = wagons[i];

			if (wagon.type != type || wagon.type == null) {
				continue;
			}

			int totalPassengers = wagon.passengers;

			for( int j = 0; j < totalPassengers; j++ )
			{
				Person pers = Instantiate (personPrefab).GetComponent<Person> ();
				pers.setType (type);
				pers.transform.parent = this.transform;
				pers.transform.position = wagon.mesh.transform.position;
				pers.MoveTo (transform.position, true);
				movedPassengers++;


				Wagon thisWagon = wagon;
				int thisI = j;

				wagon.passengers -= 1;

				Dispatch.after(this, ((wagonCount - 1 - i) * 5 + j) / 40f, () => 
				{
					GetComponent<AudioSource> ().Play ();

					if( thisWagon == null ) {
						return;
					}

					GameObject item = Instantiate(coinPrefab);
					item.transform.SetParent(thisWagon.transform, false);
					item.transform.localPosition = thisWagon.seats[totalPassengers - 1 - thisI].transform.localPosition;
				});
			}

			wagon.updateType (null);
		}

		updateTrainCapacityMeters(wagons[0]);

		if (movedPassengers > 0) {
			onPassengersTransported.Invoke(movedPassengers);
		}
	}

	public void stealPeople(Vector3 trainPosition, int count) {
		for( int i = 0; i < count && people.Count() > 0; i++ ) {
			Person pers = people[0];
			people.RemoveAt(0);
			pers.MoveTo(trainPosition, true);

			float delay = UnityEngine.Random.Range(0, 100) / 200f;
			Dispatch.after(this, delay, () => {
				GetComponent<AudioSource>().Play();
			});
		}
	}

	public void MovePeople(Train train)
	{
		if (people.Count() == 0) {
			return;
		}

		GetComponent<AudioSource> ().clip = loadClip;

		// Determine train type based on current passengers
		int trainType = -1;
		if (train.type == null) {
			typeCounter [0] = 0;
			typeCounter [1] = 0;
			typeCounter [2] = 0;
			typeCounter [3] = 0;
			foreach (Person pers in people) {
				typeCounter [pers.type] += 1;
			}
			int maxCount = 0;
			for (int i = 0; i < 4; i++) {
				int count = typeCounter [i];
				if (count > maxCount) {
					trainType = i;
					maxCount = count;
				}
			}
			train.setTrainType (trainType);
		} else {
			trainType = train.type.Value;
		}

		List<Person> movedPeople = new List<Person>();

		foreach (Person pers in people) {
			if (pers.type != train.type || train.type == null) {
				continue;
			}
			Wagon wagon = train; //Start from train
			while (wagon != null) {
				if (wagon.passengers < wagon.capacity) {
					pers.MoveTo (wagon.mesh.transform.position, true);
					wagon.passengers += 1; //Accept passenger

					movedPeople.Add(pers);

					float delay = UnityEngine.Random.Range(0, 100) / 200f;
					Dispatch.after(this, delay, () => {
						GetComponent<AudioSource> ().Play ();
					});

					break;
				}
				wagon = wagon.wagon; //Next wagon
			}
		}

		updateTrainCapacityMeters(train);

		//Remove moved people
		people.RemoveAll(x => movedPeople.Contains(x));
	}

	void updateTrainCapacityMeters(Wagon wagon)
	{
		for( int i = 0; wagon != null && i < 20; wagon = wagon.wagon, i++ )
		{
			wagon.updateCapacityMeter();
		}
	}
}
