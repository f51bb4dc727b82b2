/*
 * Hides its own renderer at Start and draws a blue gizmo line to the track in the editor. On the
 * first frame where the time since level load reaches time, it connects both of the track's
 * connectors and destroys itself, so it fires once.
 */
using UnityEngine;

public class ConnectTrackAtTime : MonoBehaviour
{
	[SerializeField]
	private TrackPiece track;

	[SerializeField]
	private float time;

	void Start()
	{
		GetComponent<Renderer>().enabled = false;
	}

	void Update()
	{
		checkTime();
	}

	void OnDrawGizmos()
	{
		drawLineToTrack();
	}

	private void checkTime()
	{
		// A time of 0 fires on the first Update.
		if (time > Time.timeSinceLevelLoad)
		{
			return;
		}
		TracksManager.connectTrack(track.endConnector);
		TracksManager.connectTrack(track.startConnector);
		Destroy(base.gameObject);
	}

	private void drawLineToTrack()
	{
		if (track == null)
		{
			return;
		}
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(base.transform.position, track.transform.position);
	}
}
