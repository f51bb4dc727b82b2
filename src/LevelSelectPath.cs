/*
 * Holds the two level numbers a map path connects and its waypoints.
 */
using UnityEngine;

public sealed class LevelSelectPath : MonoBehaviour {
	public int levelFrom;
	public int levelTo;
	public LevelSelectPathPoint[] points;

}
