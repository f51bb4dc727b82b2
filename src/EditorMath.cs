using UnityEngine;

public static class EditorMath
{
    /// <summary>
    /// Grid cell size in world units.
    /// </summary>
    const float GRID_SIZE = 0.5f;

    /// <summary>
    /// Sets values of vector
    /// if null, keeps previous value
    /// </summary>
    public static Vector3 set(this Vector3 vector, float? x = null, float? y = null, float? z = null)
    {
        return new Vector3()
        {
            x = x ?? vector.x,
            y = y ?? vector.y,
            z = z ?? vector.z
        };
    }
    /// <summary>
    /// "Wraps" from 0 to limit
    /// </summary>
    public static float wrapRotation(this float rotation, float limit = 360f)
    {
        return Mathf.Repeat(rotation, limit);
    }
    /// <summary>
    /// Sets axis of vector to be positive or negative, if not null
    /// </summary>
    private static Vector3 setFlip(this Vector3 vector, bool? x = null, bool? y = null, bool? z = null)
    {
        return new Vector3()
        {
            x = x != null ? (x.Value ? -Mathf.Abs(vector.x) : Mathf.Abs(vector.x)) : vector.x,
            y = y != null ? (y.Value ? -Mathf.Abs(vector.y) : Mathf.Abs(vector.y)) : vector.y,
            z = z != null ? (z.Value ? -Mathf.Abs(vector.z) : Mathf.Abs(vector.z)) : vector.z
        };
    }
    /// <summary>
    /// Flipping always mirrors on the X axis.
    /// </summary>
    public static Vector3 setFlip(this Vector3 vector, bool flip)
    {
        return setFlip(vector, x: flip);
    }
    /// <summary>
    /// Floors to the cell corner and drops height. For example x = 1.3 gives floor(2.6) / 2 = 1.0,
    /// and x = -0.2 gives -0.5.
    /// </summary>
    public static Vector3 snapVectorToGrid(this Vector3 position)
    {
        float cellsPerUnit = 1 / GRID_SIZE;

        return new Vector3()
        {
            x = Mathf.Floor(position.x * cellsPerUnit) / cellsPerUnit,
            y = 0,
            z = Mathf.Floor(position.z * cellsPerUnit) / cellsPerUnit
        };
    }
}
