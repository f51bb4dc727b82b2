using LevelEditor;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the world map scene: focusing and selecting worlds, paid unlocks, world completion, free
/// gifts, the rocket and moon sequences and chest piece reveals. A world is either in focus (levels
/// shown) or selected (unlock button shown), never both.
/// </summary>
public sealed class LevelSelectController : MonoBehaviour {

	// Scene references
	[SerializeField] private DropInWorlds worldsDropInAnimation;
	[SerializeField] private CameraHandler cameraHandler;
	[SerializeField] private InputHandler inputHandler;
	[SerializeField] private LevelSelectButtons ui;
	[SerializeField] private LevelsPanel2 levelsPanel;
	[SerializeField] private RegionUnlockPanel regionUnlockPanel;
	[SerializeField] private ChangeScene changeScene;
	[SerializeField] private NumberLabel coins;
	[SerializeField] private AudioSource cheering;
	[SerializeField] private AudioSourceVolume musicVolume;
	[SerializeField] private LevelSelectTrophies rocketTrophies;
	[SerializeField] private AnimateBackgroundDarken backgroundDarken;
	[SerializeField] private LevelSelectPiecesUnlockedScreen newPiecesUnlockedScreen;
	[SerializeField] private PieceBundle firstBundle;
	[SerializeField] private LevelSelectBuildButton buildButton;

	// Config
	[SerializeField] private float worldSelectZoom = 40;
	[SerializeField] private float worldFocusZoom = 15;

	// State
	private CampaignWorld initialWorld;
	private CampaignWorld worldInFocus;
	private CampaignWorld selectedWorld;

	private void Start() {
		// Moon world
		var rocketUnlocked = Data.data().ratingForWorld(WorldId.rocketWorld) > Rating.notCompleted && !Preferences.didUnlockMoon;
		worldsDropInAnimation.getWorldForWorldId(WorldId.moonWorld).gameObject.SetActive(rocketUnlocked);

		// Initial world
		var justCompletedLevel = Data.data().justCompletedLevel;
		// Only the first matching branch runs, so a just completed level takes priority over the
		// moon liftoff, the rocket unlock and the hint animations.
		if(justCompletedLevel != null) {
			// Fly immediately to the world that the level is in
			initialWorld = worldsDropInAnimation.getWorldForLevelId(justCompletedLevel.Value.levelId);
		}
		else if(Preferences.didUnlockMoon) {
			initialWorld = null; // Spawn outside view
			StartCoroutine(rocketLiftoffRoutine());
			// Cleared right away so the liftoff plays only once even if the scene reloads before
			// the routine finishes.
			Preferences.didUnlockMoon = false;
		}
		else if(!Data.data().worldIsUnlocked(WorldId.rocketWorld) && Data.data().rocketWorldReady()) {
			initialWorld = null; // Spawn outside view
			StartCoroutine(rocketWorldUnlockRoutine());
		}
		else if(Data.data().ratingForWorld(WorldId.tutorialWorld) > Rating.notCompleted && !Preferences.levelSelectFingerShown) {
			Preferences.levelSelectFingerShown = true;
			StartCoroutine(selectWorld2WithFinger());
		}
		else if(Preferences.justStarted) {
			StartCoroutine(justStartedAnimation());
			Preferences.justStarted = false;
		}

		// Dropin world animation. If we have an initial world we pull up at that world
		if(initialWorld != null) {
			worldsDropInAnimation.pullUpWorlds(initialWorld);
		}
		else {
			worldsDropInAnimation.dropDownWorlds();
			ui.setBackButtonActive(false, false);
		}

		// Ratings
		setWorldsAvailability();

		// Set initial world in focus. Will NOT animate UI since we are also dropping in the world
		setWorldInFocus(initialWorld, false);

		// Initial coins. Must be set before region unlock button
		coins.setValue(Data.data().loadCoins());

		// Build world update
		buildButton.setLocked(!Data.data().pieceBundleUnlocked(firstBundle));
	}

