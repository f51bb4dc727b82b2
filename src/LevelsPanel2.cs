/*
 * Builds the level-select overlay: one floating button per level cube and a chain of floating dots
 * per path between cubes, all parented to this panel and tracked in two lists. Level facts (info,
 * rating, availability, suggestion) come through a pluggable data source, and Start installs a
 * default one that reads the global game data if none was assigned. showLevelsRoutine adds the
 * buttons before the paths because path ends are looked up among existing buttons by level id. It
 * then runs the animate-in routine, which reveals buttons in sequence, can replay a just-completed
 * level's rating change and its outgoing paths, and finally selects a suggested level. A shared
 * counter lets a newer animate-in or animate-out cancel that final selection, and animate-out
 * empties the lists at once but destroys the objects only after its animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public sealed class LevelsPanel2 : MonoBehaviour
{
	/// <summary>
	/// Describes a level just finished, so the replay can reset its button to previousRating and
	/// then animate it up to completedRating.
	/// </summary>
	public struct CompletedLevel
	{
		public LevelId levelId;
		public Rating completedRating;
		public Rating previousRating;
	}

	/// <summary>
	/// Supplies every level fact the panel reads. getSuggestedLevel may return null, and then no
	/// button is auto-selected after animate-in.
	/// </summary>
	public interface DataSource
	{
		Level getLevelInfo(LevelId levelId);
		Rating getLevelRating(LevelId levelId);
		bool getLevelAvailable(LevelId levelId);
		LevelId? getSuggestedLevel(LevelId[] levelIds);
	}

	/// <summary>
	/// from and to are null when the path's level number did not match a cube or no button existed
	/// yet for that level; dots are popped in and out in array order.
	/// </summary>
	public struct LevelPath
	{
		public LevelButton from;
		public LevelButton to;
		public FloatingUI[] dots;
	}



	[SerializeField] LevelButton levelButtonPrefab;
	[SerializeField] FloatingUI pathDotPrefab;
	[SerializeField] LevelsPanelFadeout fadeout;
	/// <summary>
	/// Assign before Start to replace the default; Start only fills it while it is still null.
	/// </summary>
	public DataSource dataSource;
	public LevelIdEvent onEnterLevel;

	private List<LevelButton> allButtons = new List<LevelButton>();
	private List<LevelPath> allPaths = new List<LevelPath>();
	/// <summary>
	/// Raised by every animate-in and animate-out. An animate-in routine remembers its own value
	/// and skips the final auto-select if another animation has started since.
	/// </summary>
	private int animationsCount = 0;



	private void Start()
	{
		if (dataSource == null) {
			dataSource = new DefaultDataSource();
		}

		// The prefabs are only templates for Instantiate, so they are hidden here, and each clone
		// is activated explicitly after it is created.
		levelButtonPrefab.gameObject.SetActive(false);
		pathDotPrefab.gameObject.SetActive(false);
	}

	/// <summary>
	/// Falls back to the CameraHandler on the main camera. It then gives the fadeout component
	/// every current button, the selected one and that button's cube, and waits until the fadeout
	/// finishes.
	/// </summary>
	public IEnumerator fadeoutRoutine(CameraHandler camera = null)
	{
		if (camera == null) {
			camera = Camera.main.GetComponent<CameraHandler>();
		}

		LevelButton button = selectedButton();
		yield return fadeout.animateFadeoutRoutine(allButtons.ToArray(), button, levelCubeForButton(button), camera);
	}

	/// <summary>
	/// Creates one active dot per target, each following its point. from and to are resolved
	/// against buttons already added, so a level whose button does not exist yet leaves that end
	/// null.
	/// </summary>
	public void addPath(LevelSelectPathPoint[] targets, LevelId? from, LevelId? to)
	{
		FloatingUI[] dots = new FloatingUI[targets.Length];

		for (int i = 0; i < targets.Length; i++) {
			FloatingUI dot = Instantiate(pathDotPrefab, Vector3.zero, Quaternion.identity, transform);
			dot.gameObject.SetActive(true);
			dot.attachTo(targets[i].gameObject);

			dots[i] = dot;
		}

		LevelButton fromButton = from != null ? buttonForLevelId(from.Value) : null;
		LevelButton toButton = to != null ? buttonForLevelId(to.Value) : null;
		LevelPath path = new LevelPath() {
			from = fromButton,
			to = toButton,
			dots = dots,
		};
		allPaths.Add(path);
	}

	public void showLevels(LevelSelectCube[] cubes, LevelSelectPath[] paths, bool animate = true, Nullable<CompletedLevel> completedLevel = null)
	{
		StartCoroutine(showLevelsRoutine(cubes, paths, animate, completedLevel));
	}
	
	/// <summary>
	/// Without animate, the buttons and dots stay active as created, with no reveal. With animate
	/// and a completed level, that level's replay runs and selectbutton decides the final
	/// auto-select; otherwise the suggested level is always selected.
	/// </summary>
	public IEnumerator showLevelsRoutine(LevelSelectCube[] cubes, LevelSelectPath[] paths, bool animate = true, Nullable<CompletedLevel> completedLevel = null, bool selectbutton = true)
	{
		for (int i = 0; i < cubes.Length; i++) {
			addLevelButton(cubes[i]);
		}

		for (int i = 0; i < paths.Length; i++) {
			LevelSelectPath path = paths[i];

			// Path level numbers are 1-based. For example, levelFrom 3 gives index 2 and refers to
			// cubes[2]; a 0 or a number above cubes.Length gives a null end.
			int fromIndex = path.levelFrom - 1;
			int toIndex = path.levelTo - 1;
			LevelId? fromLevel = fromIndex < 0 || fromIndex >= cubes.Length ? null : (LevelId?)cubes[fromIndex].getLevelId();
			LevelId? toLevel = toIndex < 0 || toIndex >= cubes.Length ? null : (LevelId?)cubes[toIndex].getLevelId();
			
			// Only show paths that the player has unlocked
			if (fromLevel == null || dataSource.getLevelRating(fromLevel.Value) >= Rating.oneStar) {
				addPath(paths[i].points, fromLevel, toLevel);
			}
		}

		if (animate) {
			if (completedLevel != null) {
				CompletedLevel level = completedLevel.Value;
				// Null if no cube here matches the completed level, and then the animate-in
				// routine skips every replay step.
				LevelButton button = buttonForLevelId(level.levelId);
				yield return animateInButtonsRoutine(button, level.completedRating, level.previousRating, selectbutton);
			} else {
				yield return animateInButtonsRoutine(null, Rating.notCompleted, Rating.notCompleted, true);
			}
		}
	}

	/// <summary>
	/// Instantiates an active button, sets its data, rating and availability from the data source,
	/// and makes it follow the cube. The order of addition is the order in which buttons are
	/// revealed later.
	/// </summary>
	public void addLevelButton(LevelSelectCube cube)
	{
		LevelButton button = Instantiate(levelButtonPrefab, Vector3.zero, Quaternion.identity, transform);
		button.gameObject.SetActive(true);

		LevelId levelId = cube.getLevelId();
		Level level = dataSource.getLevelInfo(levelId);
		Rating rating = dataSource.getLevelRating(levelId);
		bool available = dataSource.getLevelAvailable(levelId);

		button.setData(level);
		button.setRating(rating);
		button.setAvailable(available);
		button.gameObject.GetComponent<FloatingUI>().attachTo(cube.gameObject);

		allButtons.Add(button);
	}

	/// <summary>
	/// Brings the opened button to the front of its siblings and deselects all the others, so at
	/// most that one stays selected.
	/// </summary>
	public void didOpenLevel(LevelButton button)
	{
		button.transform.SetAsLastSibling();

		// Deselect all other buttons
		for (int i = 0; i < allButtons.Count; i++) {
			LevelButton levelButton = allButtons[i];
			if (levelButton == button) {
				continue;
			}

			levelButton.setSelected(false);
		}
	}

	/// <summary>
	/// Buttons without a level id raise no event.
	/// </summary>
	public void didEnterLevel(LevelButton button)
	{
		LevelId? level = button.getLevelId();
		if (level != null) {
			onEnterLevel.Invoke(level.Value);
		}
	}

	public void animateInButtons(LevelButton completedLevel = null, Rating completedRating = Rating.notCompleted, Rating previousRating = Rating.notCompleted, bool selectLevel = true)
	{
		StartCoroutine(animateInButtonsRoutine(completedLevel, completedRating, previousRating, selectLevel));
	}

	/// <summary>
	/// Works on snapshots of both lists, so buttons added or cleared while it waits do not change
	/// this run. It hides every button instantly, then activates and animates them in 0.13 s apart
	/// (10 buttons take 1.3 s). For a completed level it then waits 0.5 s, animates the rating,
	/// waits 0.5 s and reveals that level's outgoing paths. After a last 0.15 s it selects the
	/// suggested button only if it is still the newest animation, no button is selected and
	/// selectLevel is true.
	/// </summary>
	public IEnumerator animateInButtonsRoutine(LevelButton completedLevel = null, Rating completedRating = Rating.notCompleted, Rating previousRating = Rating.notCompleted, bool selectLevel = true)
	{
		LevelButton[] buttons = allButtons.ToArray();
		LevelPath[] paths = allPaths.ToArray();

		animationsCount++;
		int animationId = animationsCount;

		// Taken from the snapshot before any waiting, so the suggestion reflects the data as it
		// stood when the routine began.
		LevelButton selectButton = suggestedButton(buttons);

		// Enable paths leading to locked levels
		setPathsVisible(paths, true, completedLevel);

		// Hide the hats that will animate later
		if (completedLevel != null) {
			setInitialHatsBeforeLevelCompleteAnimation(completedLevel, paths, previousRating);
		}

		// Hide all levels again and show them sequentially
		yield return showLevels(buttons, false, false);
		yield return showLevels(buttons, true, true);
		
		if (completedLevel != null) {
			yield return new WaitForSeconds(0.5f);

			// Increase rating for the completed level
			yield return completedLevel.setRatingAnimatedRoutine(previousRating, completedRating);

			yield return new WaitForSeconds(0.5f);

			// Increase the hat tier and show the paths leading to the new levels
			yield return animateTrailingPaths(paths, completedLevel);
		}
		yield return new WaitForSeconds(0.15f);

		// An animate-in or animate-out started meanwhile has raised the counter; stopping here
		// leaves the selection to that newer animation.
		if (animationId != animationsCount) {
			yield break;
		}
		if (selectedButton() != null || !selectLevel) {
			yield break;
		}
		selectButton?.setSelected(true);
	}

	/// <summary>
	/// Puts the completed button back to its previous rating and makes unavailable the destinations
	/// of its outgoing paths whose levels are still unrated, so animateTrailingPaths can visibly
	/// unlock them later. Paths without a destination button are skipped.
	/// </summary>
	private void setInitialHatsBeforeLevelCompleteAnimation(LevelButton completedLevel, LevelPath[] paths, Rating previousRating)
	{
		completedLevel.setRating(previousRating);
		for (int i = 0; i < paths.Length; i++) {
			LevelPath path = paths[i];
			
			if (path.from != completedLevel) {
				continue;
			}
			if (path.to == null) {
				continue;
			}

			LevelId? pathToId = path.to.getLevelId();
			if (pathToId != null && dataSource.getLevelRating(pathToId.Value) > Rating.notCompleted) {
				continue;
			}

			path.to.setAvailable(false);
		}
	}

	/// <summary>
	/// Instant hide deactivates each button. Animated hide calls animateOut 0.05 s apart and leaves
	/// the objects active. Animated show activates each button and animates it in 0.13 s apart, and
	/// plain show only activates.
	/// </summary>
	private IEnumerator showLevels(LevelButton[] buttons, bool show, bool animated)
	{
		for (int i = 0; i < buttons.Length; i++) {
			if (show) {
				buttons[i].gameObject.SetActive(true);
				if (animated) {
					buttons[i].animateIn(0f);
					yield return new WaitForSeconds(0.13f);
				}
			} else {
				if (animated) {
					buttons[i].animateOut();
					yield return new WaitForSeconds(0.05f);
				} else {
					buttons[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Paths leaving the excluded button are hidden whatever visible says. With animated false,
	/// each showPath coroutine never yields, so it completes inside StartCoroutine in this same
	/// frame.
	/// </summary>
	private void setPathsVisible(LevelPath[] paths, bool visible = true, LevelButton excludePathsTrailingButton = null)
	{
		for (int i = 0; i < paths.Length; i++) {
			LevelPath path = paths[i];
			
			bool show = visible;
			if (excludePathsTrailingButton != null && path.from == excludePathsTrailingButton) {
				show = false;
			}
			
			StartCoroutine(showPath(paths[i], show, false));
		}
	}

	/// <summary>
	/// For each path leaving the completed button, in list order: pops its dots in 0.1 s apart,
	/// then sets the destination's availability from the data source (a missing id counts as
	/// available), animates the destination in and pauses 0.2 s. A path with 5 dots takes 0.5 + 0.2
	/// = 0.7 s.
	/// </summary>
	private IEnumerator animateTrailingPaths(LevelPath[] paths, LevelButton completedLevel)
	{
		if (completedLevel == null)
		{ yield break; }
		
		for (int i = 0; i < paths.Length; i++) {
			LevelPath path = paths[i];
			if (path.from != completedLevel) {
				continue;
			}

			yield return showPath(paths[i], true, true);
			
			if (path.to != null) {
				LevelId? toId = path.to.getLevelId();
				path.to.setAvailable(toId == null || dataSource.getLevelAvailable(toId.Value));
				path.to.animateIn(0f);
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Animated mode drives each dot's Pop with !show as the second argument, 0.1 s apart;
	/// non-animated mode only toggles active.
	/// </summary>
	private IEnumerator showPath(LevelPath path, bool show, bool animated)
	{
		for (int i = 0; i < path.dots.Length; i++) {
			if (animated) {
				path.dots[i].GetComponent<Pop>().perform(0f, !show);
				yield return new WaitForSeconds(0.1f);
			} else {
				path.dots[i].gameObject.SetActive(show);
			}
		}
	}

	public void animateOutButtons(LevelButton[] buttons = null, LevelPath[] paths = null)
	{
		StartCoroutine(animateOutButtonsRoutine(buttons, paths));
	}

	/// <summary>
	/// With no arguments it takes everything tracked. The lists are cleared at once, so anything
	/// added during the animation is not destroyed here, and the counter bump stops a pending
	/// animate-in from auto-selecting. Objects are destroyed after the animated hide plus 0.5 s.
	/// </summary>
	public IEnumerator animateOutButtonsRoutine(LevelButton[] buttons = null, LevelPath[] paths = null)
	{
		if (buttons == null) {
			buttons = allButtons.ToArray();
		}
		if (paths == null) {
			paths = allPaths.ToArray();
		}

		allButtons.Clear();
		allPaths.Clear();

		animationsCount++;

		setPathsVisible(paths, false, null);

		yield return showLevels(buttons, false, true);
		yield return new WaitForSeconds(0.5f);

		// After animation has stopped

		for (int i = 0; i < buttons.Length; i++) {
			Destroy(buttons[i].gameObject);
		}

		for (int i = 0; i < paths.Length; i++) {
			for (int j = 0; j < paths[i].dots.Length; j++) {
				Destroy(paths[i].dots[j].gameObject);
			}
		}
	}

	/// <summary>
	/// Returns null when the data source suggests nothing or no button matches the suggested id.
	/// </summary>
	private LevelButton suggestedButton(LevelButton[] buttons)
	{
		LevelId[] levelIds = levelIdsInButtons(buttons);
		LevelId? suggestedLevelId = dataSource.getSuggestedLevel(levelIds);
		return suggestedLevelId == null ? null : buttonForLevelId(suggestedLevelId.Value);
	}

	/// <summary>
	/// Buttons without a level id are skipped, so the result can be shorter than the input.
	/// </summary>
	private LevelId[] levelIdsInButtons(LevelButton[] buttons)
	{
		List<LevelId> result = new List<LevelId>();
		for (int i = 0; i < buttons.Length; i++) {
			LevelId? id = buttons[i].getLevelId();
			if (id == null) {
				continue;
			}

			result.Add(id.Value);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Returns the first selected button in list order, or null.
	/// </summary>
	public LevelButton selectedButton()
	{
		for (int i = 0; i < allButtons.Count; i++) {
			if (allButtons[i].isSelected()) {
				return allButtons[i];
			}
		}
		return null;
	}

	public LevelButton[] levelButtons()
	{
		return allButtons.ToArray();
	}

	/// <summary>
	/// Returns the LevelSelectCube on the object the button's FloatingUI follows, or null when it
	/// follows nothing or that object has no cube.
	/// </summary>
	public LevelSelectCube levelCubeForButton(LevelButton button)
	{
		GameObject attached = button.GetComponent<FloatingUI>().attachedTo;
		return attached?.GetComponent<LevelSelectCube>();
	}

	public void showHatUpgradeStars(LevelButton button)
	{
		LevelSelectCube cube = levelCubeForButton(button);
		cube?.starBurst();
	}

	/// <summary>
	/// Linear search in which the first match wins; returns null when no button has this id.
	/// </summary>
	public LevelButton buttonForLevelId(LevelId levelId)
	{
		for (int i = 0; i < allButtons.Count; i++) {
			LevelId? buttonLevelId = allButtons[i].getLevelId();
			if (buttonLevelId != null && buttonLevelId == levelId) {
				return allButtons[i];
			}
		}
		return null;
	}



	/// <summary>
	/// Forwards every query to the global Data object and its world controller.
	/// </summary>
	private class DefaultDataSource : DataSource
	{
		public Level getLevelInfo(LevelId levelId)
		{
			return Data.data().worldController.levelForId(levelId);
		}

		public Rating getLevelRating(LevelId levelId)
		{
			return Data.data().getRating(levelId);
		}

		public bool getLevelAvailable(LevelId levelId)
		{
			return Data.data().worldController.levelAccessible(levelId);
		}

		public LevelId? getSuggestedLevel(LevelId[] levelIds)
		{
			return Data.data().worldController.suggestedLevelInLevels(levelIds);
		}
	}

}
