/*
 * Wraps an integer world number, with named constants for worlds 1 to 25, equality and ordering by
 * number, a price table and a fixed parent mapping. The mapping groups the medieval worlds and the
 * western worlds under one parent each. WorldController uses that mapping to merge a group's
 * ratings and to skip child worlds when looking for completed worlds.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct WorldId
{
	public int id;
	public WorldId(int id)
	{
		this.id = id;
	}

	[System.Serializable]
	public enum State
	{
		locked,
		unlocked,
		oneStar,
		twoStars,
		threeStars
	}

	public static WorldId? fromId(int id)
	{
		// 0 means no world, so it yields null; any other number becomes a WorldId, whether or not
		// it is valid.
		if (id == 0) return null;
		return new WorldId(id);
	}

	public bool validate()
	{
		// Matches the range of the named constants below.
		return id >= 1 && id <= 25;
	}

	public static WorldId rainbowRailWorld = new WorldId(1);
	public static WorldId grasslandsWorld = new WorldId(2);
	public static WorldId tutorialWorld = new WorldId(3);
	public static WorldId winterWorld = new WorldId(4);
	public static WorldId tropicalWorld = new WorldId(5);
	public static WorldId farmlandsWorld = new WorldId(6);
	public static WorldId harvestHaulWorld = new WorldId(7);
	public static WorldId christmasWorld = new WorldId(8);
	public static WorldId industrialWorld = new WorldId(9);
	public static WorldId siloSafariWorld = new WorldId(10);
	public static WorldId woodlandsWorld = new WorldId(11);
	public static WorldId trunkTroubleWorld = new WorldId(12);
	public static WorldId metroWorld = new WorldId(13);
	public static WorldId metroBossWorld = new WorldId(14);
	public static WorldId moonWorld = new WorldId(15);
	public static WorldId rocketWorld = new WorldId(16);
	public static WorldId farawayWorld = new WorldId(17);
	public static WorldId medievalPortalWorld = new WorldId(18);
	public static WorldId medievalForestWorld = new WorldId(19);
	public static WorldId medievalCastleWorld = new WorldId(20);
	public static WorldId medievalDragonWorld = new WorldId(21);
	public static WorldId westernPortalWorld = new WorldId(22);
	public static WorldId westernPrarieWorld = new WorldId(23);
	public static WorldId westernDesertWorld = new WorldId(24);
	public static WorldId westernMausoleumWorld = new WorldId(25);

	public static bool operator == (WorldId id1, WorldId id2)
	{
		// Equality and ordering both use id alone, so two values built from the same number are
		// equal.
		return id1.Equals(id2);
	}

	public static bool operator != (WorldId id1, WorldId id2)
	{
		return !id1.Equals(id2);
	}

	public static bool operator < (WorldId id1, WorldId id2)
	{
		return id1.id < id2.id;
	}

	public static bool operator > (WorldId id1, WorldId id2)
	{
		return id1.id > id2.id;
	}

	public override int GetHashCode()
	{
		return id.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		// Only a boxed WorldId can be equal; null or any other type compares unequal.
		if (obj == null || GetType() != obj.GetType())
		{
			return false;
		}

		var worldId = (WorldId)obj;
		return worldId.id == this.id;
	}

	public static WorldId[] allWorlds()
	{
		// Lists every named world in id order, 1 to 25.
		return new WorldId[]
		{
            rainbowRailWorld,
			grasslandsWorld,
			tutorialWorld,
			winterWorld,
			tropicalWorld,
			farmlandsWorld,
			harvestHaulWorld,
			christmasWorld,
			industrialWorld,
			siloSafariWorld,
			woodlandsWorld,
			trunkTroubleWorld,
			metroWorld,
			metroBossWorld,
			moonWorld,
			rocketWorld,
			farawayWorld,
			medievalPortalWorld,
			medievalForestWorld,
			medievalCastleWorld,
			medievalDragonWorld,
			westernPortalWorld,
			westernPrarieWorld,
			westernDesertWorld,
			westernMausoleumWorld,
		};
	}

	public int price()
	{
		WorldId id = this;
		// Worlds not listed here, such as medievalForestWorld, medievalCastleWorld,
		// westernPrarieWorld and westernDesertWorld, and any unknown id cost 0.
		if (id == rainbowRailWorld) return 600;
		if (id == grasslandsWorld) return 100;
		if (id == tutorialWorld) return 0;
		if (id == winterWorld) return 300;
		if (id == tropicalWorld) return 400;
		if (id == farmlandsWorld) return 500;
		if (id == harvestHaulWorld) return 600;
		if (id == christmasWorld) return 300;
		if (id == industrialWorld) return 600;
		if (id == siloSafariWorld) return 1500;
		if (id == woodlandsWorld) return 1000;
		if (id == trunkTroubleWorld) return 1500;
		if (id == metroWorld) return 1000;
		if (id == metroBossWorld) return 1500;
		if (id == rocketWorld) return 0;
		if (id == moonWorld) return 0;
		if (id == farawayWorld) return 300;

		if (id == medievalPortalWorld) return 3000;
		if (id == westernPortalWorld) return 3000;

		if (id == medievalDragonWorld) return 3000;
		if (id == westernMausoleumWorld) return 3000;

		return 0;
	}

	public static WorldId? parentWorldId(WorldId world)
	{
		// Castle, forest and portal map to medievalDragonWorld, and the western portal, prarie and
		// desert map to westernMausoleumWorld; the two parents and every other world return null.
		if (world == medievalCastleWorld) return medievalDragonWorld;
		if (world == medievalForestWorld) return medievalDragonWorld;
		if (world == medievalPortalWorld) return medievalDragonWorld;
		
		if (world == westernPortalWorld) return westernMausoleumWorld;
		if (world == westernPrarieWorld) return westernMausoleumWorld;
		if (world == westernDesertWorld) return westernMausoleumWorld;
		return null;
	}

	public WorldId parentOrSelf()
	{
		// Returns the group representative: the parent for a child world, otherwise the world
		// itself.
		var parent = parentWorldId (this);
		return parent == null ? this : (WorldId) parent;
	}
}
