/*
 * Turns a list of points into a dense polyline along a Catmull-Rom spline in x and y, with z
 * interpolated linearly per segment. The public entry copies the points and adds one extra point
 * at each end. It then builds each segment from four consecutive points and joins the segments
 * without repeating shared endpoints. Static scratch buffers are reused by every call, so a call's
 * intermediate data is overwritten by the next call.
 */
using System.Collections.Generic;
using UnityEngine;

/*****************************************
 * Catmull-Rom Cubic Spline Interpolation
 *****************************************/
public class CatmullRomSplineSolver {

    /// <summary>
    /// Shared scratch buffers avoid allocation on each call.
    /// </summary>
    private static List<Vector3> mVertexScratchPad = new List<Vector3>(2000);
    private static List<Vector3> mIntermediateVertexScratchPad = new List<Vector3>(2000);

    private static float[] mX = new float[4];
    private static float[] mY = new float[4];
    private static float[] mTime = new float[4];

    private int ClampListPos(int pos, List<Vector3> controlPointsList) {
        if (pos < 0)
            pos = controlPointsList.Count - 1;

        return pos % controlPointsList.Count;
    }

    /// <summary>
    /// Connects a list of points using a Catmull-Rom spline. For the single segment [p2, p3] the points [p1, p2, p3, p4] are faded in (parameter t [0, 1]):
    /// For t == 0.0f result will be p2 and for t == 1.0f it will be p3.
    /// Note that points are interpolated linearly along the z axis.
    /// </summary>
    /// <param name="pointsPerSegment">How many points are generated between two given points.</param>
    /// <param name="curveType">0 for uniform, 1 for centripetal, anything else for chordal parameterization.</param>
    public static void Interpolate(List<Vector3> coordinates, int pointsPerSegment, int curveType, List<Vector3> result) {
        List<Vector3> controlPoints = mVertexScratchPad;
        controlPoints.Clear();
        for (int i = 0; i < coordinates.Count; i++)
            controlPoints.Add(coordinates[i]);

        // Fewer than three points can't form a spline, so they are copied through unchanged.
        if (controlPoints.Count < 3) {
            // Nowhere to go really.
            result.Clear();
            for (int i = 0; i < controlPoints.Count; i++)
                result.Add(controlPoints[i]);
            return;
        }

        // First and last points less than 1 unit apart are treated as a closed loop. The
        // second-to-last point is put in front and the second point after the end, so A, B, C, A'
        // becomes C, A, B, C, A', B and the seam is smooth.
        bool wrap = Vector3.Distance(controlPoints[0], controlPoints[controlPoints.Count-1]) < 1.0f;
        if (wrap) {
            Vector3 second = controlPoints[1];
            Vector3 almostLast = controlPoints[controlPoints.Count - 2];
            controlPoints.Insert(0, almostLast);
            controlPoints.Add(second);
        }
        else {
            // An open curve gets phantom end points that mirror the first and last steps; p0 = (0,
            // 0) and p1 = (2, 1) give a front point of (-2, -1).
            float firstDeltaX = controlPoints[1].x - controlPoints[0].x;
            float firstDeltaY = controlPoints[1].y - controlPoints[0].y;
            float capX = controlPoints[0].x - firstDeltaX;
            float capY = controlPoints[0].y - firstDeltaY;
            Vector3 front = new Vector3(capX, capY, controlPoints[0].z);

            int last = controlPoints.Count - 1;
            float secondDeltaX = controlPoints[last].x - controlPoints[last-1].x;
            float secondDeltaY = controlPoints[last].y - controlPoints[last-1].y;
            float capX2 = controlPoints[last].x + secondDeltaX;
            float capY2 = controlPoints[last].y + secondDeltaY;
            Vector3 back = new Vector3(capX2, capY2);
            controlPoints.Insert(0, front);
            controlPoints.Add(back);
        }

        result.Clear();
        // Each segment uses four consecutive points and spans the middle two. After the first
        // segment, its first point duplicates the previous segment's last point and is dropped.
        // Four open points give 6 control points, 3 segments and, with 10 points per segment, 10 +
        // 9 + 9 = 28 points.
        for (int i = 0; i < controlPoints.Count-3; i++) {

            Interpolate(controlPoints, i, pointsPerSegment, curveType, mIntermediateVertexScratchPad);

            List<Vector3> pad = mIntermediateVertexScratchPad;
            if (result.Count > 0)
                pad.RemoveAt(0);
            result.AddRange(pad);
        }
    }

