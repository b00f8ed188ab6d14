/*
 * Builds one segment of a turned workpiece as a cylinder of stacked vertex rings and deforms it as
 * a cutter touches it. Start lays out the rings in two submeshes: every face in submesh 1, and
 * milled faces also in submesh 0. Restore then applies the ring radii stored in SaveStruct.
 * HandleCollision, started by WorkpieceSegmentCollider, pulls the touched rings toward the axis
 * through HandleContact and MoveVerticesTowardsCenter, then pushes the vertices to the mesh and
 * collider a frame later. The static startColliding time lets FixedUpdate hide the parings and
 * clear the cutting speed flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkpieceSegment : MonoBehaviour
{
    public int PieceId;
    public MeshCollider meshCollider;
    private MeshFilter filter;
    /// <summary>
    /// Number of gaps between rings. There are circlesCount + 1 rings, indexed from the top down.
    /// </summary>
    private int circlesCount;
    /// <summary>
    /// Local y of the top ring. Ring j sits at right - stepWidth * j.
    /// </summary>
    private float right;
    private float stepWidth;
    private Vector3[] vertices;
    /// <summary>
    /// Static, so the outline is computed by the first segment that runs Start and is shared by
    /// every segment.
    /// </summary>
    private static Vector2[] circlePoints;
    /// <summary>
    /// circlesIndices[j] holds the vertex index of each angle step on ring j.
    /// </summary>
    private List<int[]> circlesIndices = new List<int[]>();
    /// <summary>
    /// circlesTriangles[j] holds the faces between rings j-1 and j, and their milled state.
    /// </summary>
    private List<CircleTriangles> circlesTriangles = new List<CircleTriangles>();
    /// <summary>
    /// Index list of submesh 0. A ring's faces are appended when it is first milled.
    /// </summary>
    private List<int> milledTriangles = new List<int>();
    /// <summary>
    /// Per-segment guard so that only one HandleCollision waits for its frame at a time.
    /// </summary>
    private bool handlingCollision;
    public static Parings Parings;

    /// <summary>
    /// Maps each milled ring index to its distance from the axis. Restore reads the same shape back
    /// under PieceId.
    /// </summary>
    public Dictionary<int, float> GetSaveData()
    {
        Dictionary<int, float> saveData = new Dictionary<int, float>();

        for (int i = 0; i < circlesTriangles.Count; i++)
        {
            CircleTriangles item = circlesTriangles[i];

            if (!item.Milled)
            {
                continue;
            }

            saveData.Add(i, item.DistanceFromCenter);
        }

        return saveData;
    }

    public void RestoreSaved()
    {
        // Rebuilds the mesh from scratch, and Restore reapplies the stored cuts.
        Start();
    }

    private void InitParings(Color color)
    {
        if (Parings == null)
        {
            Parings = FindObjectOfType<Parings>();
        }

        if (Parings == null)
        {
            return;
        }

        Parings.Init(color);
    }

    // Use this for initialization
    void Start()
    {
        filter = gameObject.GetComponent<MeshFilter>();

        if (meshCollider == null)
        {
            meshCollider = gameObject.GetComponent<MeshCollider>();
        }

        var workpiece = transform.parent.GetComponent<Workpiece>();

        // Cleared so that a rebuild through RestoreSaved starts from empty lists.
        circlesIndices.Clear();
        circlesTriangles.Clear();
        milledTriangles.Clear();

        filter.mesh.Clear();
        filter.mesh.uv = null;

        if (circlePoints == null)
        {
            Helper.GetCirclePoints(12, filter.mesh.bounds.size.x / 2, out circlePoints);
        }

        // One extra point repeats circlePoints[0], so the seam gets its own UVs.
        int circlePointsCount = circlePoints.Length + 1;
        float height = filter.mesh.bounds.size.y * 1.05f;

        // Gap count comes from the parent scale. For example, a scale of 1.5 gives 15 gaps and 16
        // rings.
        circlesCount = Convert.ToInt32((transform.parent.localScale.x) * 10);

        right = filter.mesh.bounds.center.y + height / 2;
        stepWidth = height / circlesCount;

        // Ring vertices are stored column by column per angle step. The top and bottom axis points
        // follow at count - 2 and count - 1.
        int count = circlePointsCount * (circlesCount + 1) + 2;
        int trianglesCount = circlesCount * 6;

        vertices = new Vector3[count];

        List<int> doCutTriangles = new List<int>();
        Vector2[] uvs = new Vector2[vertices.Length];

        for (int i = 0; i < circlePointsCount; i++)
        {
            var next = i < circlePointsCount - 1 ? i + 1 : 0;

            for (int j = 0; j <= circlesCount; j++)
            {
                //init new circle
                if (i == 0)
                {
                    circlesIndices.Add(new int[circlePointsCount]);
                    circlesTriangles.Add(new CircleTriangles(circlePointsCount * 6));

                    if (j == 0)
                    {
                        vertices[count - 2] = new Vector3(filter.mesh.bounds.center.x, right, filter.mesh.bounds.center.z);
                        vertices[count - 1] = new Vector3(filter.mesh.bounds.center.x, right - height, filter.mesh.bounds.center.z);

                        uvs[count - 2] = new Vector2(vertices[count - 2].z, vertices[count - 2].y);
                        uvs[count - 1] = new Vector2(vertices[count - 1].x, vertices[count - 1].z);
                    }
                }

                var point = i >= circlePoints.Length ? circlePoints[0] : circlePoints[i];
                // With circlesCount 10, angle step 2 on ring 3 has index 2 * 11 + 3 = 25.
                var index = i * (circlesCount + 1) + j;

                vertices[index] = new Vector3(point.x, right - (stepWidth * j), point.y);
                circlesIndices[j][i] = index;

                var half = circlePointsCount / 2;
                var diff = Math.Abs(half - i);

                // U advances per ring across segments by PieceId. For circlesCount 10, PieceId 2
                // and ring 4, U is (20 + 4) / 60 = 0.4. V mirrors around the middle angle step.
                uvs[index] = new Vector2((1f / trianglesCount) * ((circlesCount * PieceId) + j), (1f / circlePointsCount) * diff);

                if (j == 0)
                {
                    // The top cap fans to the top axis point only on segment 0, or on every
                    // segment when on the machine. The bottom cap below follows the same rule for
                    // PieceId 5.
                    if (PieceId == 0 || workpiece.IsOnMachine)
                    {
                        doCutTriangles.Add(next * (circlesCount + 1));
                        doCutTriangles.Add(i * (circlesCount + 1));
                        doCutTriangles.Add(count - 2);
                    }

                    if (PieceId == 5 || workpiece.IsOnMachine)
                    {
                        doCutTriangles.Add(count - 1);
                        doCutTriangles.Add((i * (circlesCount + 1) + circlesCount));
                        doCutTriangles.Add((next * (circlesCount + 1) + circlesCount));
                    }
                }
                else
                {
                    // Two triangles per quad between rings j-1 and j. They go into submesh 1 and
                    // are recorded in circlesTriangles[j] for later milling.
                    int index1 = i * (circlesCount + 1) + j;
                    doCutTriangles.Add(index1);
                    circlesTriangles[j].Triangles[(i * 6)] = index1;

                    int index2 = i * (circlesCount + 1) + (j - 1);
                    doCutTriangles.Add(index2);
                    circlesTriangles[j].Triangles[(i * 6) + 1] = index2;

                    int index3 = next * (circlesCount + 1) + (j - 1);
                    doCutTriangles.Add(index3);
                    circlesTriangles[j].Triangles[(i * 6) + 2] = index3;

                    int index4 = next * (circlesCount + 1) + (j - 1);
                    doCutTriangles.Add(index4);
                    circlesTriangles[j].Triangles[(i * 6) + 3] = index4;

                    int index5 = next * (circlesCount + 1) + j;
                    doCutTriangles.Add(index5);
                    circlesTriangles[j].Triangles[(i * 6) + 4] = index5;

                    int index6 = i * (circlesCount + 1) + j;
                    doCutTriangles.Add(index6);
                    circlesTriangles[j].Triangles[(i * 6) + 5] = index6;
                }
            }
        }

        // Off the machine, the stored shape is applied before the first upload, so the normals are
        // computed from it.
        if (!workpiece.IsOnMachine)
        {
            Restore();
        }

        filter.mesh.vertices = vertices;
        filter.mesh.uv = uvs;
        filter.mesh.subMeshCount = 2;
        filter.mesh.SetTriangles(milledTriangles.ToArray(), 0);
        filter.mesh.SetTriangles(doCutTriangles.ToArray(), 1);
        filter.mesh.RecalculateNormals();

        // On the machine, the normals were computed from the uncut cylinder. The stored cuts are
        // applied afterwards, and only the vertices and submesh 0 are updated.
        if (workpiece.IsOnMachine)
        {
            Restore();
            filter.mesh.vertices = vertices;
            filter.mesh.SetTriangles(milledTriangles.ToArray(), 0);
        }

        filter.mesh.RecalculateBounds();
        // Clearing sharedMesh first makes the MeshCollider take up the changed mesh.
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = filter.mesh;
    }

    public void Restore()
    {
        var data = SaveStruct.GetCurrentLevelWorkpieceData(transform.parent.GetComponent<Workpiece>().WorkpieceIndex);

        // Textures come from Resources under the stored material path. Material 0 gets the milled
        // texture for submesh 0, and material 1 gets the default texture for submesh 1.
        Texture2D defaultTexture = (Texture2D)Resources.Load(string.Format("{0}/Default", data.MaterialLocation));
        Texture2D milledTexture = (Texture2D)Resources.Load(string.Format("{0}/Milled", data.MaterialLocation));

        Renderer[] renderers = GetComponents<Renderer>();

        foreach (var renderer in renderers)
        {
            renderer.materials[0].mainTexture = milledTexture;
            renderer.materials[1].mainTexture = defaultTexture;
        }

        InitParings(data.MaterialColor);

        if (data.Data == null || !data.Data.ContainsKey(PieceId))
        {
            return;
        }

        Dictionary<int, float> pieceData = data.Data[PieceId];

        if (pieceData == null)
        {
            return;
        }

        foreach (int index in pieceData.Keys)
        {
            // Stops at the first stored ring index that this mesh does not have.
            if (circlesTriangles.Count <= index)
            {
                break;
            }

            CircleTriangles circle = circlesTriangles[index];

            foreach (int pointIndex in circlesIndices[index])
            {
                Vector3 vertex = vertices[pointIndex];

                // A vertex on the axis has no direction to move along, so it is skipped.
                if (vertex.x == 0 && vertex.z == 0)
                {
                    continue;
                }

                // The local origin, lifted to the vertex height, is the axis point of this ring.
                Vector3 center = gameObject.transform.InverseTransformPoint(gameObject.transform.position);
                center.y = vertex.y;

                float distance = pieceData[index];

                // Places the vertex distance units from the axis, but never beyond its current
                // position. A radius of 0.5 with distance 0.3 becomes 0.3; with distance 0.7 it
                // stays 0.5.
                vertex = Vector3.MoveTowards(center, vertex, distance);
                vertices[pointIndex] = vertex;

                // The Milled check keeps a ring's faces from being appended twice.
                if (!circle.Milled)
                {
                    circle.SetMilled(milledTriangles);
                }

                circle.DistanceFromCenter = distance;
            }
        }
    }

    void FixedUpdate()
    {
        // startColliding is static, so a collision on any segment restarts the timer for all of
        // them. At DateTime.MinValue both checks pass at once.
        var ts = DateTime.Now - startColliding;

        // Parings hide 100 ms after the last handled collision, and the cutting speed flag clears
        // after one second.
        if (Parings != null && ts.TotalMilliseconds > 100)
        {
            Parings.Hide();
        }

        if (ts.TotalMilliseconds > 1000)
        {
            Lathe.CuttingMovementSpeedOn = false;
        }
    }

    public IEnumerator HandleCollision(Collision col)
    {
        if (!Lathe.MotorOn || handlingCollision)
        {
            yield break;
        }

        handlingCollision = true;

        Lathe.CuttingMovementSpeedOn = true;
        startColliding = DateTime.Now;

        // Only the first contact point is processed.
        foreach (var contact in col.contacts)
        {
            HandleContact(contact);
            break;
        }

        // Waits one frame, then uploads the moved vertices and rebuilds the collider. The guard is
        // released only after that.
        yield return null;

        filter.mesh.vertices = vertices;
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = filter.mesh;
        handlingCollision = false;
    }

    void HandleContact(ContactPoint contact)
    {
        var collisionPoint = gameObject.transform.InverseTransformPoint(contact.point);
        // Turns the contact height into a fractional ring index counted from the top. With right
        // 1, y 0.53 and stepWidth 0.1 it is 4.7, which rounds to ring 5.
        var from = (right - collisionPoint.y) / stepWidth;

        bool found = false;
        var roundedFrom = Mathf.RoundToInt(from);

        // Scans toward higher indices (lower rings) from the nearest ring. It stops when a ray
        // finds nothing or the index leaves the range; a start outside the range skips the loop.
        for (int i = roundedFrom; i >= 0 && i < circlesTriangles.Count; i++)
        {
            bool end;

            if (MoveVerticesTowardsCenter(i, out end) && !circlesTriangles[i].Milled)
            {
                circlesTriangles[i].SetMilled(milledTriangles);
                found = true;
            }

            if (end)
            {
                break;
            }
        }

        // Then scans the higher rings, starting one above the nearest, under the same stop rules.
        for (int i = roundedFrom - 1; i >= 0 && i < circlesTriangles.Count; i--)
        {
            bool end;

            if (MoveVerticesTowardsCenter(i, out end) && !circlesTriangles[i].Milled)
            {
                circlesTriangles[i].SetMilled(milledTriangles);
                found = true;
            }

            if (end)
            {
                break;
            }
        }

        // Submesh 0 is uploaded again only when some ring became milled.
        if (!found)
        {
            return;
        }

        if (filter.mesh.subMeshCount != 2)
        {
            filter.mesh.subMeshCount = 2;
        }

        filter.mesh.SetTriangles(milledTriangles.ToArray(), 0);
    }

    /// <summary>
    /// Move vertices in circle towards center until colliding with mesh collider. Try to avoid moving other in detected case
    /// </summary>
    /// <param name="circleIndex"></param>
    /// <returns></returns>
    private bool MoveVerticesTowardsCenter(int circleIndex, out bool end)
    {
        CircleTriangles circle = circlesTriangles[circleIndex];
        end = false;
        var center = gameObject.transform.InverseTransformPoint(gameObject.transform.position);

        bool firstVertex = true;
        float distance = 0;

        foreach (var vertexIndex in circlesIndices[circleIndex])
        {
            var vertex = vertices[vertexIndex];

            if (vertex.x == 0 && vertex.z == 0)
            {
                continue;
            }

            center.y = vertex.y;

            if (firstVertex)
            {
                // The first vertex off the axis sets the depth for the whole ring. A ray from the
                // ring's axis point along world back finds the first collider.
                Ray ray = new Ray(gameObject.transform.TransformPoint(center), Vector3.back);
                RaycastHit hit;

                if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    // No hit sets end, so the caller stops scanning in that direction.
                    end = true;
                    return false;
                }

                // The hit distance less a 0.03 margin becomes the new radius for every vertex on
                // the ring.
                distance = hit.distance - 0.03f;

                // A radius not smaller than the current one removes nothing, so the ring is left
                // unchanged.
                if (distance >= Vector3.Distance(center, vertex))
                {
                    return false;
                }

                firstVertex = false;
            }

            circle.DistanceFromCenter = distance;

            vertex = Vector3.MoveTowards(center, vertex, distance);
            vertices[vertexIndex] = vertex;
        }

        // True means the ring was cut to the new radius. The caller decides whether the ring is
        // newly milled.
        return true;
    }

    private static DateTime startColliding = DateTime.MinValue;

    private class CircleTriangles
    {
        public CircleTriangles(int trianglesCount)
        {
            // Six indices per angle step, which is two triangles per quad.
            Triangles = new int[trianglesCount];
        }

        public float DistanceFromCenter;
        public int[] Triangles;
        public bool Milled { get; private set; }

        public void SetMilled(List<int> milledTriangles)
        {
            milledTriangles.AddRange(Triangles);

            Milled = true;
        }
    }
}