	private void setWorldsAvailability() {
		foreach(var world in worldsDropInAnimation.getWorlds()) {
			var id = world.getWorldId();

			var available = Data.data().worldIsUnlocked(id);
			world.setGrey(!available, false);

			var rating = Data.data().ratingForWorld(id);
			world.trophy?.show(rating, true, 2f);

			// Chest state: opened if the bundle is already owned, available once the world would
			// rate above notCompleted, otherwise locked.
			if(world.unlocksPieceBundle != null) {
				if(Data.data().pieceBundleUnlocked(world.unlocksPieceBundle)) {
					world.setChestState(LevelSelectChest.State.opened);
					// Set again on every visit so an achievement missed earlier is still granted.
					Data.data().steam.setAchievementForChestUnlock(id); // Ensure achievment
				}
				else if(Data.data().worldController.calculateRatingForWorld(id, true) > Rating.notCompleted) {
					world.setChestState(LevelSelectChest.State.available);
				}
				else {
					world.setChestState(LevelSelectChest.State.locked);
				}
			}
		}
	}

	#region World selection

	public void exitWorld() {
		setWorldInFocus(null);
		selectWorld(null);
	}

	/// <summary>
	/// Unlocked worlds are entered; locked ones are only selected so the unlock button can be
	/// offered.
	/// </summary>
	public void interactWorld(CampaignWorld world) {
		var available = Data.data().worldIsUnlocked(world.getWorldId());
		if(available) {
			setWorldInFocus(world);
		}
		else {
			selectWorld(world);
		}
	}

	/// <summary>
	/// Unlocking is charged to the parent world id, so a path sharing its parent's price is paid
	/// once.
	/// </summary>
	public void unlockSelectedWorld() {
		if(selectedWorld == null) return;

		// Always earn token for world
		var id = selectedWorld.getWorldId().parentOrSelf(); // Path doesn't have own id
		Data.data().setWorldUnlocked(id);
		// No affordability check is made here; the price shown in selectWorld drives the panel's
		// affordable flag.
		Data.data().changeCoins(-id.price());

		// Animate coins
		coins.setValueAnimated(Data.data().loadCoins(), 1f);

		// Firework
		StartCoroutine(selectedWorld.showFireworks(UnityEngine.Random.Range(4, 6)));

		// We need to keep the world in focus to show trophies
		setWorldInFocus(selectedWorld);

		// Go grey. Note we need to set all paths even though the world might have many.
		foreach(var worldId in WorldId.allWorlds()) {
			// A world can own several paths that share its id, so every child as well as the world
			// itself is un-greyed.
			var parentIsSelectedWorld = WorldId.parentWorldId(worldId) == id;
			var isWorldSelectedWorld = worldId == id;
			if(parentIsSelectedWorld || isWorldSelectedWorld) {
				var paintWorld = worldsDropInAnimation.getWorldForWorldId(worldId);
				paintWorld.setGrey(false, true);
			}
		}

		cheering.Play();
	}

	#endregion

	#region FreeGift

	/// <summary>
	/// Stores the computed rating before leaving so the trophy meters and other screens see the
	/// progress; does nothing when no world is in focus.
	/// </summary>
	public void acceptFreeGift() {
		// Set progress; both trophy meters and other level select screens use it
		if(worldInFocus == null) return;
		var id = worldInFocus.getWorldId();
		var rating = Data.data().worldController.calculateRatingForWorld(id, false);
		if(rating > Rating.notCompleted) {
			Data.data().setRatingForWorld(id, rating);

			var worldData = Data.data().worldController.worldDataForId(id);
			Preferences.unlockTrain = worldData.unlockTrainId;
		}

		changeScene.goToGift();
	}

	#endregion

	#region World in focus

	public void setWorldInFocus(CampaignWorld world) {
		StartCoroutine(setWorldInFocusRoutine(world, true));
	}

	public void setWorldInFocus(CampaignWorld world, bool animated) {
		StartCoroutine(setWorldInFocusRoutine(world, animated));
	}

	#endregion

	#region World selection

	public void selectWorld(CampaignWorld world) {
		// Returning early also stops focus from being cleared again, which would otherwise recurse
		// with setWorldInFocusRoutine.
		if(world == selectedWorld) return;

		// We can not select the world in focus
		setWorldInFocus(null);

		// Deselect previous world
		selectedWorld?.setSelected(false);
		selectedWorld = world;

		// Camera
		cameraHandler.followZoom = worldSelectZoom;
		cameraHandler.startFollowing(world?.gameObject);

		// Mark new world as selected
		world?.setSelected(true);

		// Ui availability
		ui.setBackButtonActive(world != null, true);

		// Region unlock button
		if(world == null) {
			regionUnlockPanel.hideButton();
		}
		else {
			var id = world.getWorldId();
			var available = Data.data().worldAvailable(id);
			// The christmas world is shown as a special offer.
			var specialOffer = id == WorldId.christmasWorld;

			var price = id.price();
			var affordable = Data.data().loadCoins() >= price;

			var rocketWorld = id == WorldId.rocketWorld;
			regionUnlockPanel.showButton(world.gameObject, available, specialOffer, affordable, price, rocketWorld);
		}
	}

