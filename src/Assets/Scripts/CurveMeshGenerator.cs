/*
 * Builds a flat ribbon mesh along a centripetal Catmull-Rom curve through the given control
 * points, extruded to width by GeometryHelper. Vertices come in left/right pairs, one pair per
 * curve point. Each UpdateMesh call rewrites positions and UVs but rebuilds triangles only when
 * the point count changes. The end queries read the stored extruded lists, so they need a prior
 * UpdateMesh call, and UpdateCollider copies whatever mesh the last update produced.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
public class CurveMeshGenerator : MonoBehaviour {

    public float     width = 8.0f;
    public float     texCoordOffset;
    public bool      backface;

    /// <summary>
    /// These lists are reused on every call to avoid allocating new lists each update.
    /// </summary>
    List<Vector3> mCurve               = new List<Vector3>(2000);
    List<Vector3> mExtrudedCurveLeft   = new List<Vector3>(2000);
    List<Vector3> mExtrudedCurveRight  = new List<Vector3>(2000);
    List<int>     mIndicesList         = new List<int>();

    Vector3[]       mVertices;
    Vector2[]       mUVs;
    int[]           mIndices;

    public void UpdateMesh(List<Vector3> controlPoints, int quality = 10) {
        const int TYPE_CENTRIPETAL = 1;

        CatmullRomSplineSolver.Interpolate(controlPoints, quality, TYPE_CENTRIPETAL, mCurve);

        mExtrudedCurveLeft.Clear();
        mExtrudedCurveRight.Clear();
        GeometryHelper.ExtrudedPointsSimple(mCurve, width, false, mExtrudedCurveLeft, mExtrudedCurveRight);

        List<Vector3> curve = mCurve;
        List<Vector3> extrudedCurveLeft = mExtrudedCurveLeft;
        List<Vector3> extrudedCurveRight = mExtrudedCurveRight;

        MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
        Mesh mesh = mf.mesh;
        if (mesh == null) {
            mf.mesh = new Mesh();
            mesh = mf.mesh;
            mesh.MarkDynamic();
        }

        // Only allocate arrays when needed
        bool generateNewTriangles = false;
        // Arrays are replaced only when the vertex count changes; 50 curve points need 100
        // vertices, and a later call with 50 points reuses them.
        if (mVertices == null || mVertices.Length != curve.Count * 2) {
            generateNewTriangles = true;
            mesh.Clear();
            mVertices = new Vector3[curve.Count * 2];
            mUVs = new Vector2[curve.Count * 2];
        }

        Vector3[] vertices = mVertices;
        Vector2[] uvs = mUVs;

        for (int i = 0; i < curve.Count; i++) {
            vertices[i * 2] = extrudedCurveLeft[i];
            vertices[i * 2 + 1] = extrudedCurveRight[i];
        }

        float accumulatedDistance = 0.0f;
        float worldTileSize = 1.0f / 16.0f;
        // Distance is summed from the last point backward, so v is 0 at the curve's end and grows
        // toward its start. At 1/16 per unit, the texture repeats every 16 world units;
        // texCoordOffset insets u equally from both edges.
        for (int i = curve.Count - 1; i >= 0; i--) {
            if (i != curve.Count - 1)
                accumulatedDistance += (curve[i] - curve[i + 1]).magnitude;
            uvs[i * 2 + 0] = new Vector2(0.0f + texCoordOffset, accumulatedDistance * worldTileSize);
            uvs[i * 2 + 1] = new Vector2(1.0f - texCoordOffset, accumulatedDistance * worldTileSize);
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;

        List<int> indices = mIndicesList;
        if (generateNewTriangles) {
            indices.Clear();
            // Each step joins two consecutive left/right pairs with triangles (i, i+1, i+2) and
            // (i+2, i+1, i+3); backface adds the same triangles with reversed winding. For
            // example, 3 curve points give 4 triangles, or 8 with backface.
            for (int i = 0; i < curve.Count * 2 - 2; i += 2) {
                indices.Add(i);
                indices.Add(i + 1);
                indices.Add(i + 2);
                if (backface) {
                    indices.Add(i);
                    indices.Add(i + 2);
                    indices.Add(i + 1);
                }

                indices.Add(i + 2);
                indices.Add(i + 1);
                indices.Add(i + 3);
                if (backface) {
                    indices.Add(i + 2);
                    indices.Add(i + 3);
                    indices.Add(i + 1);
                }
            }

            mesh.triangles = indices.ToArray();
        }

        mesh.RecalculateBounds();
    }

    public void UpdateCollider() {
        // The old collider is removed and a new one is added so that it takes the current mesh
        // shape.
        Destroy(gameObject.GetComponent<MeshCollider>());
        var collider = gameObject.AddComponent<MeshCollider>();
        collider.sharedMesh = GetComponent<MeshFilter>().mesh;
    }

    /// <summary>
    /// This needs at least one extruded point from a previous UpdateMesh.
    /// </summary>
    public Vector3 BeginningCenter() {
        return (mExtrudedCurveLeft[0] + mExtrudedCurveRight[0]) / 2.0f;
    }

    public Vector3 EndCenter() {
        return (mExtrudedCurveLeft[mExtrudedCurveLeft.Count-1] + mExtrudedCurveRight[mExtrudedCurveRight.Count-1]) / 2.0f;
    }

    public Vector3 EndHeading() {
        return GeometryHelper.Normal2D(mExtrudedCurveLeft[mExtrudedCurveRight.Count-1], mExtrudedCurveRight[mExtrudedCurveLeft.Count-1]);
    }

    void DrawCurve(List<Vector3> curve) {
        for (int i = 0; i < curve.Count -1; i++) {
            Debug.DrawLine(transform.position + curve[i], transform.position + curve[i+1]);
        }
    }
}
