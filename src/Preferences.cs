/*
 * Gives static access to stored settings. Each property reads a field of the save file from Data,
 * and each setter writes that field and saves at once, so every assignment costs a save. The plain
 * static fields live only for the running session and are not written to the save file by this
 * class.
 */
using UnityEngine;

public class Preferences : MonoBehaviour
{
	public static string unlockTrain = null;

	public static int consecutiveCrashes = 0;

	/// <summary>
	/// The numbers matter because soundsEnabled is stored as an int, so renumbering changes how
	/// saved values read back.
	/// </summary>
	public enum SoundSetting
	{
		on = 0,
		noMusic = 1,
		off = 2,
	}

	public static bool didUnlockMoon = false;

	public static bool justStarted {
		get { return Data.data().getSaveFile().justStarted; }
		set
		{
			Data.data().getSaveFile().justStarted = value;
			Data.data().saveData();
		}
	}

	public static WorldId? selectedWorld { 
		get { return Data.data().getSaveFile().selectedWorld; }
		set
		{
			Data.data().getSaveFile().selectedWorld = value;
			Data.data().saveData();
		}
	}


	public static SoundSetting soundsEnabled { 
		// An int outside 0 to 2 still casts without error and gives an unnamed SoundSetting.
		get { return (SoundSetting)Data.data().getSaveFile().soundsEnabled; }
		set
		{
			Data.data().getSaveFile().soundsEnabled = (int)value;
			Data.data().saveData();
		}
	}
	public static bool colorblind { 
		get { return Data.data().getSaveFile().colorblind; }
		set
		{
			Data.data().getSaveFile().colorblind = value;
			Data.data().saveData();
		}
	}
	public static int skin {
		get { return Data.data().getSaveFile().skin; }
		set
		{
			Data.data().getSaveFile().skin = value;
			Data.data().saveData();
		}
	}
	public static bool levelSelectFingerShown{ 
		get { return Data.data().getSaveFile().levelSelectFingerShown; }
		set 
		{ 
			Data.data().getSaveFile().levelSelectFingerShown = value;
			Data.data().saveData();
		}
	}

	public static bool didShowRocketAnimation {
		get { return Data.data().getSaveFile().rocketAnimationShown; }
		set 
		{
			Data.data().getSaveFile().rocketAnimationShown = value;
			Data.data().saveData();
		}
	}
}