	#endregion

	#region Animations

	public IEnumerator setWorldInFocusRoutine(CampaignWorld world, bool animated) {
		// Same-world guard: without it, setting focus and selecting null would call each other
		// endlessly.
		if(world == worldInFocus) yield break;

		// The world in focus can not be selected.
		selectWorld(null);

		// Hide previous levels. Must occur before we change world in focus since this routines is stopped
		levelsPanel.animateOutButtons(null, null);

		// Take the previous world out of focus
		worldInFocus?.setInFocus(false);

		// Show trophy of the previous world again
		worldInFocus?.trophy?.show();

		// Switch world in focus
		worldInFocus = world;
		worldInFocus?.setInFocus(true);

		// Hide its trophy to avoid duplicate
		worldInFocus?.trophy?.hide();

		// Camera
		cameraHandler.followZoom = worldFocusZoom;
		// With animated false the camera snaps straight to the target instead of easing.
		cameraHandler.startFollowing(world?.gameObject, float.MaxValue, !animated);

		// Back button
		ui.setBackButtonActive(worldInFocus != null, animated);

		// Show levels or animate if already completed
		if(worldInFocus != null) {
			yield return worldEnterRoutine(world);
		}
	}

	/// <summary>
	/// Plays what comes after entering a world: level reveal, then exactly one of free gift, move
	/// to next world or completion animation.
	/// </summary>
	private IEnumerator worldEnterRoutine(CampaignWorld world) {
		// Handle special event
		var completedWorldId = Data.data().worldController.checkForCompletedWorld();
		var showCompletedWorld = completedWorldId.HasValue && completedWorldId.Value == world.getWorldId();

		// Frontmost levels are already unlocked and show balloon. This will conflict with world completed
		// animation. So we disable buttons while we are showing the completed world
		int? blocker = null;
		if(showCompletedWorld) {
			// The token is held until the whole follow-up finishes, and is released only if it was
			// taken.
			blocker = inputHandler.startBlockingInteractions();
		}

		// If we completed a level we show it now
		var completedLevel = getCompletedLevelData();

		// Continue to next region or not
		var switchToWorld = shouldSwitchToWorldAfterCompletingLevel(world, completedLevel);

		// Free gift region not via end.
		var freeGift = freeGiftFromCompletingLevel(completedLevel);

		// We only select the next level if we are not showing a completed world, selecting a new world or
		// free gift.
		var selectNextLevel = !showCompletedWorld && switchToWorld == null && freeGift == null;
		yield return levelsPanel.showLevelsRoutine(worldInFocus.getLevelCubes(), worldInFocus.getLevelPaths(), true, completedLevel, selectNextLevel);

		// Free gift?
		if(freeGift != null) {
			Preferences.unlockTrain = freeGift;

			// Buttons must be manually hidden
			ui.hideAllButtons();
			ui.showFreeGiftScreen();
		}

		// Switch world?
		else if(switchToWorld != null) {
			setWorldInFocus(switchToWorld);
		}

		// World completed?
		else if(showCompletedWorld) {
			yield return completedWorldRoutine(world);
		}

		// Enable interactions again
		if(blocker != null) {
			inputHandler.stopBlockingInteractions(blocker.Value);
		}
	}

	/// <summary>
	/// Returns the gift train id only when the completed level names one that is not yet unlocked;
	/// otherwise null.
	/// </summary>
	private string freeGiftFromCompletingLevel(LevelsPanel2.CompletedLevel? completion) {
		if(completion == null) return null;
		var level = Data.data().worldController.levelForId(completion.Value.levelId);
		if(String.IsNullOrEmpty(level.freeGift)) return null;

		// Already unlocked?
		var freeGiftTrain = Data.data().trainsController.trainById(level.freeGift);
		if(freeGiftTrain.isUnlocked()) return null;

		return level.freeGift;
	}

