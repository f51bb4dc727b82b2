using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[SelectionBase]
public class TrackPiece : MonoBehaviour {
	private static TracksManager manager;
	[HideInInspector]
	public TrackPoint startPoint;
	[HideInInspector]
	public TrackPoint endPoint;

	[Header("Track properties")]
	public bool hasPriority;

	[HideInInspector]
	public TrackConnector startConnector;
	[HideInInspector]
	public TrackConnector endConnector;

	[Header("Prefab properties, do not edit!")]
	public string sleeperName = "Cube";

	void Awake() {
		startConnector = transform.Find("Start").GetComponent<TrackConnector>();
		endConnector = transform.Find("End").GetComponent<TrackConnector>();

		if (startPoint == null) 
			startPoint = transform.Find(sleeperName + " 01").GetComponent<TrackPoint>();

		if (endPoint == null) {
			int count = allChildren().Where(c => c.name.StartsWith(sleeperName)).Count();
			endPoint = transform.Find(sleeperName + " " + count.ToString("00")).GetComponent<TrackPoint>();
		}
	}

	// Use this for initialization
	void Start () {
		
	}

	List<Transform> allChildren() {
		var all = new List<Transform>();
		for (var idx = 0; idx < transform.childCount; idx++) {
			all.Add(transform.GetChild(idx));
		}
		return all;
	}

	public TrackPoint[] trackPoints() {
		return GetComponentsInChildren<TrackPoint>();
	}
}