    public static void Interpolate(List<Vector3> points, int index, int pointsPerSegment, int curveType, List<Vector3> result) {
        result.Clear();

        float[] x = mX;
        float[] y = mY;
        float[] time = mTime;

        for (int i = 0; i < 4; i++) {
            x[i] = points[index + i].x;
            y[i] = points[index + i].y;
            time[i] = i;
        }

        // Uniform knots are 0, 1, 2, 3. Centripetal mode spaces knots by the square root of each
        // step's length, since (d²)^0.25 = √d; chordal mode spaces them by the length itself. In
        // these two modes, consecutive points must differ in x or y, or the knot gaps are zero.
        float tstart = 1.0f;
        float tend = 2.0f;
        if (curveType != 0) {
            float total = 0;
            for (int i = 1; i < 4; i++) {
                float dx = x[i] - x[i - 1];
                float dy = y[i] - y[i - 1];
                if (curveType == 1)
                    total += Mathf.Pow(dx * dx + dy * dy, 0.25f);
                else
                    total += Mathf.Pow(dx * dx + dy * dy, 0.5f);
                time[i] = total;
            }

            tstart = time[1];
            tend = time[2];
        }

        // Interpolate linearly the z axis.
        float zs = 0.0f;
        float ze = 0.0f;
        // A NaN z is treated as 0.
        if (!float.IsNaN(points[index + 1].z))
            zs = points[index + 1].z;
        if (!float.IsNaN(points[index + 2].z))
            ze = points[index + 2].z;

        float zd = ze - zs;

        // The segment's ends are copied exactly, with pointsPerSegment - 2 points in between. In
        // uniform mode with 10 points, t runs 1 + i/9.
        int parts = pointsPerSegment - 1;

        result.Add(points[index + 1]);
        for (int i = 1; i < parts; i++) {
            float t = tstart + ((i * (tend - tstart)) / parts);

            float xi = Interpolate(x, time, t);
            float yi = Interpolate(y, time, t);
            float zi = zs + ((zd * i) / parts);

            result.Add(new Vector3(xi, yi, zi));
        }
        result.Add(points[index + 2]);
    }

    /// <summary>
    /// Evaluates the spline by repeated linear blending over the four knots, in pyramidal form. At
    /// t equal to time[1] the result is p[1], and at time[2] it is p[2].
    /// </summary>
    public static float Interpolate(float[] p, float[] time, float t) {
        float L01 = p[0] * (time[1] - t) / (time[1] - time[0]) + p[1] * (t - time[0]) / (time[1] - time[0]);
        float L12 = p[1] * (time[2] - t) / (time[2] - time[1]) + p[2] * (t - time[1]) / (time[2] - time[1]);
        float L23 = p[2] * (time[3] - t) / (time[3] - time[2]) + p[3] * (t - time[2]) / (time[3] - time[2]);
        float L012 = L01 * (time[2] - t) / (time[2] - time[0]) + L12 * (t - time[0]) / (time[2] - time[0]);
        float L123 = L12 * (time[3] - t) / (time[3] - time[1]) + L23 * (t - time[1]) / (time[3] - time[1]);
        float C12 = L012 * (time[2] - t) / (time[2] - time[1]) + L123 * (t - time[1]) / (time[2] - time[1]);

        return C12;
    }
}