	/// <summary>
	/// Returns the world holding the next level when it differs from the current one; null if there
	/// is no next level or it stays in this world.
	/// </summary>
	private CampaignWorld shouldSwitchToWorldAfterCompletingLevel(CampaignWorld world, LevelsPanel2.CompletedLevel? completion) {
		if(completion == null) return null;

		// Also triggered for credits level because it has `null` as next
		var nextLevel = Data.data().worldController.nextLevel(completion.Value.levelId);
		if(nextLevel == null) return null;

		var worldForLevelId = Data.data().worldController.worldIdForLevel(nextLevel.Value);
		if(worldForLevelId != null && worldForLevelId != world.getWorldId()) {
			return worldsDropInAnimation.getWorldForWorldId(worldForLevelId.Value);
		}

		return null;
	}

	private IEnumerator completedWorldRoutine(CampaignWorld world) {
		var inputHandler = Camera.main.GetComponent<InputHandler>();
		var token = inputHandler.startBlockingInteractions();

		var worldId = world.getWorldId();
		var rating = Data.data().worldController.calculateRatingForWorld(worldId, false);
		// Read before the completion animation; on a first completion the rating is not saved
		// here, which is left to acceptFreeGift.
		var firstCompletion = Data.data().ratingForWorld(worldId) == Rating.notCompleted;
		yield return StartCoroutine(worldCompleteRoutine(world, 0.3f, rating, firstCompletion));
		if(!firstCompletion) Data.data().setRatingForWorld(worldId, rating);

		// Achievements
		if(firstCompletion && worldId == WorldId.rocketWorld) Preferences.didUnlockMoon = true; // Show moon unlock on revisit

		inputHandler.stopBlockingInteractions(token);
	}

	/// <summary>
	/// Reads and by default clears the pending completion, so a second call returns null unless
	/// reset is false.
	/// </summary>
	private LevelsPanel2.CompletedLevel? getCompletedLevelData(bool reset = true) {
		var justCompletedData = Data.data().justCompletedLevel;
		if(reset) Data.data().justCompletedLevel = null;
		if(justCompletedData == null) return null;

		var levelId = justCompletedData.Value.levelId;
		return new LevelsPanel2.CompletedLevel {
			levelId = levelId,
			completedRating = Data.data().getRating(levelId),
			previousRating = justCompletedData.Value.previousRating,
		};
	}

	#endregion

	public void enterLevel(LevelId levelId) {
		StartCoroutine(enterLevelRoutine(levelId));
	}

	private IEnumerator enterLevelRoutine(LevelId levelId) {
		musicVolume.setVolume(0, 1);
		ui.hideAllButtons();
		yield return levelsPanel.fadeoutRoutine();
		changeScene.goToLevel(levelId);
	}

	/// <summary>
	/// With getFreeGift the world complete screen is shown and the levels stay hidden; otherwise
	/// the trophy is shown briefly and the levels come back.
	/// </summary>
	public IEnumerator worldCompleteRoutine(CampaignWorld world, float delay, Rating rating, bool getFreeGift) {
		var blocker = inputHandler.startBlockingInteractions();

		yield return new WaitForSeconds(delay);

		// Hide buttons
		if(getFreeGift) {
			ui.hideAllButtons();
		}
		yield return levelsPanel.animateOutButtonsRoutine(null, null);
		// The outline is turned off before the background darkens.
		Camera.main.GetComponent<OutlineEffect>().enabled = false;
		yield return backgroundDarken.animate(world.gameObject, false);

		// Trophy
		yield return world.trophy.animateRoutine(Rating.notCompleted, rating);
		cheering.Play();
		StartCoroutine(world.showFireworks(UnityEngine.Random.Range(6, 8)));

		// Show new level balloons or not
		if(getFreeGift) {
			ui.showWorldCompleteScreen(rating, world.trophyId);
		}
		else {
			yield return new WaitForSeconds(1f);
			world.trophy.hide();
			StartCoroutine(backgroundDarken.animate(world.gameObject, true));
			yield return levelsPanel.showLevelsRoutine(worldInFocus.getLevelCubes(), worldInFocus.getLevelPaths(), true, getCompletedLevelData(), true);
		}

		inputHandler.stopBlockingInteractions(blocker);
	}

	#region Rocket world

