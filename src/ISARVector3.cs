/*
 * Replaces each exactly-zero component with 1e-06; for example (0, 2, 0) becomes (1e-06, 2,
 * 1e-06).
 */
using UnityEngine;

public class ISARVector3
{
    public static Vector3 nonzero(Vector3 v)
    {
        return new Vector3(v.x == 0 ? 1e-06f : v.x, v.y == 0 ? 1e-06f : v.y, v.z == 0 ? 1e-06f : v.z);
    }
}
