/*
 * Static analytics hooks for level, world, depot, train and sharing events; every body is empty,
 * so calls have no effect and need no instance.
 */
using UnityEngine;

public class Analyse : MonoBehaviour {

	public static void startedLevel() {} 

	public enum FailReason {
		timeout,
		crash
	}
	public static void failedLevel(FailReason reason, int passengers) {}
	public static void completedLevel(int rating, int totalCoins) {}

	public static void unlockedWorld(string worldId, int coins) {}

	public static void openedDepot() {}
	public static void selectedTrain(string trainId) {}

	public static void sharedGif(string levelId) {}

}
