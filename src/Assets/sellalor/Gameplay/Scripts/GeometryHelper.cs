/*
 * Planar geometry helpers for polylines in the XY plane: segment intersection tests, offset
 * ("extruded") copies of point lists, centroid, tangent estimate and perpendicular normals. The
 * extrusion routines all build on Normal2D, which turns an edge direction 90 degrees
 * counterclockwise, and the two IntersectionsExist overloads build on the out-parameter
 * SegmentsIntersect. Lists are read with wrap-around indexing, so the last point is treated as the
 * predecessor of the first unless an open path is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GeometryHelper {

    /// <summary>
    /// Rejects early on the X and Y bounding boxes, then solves the two segments parametrically:
    /// k/j is the position along the first segment and h/j along the second, and both must lie in
    /// [0,1] (inclusive, so touching endpoints count). Only x and y of the result are written, so
    /// its z stays 0. Example: (0,0)-(2,2) against (0,2)-(2,0) gives k=-4, j=-8, h=-4, so the
    /// result is (0,0)+(2,2)*0.5 = (1,1).
    /// </summary>
    public static bool SegmentsIntersect(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersection)
    { 
        intersection = Vector3.zero;

        float a1 = p2.x - p1.x;		// x2 - x1
        float b1 = p3.x - p4.x;		// x3 - x4
        float xMin;		// Smaller x of the first segment
        float xMax;		// Larger x of the first segment

        // Bounding box check on X.
        if(a1 < 0)
        {
            xMin = p2.x;
            xMax = p1.x;
        }
        else
        {
            xMax = p2.x;
            xMin = p1.x;
        }

        if(b1 > 0)
        {
            if(xMax < p4.x || p3.x < xMin)
                return false;
        }
        else if(xMax < p3.x || p4.x < xMin)
            return false;

        float e = p2.y - p1.y;		// y2 - y1
        float g = p3.y - p4.y;		// y3 - y4
        float yMin;		// Smaller y of the first segment
        float yMax;		// Larger y of the first segment

        // Bounding box check on Y.
        if(e < 0)
        {
            yMin = p2.y;
            yMax = p1.y;
        }
        else
        {
            yMax = p2.y;
            yMin = p1.y;
        }

        if(g > 0)
        {
            if(yMax < p4.y || p3.y < yMin)
                return false;
        }
        else if(yMax < p3.y || p4.y < yMin)
            return false;

        // Temp values for main calculations
        float d;
        float f;
        float h;
        float j;		// Denominator
        float k;		// Numerator for the first segment

        // a1 = x2 - x1, 
        // e = y2 - y1
        // b1 = x3 - x4
        // g = y3 - y4
        // d = x1 - x3
        // f = y1 - y3
        d = p1.x - p3.x;		// d = x1 - x3
        f = p1.y - p3.y;		// f = y1 - y3

        k = (g * d) - (b1 * f); // k = (g * d) - (b1 * f)
        j = (e * b1) - (a1 * g); // j = (e * b1) - (a1 * g)

        // The sign of j decides the direction of the range test, so the ratio k/j can be checked
        // without dividing.
        if(j > 0)
        {
            if(k < 0 || k > j)
                return false;
        }
        else if(k > 0 || k < j)
            return false;

        h = (a1 * f) - (e * d); // h = (a1 * f) - (e * d)

        // Do a little more sign testing
        if(j > 0)
        {
            if(h < 0 || h > j)
                return false;
        }
        else if(h > 0 || h < j)
            return false;

        // THE FORMULA : 
        // returnX = x1 + ((a1 * k) / j)
        // returnY = y1 + ((e * k) / j)
        if (j == 0)
            return false;

        d = k * a1;
        intersection.x = p1.x + (d / j);

        d = k * e;
        intersection.y = p1.y + (d / j);

        return true;
    }

    // Combines the two segment-points into vectors for easy calculations
    	public static bool SegmentsIntersect(Vector3 start1, Vector3 end1, Vector3 start2, Vector3 end2)
	{
		// Assigning the Vector3 differences to Vector2 drops z, so only the XY projection is
		// tested and no intersection point is computed.
		Vector3 p0 = start1;
		Vector3 p1 = end1;
		
		Vector3 p2 = start2;
		Vector3 p3 = end2;

        Vector2 p0_p1 = p1 - p0;
        Vector2 p2_p3 = p2 - p3;
        Vector2 p2_p0 = p0 - p2;

		float num = (p2_p3.y * p2_p0.x - p2_p3.x * p2_p0.y);
        float den = (p0_p1.y * p2_p3.x - p0_p1.x * p2_p3.y);
        float num2 = p0_p1.x * p2_p0.y - p0_p1.y * p2_p0.x;
        float den2 = p0_p1.y * p2_p3.x - p0_p1.x * p2_p3.y;
		
		bool hasCollided = true;
		if(den == 0.0f || den2 == 0.0f)
        {
            hasCollided = false;
        }
        else
		{								
            if (den > 0)
            {
                if (num < 0 || num > den)
                    hasCollided = false;
            }
            else if (num > 0 || num < den)
                hasCollided = false;

            if (hasCollided && den2 > 0)
            {
                if (num2 < 0 || num2 > den2)
                    hasCollided = false;
            }
            else if (num2 > 0 || num2 < den2)
                hasCollided = false;
		}

		return hasCollided;
	}

    /// <summary>
    /// Each output point is offset along the average of the incoming and outgoing edge normals,
    /// which gives a smooth bend at corners. With loop false the end points reuse themselves as
    /// neighbour; that edge has zero length, its normal is zero, and the average collapses to the
    /// single real edge normal. Results are appended, so the caller should pass an empty list.
    /// </summary>
    public static void ExtrudedPointsWithSmoothNormal(List<Vector3> points, float amount, bool loop, List<Vector3> extrudedPoints)
    {
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 behind;

            if (i == 0)
            {
                behind = points[points.Count - 1];
            }
            else
            {
                behind = points[i - 1];
            }
            Vector3 center = points[i];
            Vector3 ahead = points[(i + 1) % points.Count];

            if (i == 0 && !loop)
            {
                behind = center;
            }

            if (i == points.Count - 1 && !loop)
            {
                ahead = center;
            }

            Vector3 normal1 = Normal2D(behind, center);
            Vector3 normal2 = Normal2D(center, ahead);

            Vector3 normalFinal = (normal1 + normal2) / 2;
            normalFinal.Normalize();

            extrudedPoints.Add(center + normalFinal * amount);
        }
    }

    /// <summary>
    /// Offsets each point along the normal of its incoming edge only. On an open path the first
    /// point has a zero-length incoming edge, so its normal is zero and it is added unmoved.
    /// </summary>
    public static void ExtrudedPointsSimple(List<Vector3> points, float amount, bool loop, List<Vector3> extrudedPoints)
    {

        for (int i = 0; i < points.Count; i++)
        {
            Vector3 behind;

            if (i == 0)
            {
                behind = points[points.Count - 1];
            }
            else
            {
                behind = points[i - 1];
            }
            Vector3 center = points[i];

            if (i == 0 && !loop)
            {
                behind = center;
            }

            Vector3 normalToCenter = Normal2D(behind, center);
            extrudedPoints.Add(center + normalToCenter * amount);
        }
    }

    /// <summary>
    /// Same as the single-list version, but writes a mirrored pair: the left list is offset by
    /// +amount and the right list by -amount along the same normal.
    /// </summary>
    public static void ExtrudedPointsSimple(List<Vector3> points, float amount, bool loop, List<Vector3> extrudedPointsLeft, List<Vector3> extrudedPointsRight)
    {

        for (int i = 0; i < points.Count; i++)
        {
            Vector3 behind;

            if (i == 0)
            {
                behind = points[points.Count - 1];
            }
            else
            {
                behind = points[i - 1];
            }
            Vector3 center = points[i];

            if (i == 0 && !loop)
            {
                behind = center;
            }

            Vector3 normalToCenter = Normal2D(behind, center);
            extrudedPointsLeft.Add(center + normalToCenter * amount);
            extrudedPointsRight.Add(center + normalToCenter * -amount);
        }
    }


    static public List<Vector3> ExtrudedPointsWithSmoothNormal(List<Vector3> points, float amount, bool loop = true)
    {
        List<Vector3> extrudedPoints = new List<Vector3>();
        ExtrudedPointsWithSmoothNormal(points, amount, loop, extrudedPoints);

        return extrudedPoints;
    }



    /// <summary>
    /// Pushes every point straight away from the centroid by amount, which grows a roughly convex
    /// outline; a point lying on the centroid gets a zero direction and stays in place.
    /// </summary>
    static public List<Vector3> ExtrudePointsFromCenter(List<Vector3> points, float amount)
    {
        List<Vector3> extrudedPoints = new List<Vector3>();

        Vector3 center = Center(points);

        for (int i = 0; i < points.Count; i++)
        {
            Vector3 direction = (points[i] - center).normalized;
            extrudedPoints.Add(points[i] + direction * amount);
        }

        return extrudedPoints;
    }

    static public List<Vector3> ExtrudePointsWithDerivativeEstimate(List<Vector3> points, float amount)
    {
        List<Vector3> extrudedPoints = new List<Vector3>();

        for (int i = 0; i < points.Count; i++)
        {
            Vector3 originalPoint = points[i];
            Vector3 derivative = Derivative(points, i);
            // Rotating the tangent 90 degrees about z matches the counterclockwise turn used by
            // Normal2D.
            Vector3 extrude = Quaternion.Euler(0, 0, 90) * derivative;
            extrudedPoints.Add(originalPoint + extrude * amount);
        }

        return extrudedPoints;
    }

    /// <summary>
    /// Sums the Count-2 edges that follow point, wrapping around the list, and divides each by the
    /// running path length, so edges farther along count less. Example with four points and point
    /// 0: edges 0-1 and 1-2 are used, the second divided by both lengths combined. The sum is
    /// returned normalized.
    /// </summary>
    static public Vector3 Derivative(List<Vector3> points, int point)
    {
        Vector3 mainDerivative = Vector3.zero;

        float totalDistance = 0;
        for (int i = point + 1; i < point + points.Count - 1; i++)
        {
            Vector3 p1;
            if (i == 0) p1 = points[points.Count - 1];
            else p1 = points[(i - 1) % points.Count];
            Vector3 p2 = points[(i) % points.Count];

            float dist = Vector3.Distance(p1, p2);
            totalDistance += dist;

            Vector3 derivative = (p2 - p1) / totalDistance;

            mainDerivative += derivative;
        }

        return mainDerivative.normalized;
    }

    static public Vector3 Center(List<Vector3> points)
    {
        Vector3 center = Vector3.zero;

        for (int i = 0; i < points.Count; i++)
        {
            center += points[i];
        }

        // An empty list divides zero by zero, which makes every component NaN.
        return center / (float)points.Count;
    }

    static public Vector3 UnnormalizedNormal2D(Vector3 v1, Vector3 v2)
    {
        // The raw edge vector is turned 90 degrees counterclockwise, (x, y) becomes (-y, x), so
        // its length equals the edge length.
        Vector3 normal = v2 - v1;

        float temp = normal.x;
        normal.x = -normal.y;
        normal.y = temp;

        return normal;
    }

    static public Vector3 Normal2D(Vector3 v1, Vector3 v2)
    {
        Vector3 normal = v2 - v1;

        // Normalizing first gives a unit result; z is kept as the normalized z of the edge.
        normal.Normalize();

        float temp = normal.x;
        normal.x = -normal.y;
        normal.y = temp;

        return normal;

    }


    

    /// <summary>
    /// Tests every segment against every other one, using the wrap-around index so each pair is
    /// checked in both orders, and stops at the first hit. ends must have at least as many entries
    /// as beginnings.
    /// </summary>
    static public bool IntersectionsExist(List<Vector3> beginnings, List<Vector3> ends)
    {
        //beginning count is the same as end count

        //intersection check with self points
        for (int i = 0; i < beginnings.Count; i++)
        {
            for (int j = i + 1; j < i + beginnings.Count; j++)
            {
                int trueJ = j % beginnings.Count;

                Vector3 intersectionPoint = Vector3.zero;

                if (SegmentsIntersect(beginnings[i],
                                           ends[i],
                                           beginnings[trueJ],
                                           ends[trueJ],
                                           out intersectionPoint)
                   )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Treats points as a closed polygon, with edge i running from point i to point i+1.
    /// </summary>
    static public bool IntersectionsExist(List<Vector3> points)
    {
        for (int i = 0; i < points.Count; i++)
        {
            // j starts at i+2 and stops before i+Count-1, so the edge itself and its two
            // neighbours, which share an endpoint and would always touch, are skipped. Example
            // with five points and i=0: only edges 2-3 and 3-4 are tested. With fewer than four
            // points no pair is tested and the result is false.
            for (int j = i + 2; j < i + points.Count - 1; j++)
            {
                Vector3 start1 = points[(i + 0) % points.Count];
                Vector3 end1 = points[(i + 1) % points.Count];

                Vector3 start2 = points[(j + 0) % points.Count];
                Vector3 end2 = points[(j + 1) % points.Count];

                Vector3 intersectionPoint = Vector3.zero;

                if (GeometryHelper.SegmentsIntersect(start1,
                                                     end1,
                                                     start2,
                                                     end2,
                                                     out intersectionPoint)
                   )
                {
                    return true;
                }
            }
        }

        return false;
    }
}
