/*
 * Cycles through the child TrackPieces gathered once at Start. Every interval seconds it moves to
 * the next one and connects both of its connectors through TracksManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangingTrackPiece : MonoBehaviour
{
	public float interval = 1f;

	private List<TrackPiece> connectors;

	private float counter;

	private int index = 0;

	void Start()
	{
		List<TrackPiece> list = new List<TrackPiece>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.GetComponent<TrackPiece>() != null)
			{
				list.Add(child.GetComponent<TrackPiece>());
			}
		}
		connectors = list;
	}

	void Update()
	{
		counter += Time.deltaTime;
		if (counter > interval)
		{
			counter -= interval;
			// Wraps back to the first child after the last. Index starts at 0, so the first switch
			// connects the second child.
			index = (index + 1) % connectors.Count;
			TracksManager.connectTrack(connectors[index].startConnector);
			TracksManager.connectTrack(connectors[index].endConnector);
		}
	}
}
