/*
 * A road vehicle built on Train that picks its lane from the nearest road and waits at lookout
 * waitpoints. Its stops are named reasons in a set, and the car counts as stopped while any
 * remain. Entering a segment that matches a waitpoint with an occupied lookout adds a waiting
 * reason; each Update, before the base update runs, a nearly halted car clears it once all that
 * waitpoint's lookouts are empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Car : Train {

	public GameObject lookout;
	private LookoutWaitpoint currentWaitpoint;

	public override void Start () {
		base.Start();

		// Capacity equals the number of seats.
		capacity = seats.Count;
		updateCapacityMeter();
	}

	public string roadSide;
    public HashSet<string> stops = new HashSet<string>();

    public void stopsUpdated()
    {
        stopped = stops.Count > 0;
    }

	public override void connectToRail(PlayMode mode = PlayMode.classic)
    {
        if (mode == PlayMode.levelEditor) 
        {
            // In the editor, the car attaches to the nearest point and takes as fromPoint the
            // neighbour behind it: a point far ahead along forward is compared with both
            // neighbours, and the nearer one lies ahead. At a track end the only neighbour is
            // used.
            if (toPoint == null)
                toPoint = nearestTrackPoint(mode);

            var before = toPoint.previous;
            var after = toPoint.next;
            if (before == null) fromPoint = after;
            else if (after == null) fromPoint = before;
            else
            {
                var extended = transform.position + (transform.forward * 1000.0f);
                if (Vector3.Distance(extended, before.transform.position) < Vector3.Distance(extended, after.transform.position))
                    fromPoint = after;
                else
                    fromPoint = before;
            }
        } 
        else
        {
            if (toPoint == null)
            {
                // Only runs when no point is set; roadSide "right" or "left" fixes the lane, and
                // anything else picks one at random.
                var newRoad = findClosestRoad(mode);
                bool rightSide;
                if (roadSide == "right") rightSide = true;
                else if (roadSide == "left") rightSide = false;
                else rightSide = Random.value > 0.5f;

                if (rightSide)
                {
                    // The two lanes run opposite ways: right travels from Cube 02 to Cube 01, left
                    // from Cube 01 to Cube 02.
                    var roadDir = newRoad.transform.Find("Right");

                    toPoint = roadDir.Find("Cube 01").GetComponent<TrackPoint>();
                    fromPoint = roadDir.Find("Cube 02").GetComponent<TrackPoint>();
                }
                else
                {
                    var roadDir = newRoad.transform.Find("Left");
                    toPoint = roadDir.Find("Cube 02").GetComponent<TrackPoint>();
                    fromPoint = roadDir.Find("Cube 01").GetComponent<TrackPoint>();
                }
            }
        }

    }

	public override TrackPoint nearestTrackPoint(PlayMode mode = PlayMode.classic)
	{
		var road = findClosestRoad(mode);
		return nearestPointOnRoad(road, mode);
	}

	private TrackPoint nearestPointOnRoad(GameObject road, PlayMode mode = PlayMode.levelEditor)
	{
        
		var points = road.GetComponentsInChildren<TrackPoint> ();
 
		// Picks the road's track point closest to the car by straight-line distance.
		return (points.OrderBy (p => Vector3.Distance(transform.position, p.transform.position))).First ();
	}

	private GameObject findClosestRoad(PlayMode mode)
	{
        var roads = GameObject.FindGameObjectsWithTag("Road");

		var closestDistance = float.MaxValue;
		var closestRoadIndex = -1;
		for (var i = 0; i < roads.Length; i++) {
			var road = roads [i];
            // In classic mode only road pieces in the accepted list qualify; other modes accept
            // any Road-tagged object, and no match returns null.
            if (mode == PlayMode.classic && !shouldConnectToRoadName(road.name)) continue;

			var distance = Vector3.Distance (transform.position, road.transform.position);
			if (distance < closestDistance) {
				closestDistance = distance;
				closestRoadIndex = i;
			}
		}

		if (closestRoadIndex == -1)
			return null;

		return roads [closestRoadIndex];

	}

    private bool shouldConnectToRoadName(string name)
    {
        // Strips an instance suffix: "Road straight (3)" has its "(" at index 14, so the first 13
        // characters, "Road straight", remain.
        if (name.EndsWith(")"))
            name = name.Substring(0, name.IndexOf("(") - 1);

        var acceptedNames = new string[] {
            "Dirt Road straight 1",
            "Dirt Road straight 2",            
            "Road bridge",
            "Road crossing",
            "Road straight"
        };

        for (int i = 0; i < acceptedNames.Length; i++)
        {
            if (acceptedNames[i] == name)
                return true;
        }

        return false;
    }

    public override void Update()
    {
        checkLookouts();
        base.Update();
    }

    private void checkLookouts()
    {
        // Checks only once the car has almost halted, below 0.01 speed, and resumes only when
        // every lookout of the waitpoint is empty.
        if (currentWaitpoint != null && calculatedSpeed < 0.01f)
        {
            foreach (var lookout in currentWaitpoint.lookouts)            
                if (lookout.objectsInside.Count > 0) return;
            currentWaitpoint = null;
            stops.Remove("waiting");
            stopsUpdated();
        }
    }

    /// <summary>
    /// Entering the span of a waitpoint while one of its lookouts holds a car makes the car wait.
    /// </summary>
    protected override void locationPointUpdated()
    {
        foreach (var waitpoint in FindObjectsOfType<LookoutWaitpoint>())
        {
            if (waitpoint.fromPoint == fromPoint && waitpoint.toPoint == toPoint && waitpoint.lookouts.Any(lookout => lookout.objectsInside.Count > 0))
            {
                currentWaitpoint = waitpoint;
                stops.Add("waiting");
                stopsUpdated();
            }
        }
    }

    [ExecuteInEditMode]
    private void OnDrawGizmos()
    {
        // Draws a line to the road the car would join in classic mode, if any.
        var road = findClosestRoad(PlayMode.classic);
        if (road != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position + new Vector3(0, 0.2f, 0), road.transform.position + new Vector3(0, 0.2f, 0));
        }
    }
}
