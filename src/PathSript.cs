/*
 * Holds a route's waypoints: while gizmos are drawn, the children are copied into target in
 * hierarchy order and joined by lines, with a sphere on every waypoint after the first.
 */
using UnityEngine;

public class PathSript : MonoBehaviour {

    public Transform[] target;

    public Color rayColor = Color.white;

    void OnDrawGizmos()
    {
        int i = 0;
        target = new Transform[transform.childCount];

        foreach (Transform p in transform)
        {
            target[i++] = p;
        }

        

        Gizmos.color = rayColor;
        for (int i2 = 0; i2 < target.Length; i2++)
        {
            Vector3 position = target[i2].position;

            if (i2 > 0)
            {
                Vector3 last = target[i2 - 1].position;

                Gizmos.DrawLine(last, position);
                Gizmos.DrawWireSphere(position, 0.3f);
            }
        }
    }
}
