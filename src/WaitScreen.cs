/*
 * Startup screen that waits on the object's VideoPlayer and, when the video ends or fails, reports
 * achievements from saved progress and then loads a scene. The first run loads the intro and later
 * runs load level select. Start sets the frame rate and time scale, subscribes to the player's end
 * and error events, and starts a coroutine that forces 1280x720 and then reapplies the saved
 * graphics settings.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class WaitScreen : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
    {
		Application.targetFrameRate = 60;
		Time.timeScale = 1;

		//get the component
		GetComponent<VideoPlayer>().loopPointReached += onVideoDone;
		GetComponent<VideoPlayer>().errorReceived += onVideoError;

		StartCoroutine(fixResolution());
	}

	IEnumerator fixResolution() {
		Resolution resolution = Screen.currentResolution;
		Screen.SetResolution(1280, 720, Screen.fullScreen);
		// Saved graphics settings are applied only after this frame ends, following the fixed
		// resolution.
		yield return new WaitForEndOfFrame();

		GraphicsSettings save = Data.data().getSaveFile().graphics;
		Camera.main.GetComponent<ChangeGraphicsSettings>().applyGraphicsSettings(save);
	}

	private void onVideoDone(VideoPlayer player) {
		checkAllAchievements();
		startGame();
	}

	private void onVideoError(VideoPlayer player, string error) {
		checkAllAchievements();
		Debug.Log("Error playing video: " + error);
		startGame();
	}

	private void startGame() {
		// The flag is set before loading, so the intro scene is chosen only on the first pass.
		if (Data.data().didPlayIntro == false) {
			Data.data().didPlayIntro = true;
			SceneManager.LoadScene("Intro");
		} else {
			SceneManager.LoadScene("Level select");
		}
	}

	IEnumerator loadScene(string name) {
		AsyncOperation process = SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
		process.allowSceneActivation = false;
		yield return new WaitForSeconds(1);
		process.allowSceneActivation = true;
	}

	/// <summary>
	/// Runs on both the video end path and the error path, so achievements are reported even when
	/// playback fails.
	/// </summary>
	private void checkAllAchievements() {
		checkTrophyAchievements();
		checkMoonWorldAchievements();
		checkFirstLevelAchievement();
		checkFirstTwoWorldsAchievement();
	}

	private void checkTrophyAchievements() {
		// Covers only top-level worlds other than the moon world; each earned tier sets its own
		// achievement, so a three-star world sets the one-, two- and three-star achievements.
		foreach (WorldId id in WorldId.allWorlds()) {
			if (WorldId.parentWorldId(id) != null) {
				continue;
			}
			if (id == WorldId.moonWorld) {
				continue;
			}
			bool unlocked = Data.data().worldIsUnlocked(id);
			if (unlocked) {
				Data.data().steam.setAchievementForWorldUnlock(id);
			}
			Rating stars = Data.data().ratingForWorld(id);
			if (stars >= Rating.oneStar) {
				Data.data().steam.setAchievementForWorld(id, Rating.oneStar);
			}
			if (stars >= Rating.twoStars) {
				Data.data().steam.setAchievementForWorld(id, Rating.twoStars);
			}
			if (stars >= Rating.threeStars) {
				Data.data().steam.setAchievementForWorld(id, Rating.threeStars);
			}
		}
	}

	private void checkMoonWorldAchievements() {
		Rating rocketWorldStars = Data.data().ratingForWorld(WorldId.rocketWorld);
		// Any rating on the rocket world counts as unlocking the moon world.
		if (rocketWorldStars != Rating.notCompleted) {
			Data.data().steam.setAchievementForWorldUnlock(WorldId.moonWorld);
		}
		Rating moonWorldStars = Data.data().ratingForWorld(WorldId.moonWorld);
		if (moonWorldStars >= Rating.oneStar) {
			Data.data().steam.setAchievementForWorld(WorldId.moonWorld, Rating.oneStar);
		}
		if (moonWorldStars >= Rating.twoStars) {
			Data.data().steam.setAchievementForWorld(WorldId.moonWorld, Rating.twoStars);
		}
		if (moonWorldStars >= Rating.threeStars) {
			Data.data().steam.setAchievementForWorld(WorldId.moonWorld, Rating.threeStars);
		}
	}

	private void checkFirstLevelAchievement() {
		// The first level is level 1 of the winter world; any rating other than notCompleted
		// counts.
		LevelId firstLevel = new LevelId(WorldId.winterWorld, 1);
		Rating firstLevelStars = Data.data().getRating(firstLevel);
		if (firstLevelStars != Rating.notCompleted) {
			Data.data().steam.setAchievementForLevel(firstLevel);
		}
	}

	private void checkFirstTwoWorldsAchievement() {
		WorldId world = WorldId.grasslandsWorld;
		Rating stars = Data.data().ratingForWorld(world);
		// Unlike the trophy loop, this passes the world's own rating, setting only that tier.
		if (stars != Rating.notCompleted) {
			Data.data().steam.setAchievementForWorld(world, stars);
		}
	}
}