	/// <summary>
	/// Automatic rocket unlock: waits, zooms onto the rocket world, plays the trophy sequence, then
	/// runs the normal paid unlock path.
	/// </summary>
	public IEnumerator rocketWorldUnlockRoutine() {
		selectWorld(null);

		var world = worldsDropInAnimation.getWorldForWorldId(WorldId.rocketWorld);
		var blocker = inputHandler.startBlockingInteractions();
		yield return new WaitForSeconds(2);

		cameraHandler.followZoom = worldSelectZoom; // Zoom all the way in as soon as we unlock
		cameraHandler.startFollowing(world.gameObject);
		regionUnlockPanel.hideButton();
		yield return new WaitForSeconds(1);
		yield return rocketTrophies.allUnlockedRoutine();
		yield return new WaitForSeconds(0.5f);
		// unlockSelectedWorld only acts on selectedWorld, so it is set directly here without going
		// through selectWorld.
		selectedWorld = world;
		unlockSelectedWorld();
		Data.data().setWorldUnlocked(WorldId.rocketWorld);

		inputHandler.stopBlockingInteractions(blocker);
	}

	/// <summary>
	/// Plays once after the rocket world is first completed: rocket lifts off, the moon drops in
	/// and gains focus.
	/// </summary>
	public IEnumerator rocketLiftoffRoutine() {
		var blocker = inputHandler.startBlockingInteractions();
		yield return new WaitForSeconds(2);

		var rocketWorld = worldsDropInAnimation.getWorldForWorldId(WorldId.rocketWorld).GetComponent<RocketWorld>();
		cameraHandler.followZoom = worldSelectZoom;
		cameraHandler.startFollowing(rocketWorld.gameObject);
		yield return rocketWorld.liftoffRoutine();

		var moonWorld = worldsDropInAnimation.getWorldForWorldId(WorldId.moonWorld);
		moonWorld.gameObject.SetActive(true);
		worldsDropInAnimation.dropDownWorld(moonWorld);

		yield return new WaitForSeconds(2);
		setWorldInFocus(moonWorld);

		// Achievement
		Data.data().steam.setAchievementForWorldUnlock(WorldId.moonWorld);

		inputHandler.stopBlockingInteractions(blocker);
	}

	#endregion

	#region Chest unlocks - pieces

	/// <summary>
	/// Saves the bundle, grants the chest achievement and fills the reveal screen with up to two
	/// example thumbnails.
	/// </summary>
	public void editorPiecesUnlocked(CampaignWorld world) {
		if(world.unlocksPieceBundle == null) return;

		// Save
		Data.data().unlockPieceBundle(world.unlocksPieceBundle);

		// Achievment
		Data.data().steam.setAchievementForChestUnlock(world.getWorldId());

		// Show
		newPiecesUnlockedScreen.gameObject.SetActive(true);
		newPiecesUnlockedScreen.setPiecesUnlocked(world.unlocksPieceBundle.pieceCount);
		newPiecesUnlockedScreen.setFirstUnlock(world.unlocksPieceBundle == firstBundle);

		var pieces = world.unlocksPieceBundle.examplePieces;
		newPiecesUnlockedScreen.setImage1(world.unlocksPieceBundle.largeIslandSprite.texture);
		// Example pieces are optional; image slots are filled only for the pieces that exist.
		if(pieces.Length > 0) newPiecesUnlockedScreen.setImage2(pieces[0].thumbnail);
		if(pieces.Length > 1) newPiecesUnlockedScreen.setImage3(pieces[1].thumbnail);
	}

	public void beginChestUnlock() {
		exitWorld();
		ui.hideAllButtons();
	}

	public void returnFromChestUnlock() {
		// Chest screen
		newPiecesUnlockedScreen.gameObject.SetActive(false);
		ui.showAllButtons();

		// Camera need not follow rocket up
		Camera.main.GetComponent<CameraHandler>().stopFollowing();

		// Buildbutton
		buildButton.setLocked(false);
	}

	#endregion

	#region Hint animations

	private IEnumerator selectWorld2WithFinger() {
		var inputHandler = Camera.main.GetComponent<InputHandler>();
		var token = inputHandler.startBlockingInteractions();
		yield return new WaitForSeconds(3);

		// Select world in background
		selectWorld(worldsDropInAnimation.getWorldForWorldId(WorldId.grasslandsWorld));

		inputHandler.stopBlockingInteractions(token);
	}

	private IEnumerator justStartedAnimation() {
		var inputHandler = Camera.main.GetComponent<InputHandler>();
		var token = inputHandler.startBlockingInteractions();
		yield return new WaitForSeconds(2);

		// Enter world
		setWorldInFocus(worldsDropInAnimation.getWorldForWorldId(WorldId.tutorialWorld));

		inputHandler.stopBlockingInteractions(token);
	}

	#endregion
}

[Serializable]
public sealed class LevelIdEvent : UnityEngine.Events.UnityEvent<LevelId> {}
