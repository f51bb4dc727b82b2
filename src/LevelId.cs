/*
 * A value type that names a level by world and level number. Its string form is "world-level", for
 * example "4-1", and the scene name adds a "world " prefix. Both parsers accept the prefix. The
 * constructor expects a well-formed string, while fromString returns null on any malformed input.
 */
using UnityEngine;

[System.Serializable]
public struct LevelId
{
    public WorldId world;
    public int level;

    public LevelId(WorldId world, int level)
    {
        this.world = world;
        this.level = level;
    }

    /// <summary>
    /// A string without exactly two parts is logged, and the indexing or int.Parse that follows
    /// then throws.
    /// </summary>
    public LevelId(string str)
    {
        if (str.StartsWith("world "))
        {
            str = str.Substring("world ".Length);
        }
        string[] components = str.Split('-');
        if (components.Length != 2)
        {
            Debug.Log("Invalid level string: `" + str + "`");
        }
        world = new WorldId(int.Parse(components[0]));
        level = int.Parse(components[1]);
    }

    public static bool operator ==(LevelId id1, LevelId id2)
    {
        return id1.Equals(id2);
    }

    public static bool operator !=(LevelId id1, LevelId id2)
    {
        return !id1.Equals(id2);
    }

    public override int GetHashCode()
    {
        // Equal ids always produce equal sums, which keeps hashing consistent with Equals.
        return world.GetHashCode() + level.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (Object.ReferenceEquals(obj, null) || this.GetType() != obj.GetType())
        {
            return false;
        }
        LevelId other = (LevelId)obj;
        return other.world == world && other.level == level;
    }

    /// <summary>
    /// "world 4-1" and "4-1" both parse. Null, "4-1-2" or "4-x" return null.
    /// </summary>
    public static LevelId? fromString(string str)
    {
        if (str == null) return null;
        if (str.StartsWith("world "))
        {
            str = str.Substring("world ".Length);
        }
        string[] components = str.Split('-');
        if (components.Length != 2) return null;
        int worldNumber;
        if (!int.TryParse(components[0], out worldNumber)) return null;
        int levelNumber;
        if (!int.TryParse(components[1], out levelNumber)) return null;
        return new LevelId(new WorldId(worldNumber), levelNumber);
    }

    public override string ToString()
    {
        return world.id + "-" + level;
    }

    /// <summary>
    /// Prefixes the "world-level" string, so world 4 level 1 becomes the scene "world 4-1".
    /// </summary>
    public string sceneName()
    {
        return "world " + ToString();
    }
}
