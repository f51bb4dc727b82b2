using UnityEngine;

[System.Serializable]
public class Level
{
	public LevelId levelId;
	public int timeLimit;
	public int passengerTarget;
	public LevelId[] dependencies;
	public LevelId[] nextLevelRaw;
	public WorldId worldId;
	
	public string freeGift;
	
	/// <summary>
	/// Round-trips nextLevel through its string form; assigning null clears nextLevelRaw to an
	/// empty array.
	/// </summary>
	public string nextLevelString {
		get { return nextLevel.HasValue ? nextLevel.ToString() : null; }
		set { nextLevel = value == null ? null : LevelId.fromString (value); }
	}

	// Note: If we require parallel nextLevels we can add more.
	// In the same way, if we only in some cases allow a player to
	// continute to the next levelId, we can do so.
	public LevelId? nextLevel {
		get { return nextLevelRaw != null && nextLevelRaw.Length > 0 ? (LevelId?) nextLevelRaw [0] : null; }
		set { nextLevelRaw = value.HasValue ? new LevelId[] { value.Value } : new LevelId [0]; }
	}

	public string levelName {
		get { return titleLocalizationKey.localized (titleLocalizationKey); }
	}

	/// <summary>
	/// Entries are joined and split on ", " exactly, so a list written by hand with a different
	/// separator will not parse.
	/// </summary>
	public string dependencyString {
		get {
			var strings = new string[dependencies.Length];
			for(int i = 0; i < strings.Length; i++) {
				strings [i] = dependencies [i].ToString ();
			}
			return string.Join (", ", strings);
		}
		set {
			var strings = value.Split (new string[] {", "}, System.StringSplitOptions.RemoveEmptyEntries);
			var ids = new LevelId[strings.Length];
			for(int i = 0; i < ids.Length; i++) {
				var id = LevelId.fromString (strings [i]);
				if (id.HasValue) {
					ids [i] = id.Value;
				} else {
					// If any entry fails to parse, the whole assignment is dropped and the old
					// dependencies are kept.
					return;
				}
			}
			dependencies = ids;
		}
	}

	/// <summary>
	/// For world 2 level 3 this yields "world 2-3 title".
	/// </summary>
	public string titleLocalizationKey {
		get { return "world " + levelId.world.id + "-" + levelId.level + " title"; }
	}
}
