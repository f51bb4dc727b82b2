/*
 * Keeps the CampaignWorld children of this object, collected in the editor by OnValidate. It
 * offers lookups by world or level id, plus group animations that call dropDownWorld on each world
 * with timing based on its distance from the origin.
 */
using UnityEngine;

public sealed class DropInWorlds : MonoBehaviour
{
	[SerializeField]
	private CampaignWorld[] worlds;

	void OnValidate ()
	{
		worlds = GetComponentsInChildren<CampaignWorld> ();
	}

	public CampaignWorld[] getWorlds ()
	{
		return worlds;
	}
	

	/// <summary>
	/// Both lookups scan in order, return the first match, and return null when nothing matches.
	/// </summary>
	public CampaignWorld getWorldForWorldId(WorldId worldId)
	{
		for(var i=0; i<worlds.Length; i++) {
			if (worlds[i].getWorldId() == worldId)
			{
				return worlds[i];
			}
		}
		return null;
	}

	public CampaignWorld getWorldForLevelId(LevelId levelId)
	{
		for (var i = 0; i < worlds.Length; i++)
		{
			if (worlds[i].containsLevel(levelId))
			{
				return worlds[i];
			}
		}
		return null;
	}
	
	public void dropDownWorlds() {
		for(var i=0; i<worlds.Length; i++) {
			dropDownWorld(worlds [i]);
		}
	}

	public void dropDownWorld (CampaignWorld world) {
		// The first argument grows with distance from the origin, so outer worlds lag: a world 300
		// units out gets 3.2, and one at the origin gets 0.2.
		world.dropDownWorld (Vector3.Distance(world.transform.position, Vector3.zero) / 100f + 0.2f, 1f, 140f);
	}

	public void pullUpWorlds (CampaignWorld inFocusWorld) {
		for (var i = 0; i < worlds.Length; i++) {
			CampaignWorld world = worlds [i];
			pullUpWorld (world, world == inFocusWorld);
		}
	}
	
	void pullUpWorld (CampaignWorld world, bool fast) {
		world.dropDownWorld (
			fast ? 0.2f : Vector3.Distance (world.transform.position, Vector3.zero) / 100f + 0.2f,
			fast ? 0.5f : 2f,
			fast ? -25 : -140
			);
	}
}
