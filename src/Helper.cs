/*
 * Static geometry and hierarchy utilities: evenly spaced points on a circle, shrinking a mesh's
 * radius where something collides with it, and a search through a transform's hierarchy by name.
 */
using UnityEngine;
using System;

public class Helper {

    public static void GetCirclePoints(int count, float radius, out Vector2[] points) {
        points = new Vector2[count];
        // Equal angular steps counterclockwise from angle 0; count 4 with radius 1 gives roughly
        // (1,0), (0,1), (-1,0), (0,-1), and count 0 gives an empty array.
        double increment = 2.0 * Math.PI / count;
        for (int i = 0; i < count; i++) {
            double step = increment * i;
            float x = (radius * (float)Math.Cos(step));
            float y = (radius * (float)Math.Sin(step));
            points[i] = new Vector2(x, y);
        }
    }

    /// <summary>
    /// Moves each vertex toward the object's vertical axis by 99% of the contact's distance from
    /// the object position, in the object's own space, once per contact, so several contacts add up.
    /// </summary>
    public static void ThinOnCollide(GameObject gameObject, Collision col) {
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        Vector3[] vertices = meshFilter.mesh.vertices;
        foreach (ContactPoint cp in col.contacts) {
            Vector3 nearestPoint = gameObject.transform.InverseTransformPoint(cp.point);
            nearestPoint.Set(0, nearestPoint.y, nearestPoint.z);
            // Example: a contact at local y 0, z 0.5 gives a limit of 0.495.
            float distanceMax = Vector3.Distance(nearestPoint, Vector3.zero) * 0.99f;
            for (int i = 0; i < vertices.Length; i++) {
                if (vertices[i].x == 0 && vertices[i].z == 0) continue;
                Vector3 originPoint = new Vector3(0, vertices[i].y, 0);
                // MoveTowards never passes its target, so this caps each vertex's distance from
                // the axis at distanceMax: a vertex 0.6 out drops to 0.495, while one 0.3 out
                // stays where it is.
                vertices[i] = Vector3.MoveTowards(originPoint, vertices[i], distanceMax);
            }
        }
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.RecalculateBounds();
        var mc = gameObject.GetComponent<MeshCollider>();
        // Clearing and reassigning makes the MeshCollider rebuild from the edited vertices.
        mc.sharedMesh = null;
        mc.sharedMesh = meshFilter.mesh;
    }

    public static Transform FindTransform(Transform parent, string name, bool includeInactive = false) {
        if (parent.name == name) {
            return parent;
        }
        // The list includes parent itself; the first match in that order is returned, or null if
        // none matches, and inactive objects are searched only with includeInactive.
        Transform[] transforms = parent.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform transform in transforms) {
            if (transform.name == name) {
                return transform;
            }
        }
        return null;
    }

}
