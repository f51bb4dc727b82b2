/*
 * Holds a list of lookouts and two track points, all set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class LookoutWaitpoint : MonoBehaviour
{
	public List<Lookout> lookouts;
	public TrackPoint fromPoint;
	public TrackPoint toPoint;
}
