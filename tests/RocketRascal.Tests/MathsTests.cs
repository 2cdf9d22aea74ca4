/*
 * Unit tests for the spline solver, the curve mesh generator, the extrusion and segment
 * intersection helpers, and the bouncing number interpolator, all using Unity vector types under
 * xUnit. Each test builds its own input points and checks the results against coordinates worked
 * out by hand. The second test reuses one output list across three Interpolate calls, and its
 * counts show that each call replaces the list's contents rather than appending.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MathsTests
{
	/// <summary>
	/// Compares by distance with a tolerance of 1e-3, so float rounding and the square-root results
	/// below still pass.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void SplineRunsThroughEveryControlPointWithZLinear(int curveType)
	{
		var points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 20, 4), new Vector3(30, 10, 8), new Vector3(40, 40, 0) };
		var curve = new List<Vector3>();

		CatmullRomSplineSolver.Interpolate(points, 5, curveType, curve);

		// With 5 per span, each of the 3 spans adds 4 samples, and the final control point is
		// added once more, giving 13.
		Assert.Equal(3 * 4 + 1, curve.Count);
		for (int i = 0; i < points.Count; i++)
		{
			Near(points[i], curve[i * 4]);
		}
		// curve[5] is one quarter into the second span, so a linear z from 4 to 8 gives 5.
		Assert.Equal(5f, curve[5].z, 3);
		// A sample halfway through the first span must fall strictly between the x values of its
		// two control points.
		Assert.InRange(curve[2].x, 0.1f, 9.9f);
	}

	[Fact]
	public void SplineKeepsALineStraightClosesALoopAndCopiesTooFewPoints()
	{
		var curve = new List<Vector3>();
		CatmullRomSplineSolver.Interpolate(new List<Vector3> { new Vector3(0, 0), new Vector3(10, 0), new Vector3(20, 0) }, 5, 0, curve);
		Assert.Equal(9, curve.Count);
		for (int i = 0; i < curve.Count; i++)
		{
			// The three collinear points must give evenly spaced samples 2.5 apart, with no
			// overshoot.
			Near(new Vector3(i * 2.5f, 0), curve[i]);
		}

		var loop = new List<Vector3> { new Vector3(0, 0), new Vector3(10, 0), new Vector3(10, 10), new Vector3(0, 10), new Vector3(0, 0.5f) };
		// The 5 loop points and 4 per span give 4 spans of 3 steps each, so the curve has 13
		// points.
		CatmullRomSplineSolver.Interpolate(loop, 4, 1, curve);
		Assert.Equal(4 * 3 + 1, curve.Count);
		for (int i = 0; i < loop.Count; i++)
		{
			Near(loop[i], curve[i * 3]);
		}
		// The sample between (0,0) and (10,0) must dip below y = 0, as the assertion message says
		// a closed curve does.
		Assert.True(curve[1].y < -0.01f, "a closed curve bends out around its first corner");

		// Two points are too few to interpolate, so the output must equal the input exactly.
		CatmullRomSplineSolver.Interpolate(new List<Vector3> { new Vector3(1, 2), new Vector3(3, 4) }, 10, 1, curve);
		Assert.Equal(new List<Vector3> { new Vector3(1, 2), new Vector3(3, 4) }, curve);
	}

	[Fact]
	public void CurveMeshRebuildsItsTrianglesForAShorterCurve()
	{
		CurveMeshGenerator generator = new GameObject("Worm").AddComponent<CurveMeshGenerator>();
		var points = new List<Vector3> { new Vector3(0, 0), new Vector3(0, 30), new Vector3(5, 60), new Vector3(0, 90) };
		generator.UpdateMesh(points, 4);
		points.RemoveAt(3);
		// The second call has 3 points, so 2 spans of 3 steps give 7 curve points with two
		// vertices each.
		generator.UpdateMesh(points, 4);
		Mesh mesh = generator.GetComponent<MeshFilter>().mesh;
		Assert.Equal((2 * 3 + 1) * 2, mesh.vertices.Length);
		// The highest triangle index must be the last vertex, so no triangle still points into the
		// longer first mesh.
		Assert.Equal(mesh.vertices.Length - 1, System.Linq.Enumerable.Max(mesh.triangles));
	}

	[Fact]
	public void ExtrusionOffsetsEachPointByTheAmountAlongItsNormal()
	{
		var line = new List<Vector3> { new Vector3(0, 0), new Vector3(10, 0), new Vector3(20, 0) };
		var left = new List<Vector3>();
		var right = new List<Vector3>();
		// Without looping, the first point gets no offset, while later points move by 3 along the
		// normal to the left and right.
		GeometryHelper.ExtrudedPointsSimple(line, 3, false, left, right);
		Near(new Vector3(0, 0), left[0]);
		Near(new Vector3(10, 3), left[1]);
		Near(new Vector3(10, -3), right[1]);
		Near(new Vector3(20, 3), left[2]);

		var looped = new List<Vector3>();
		GeometryHelper.ExtrudedPointsSimple(line, 3, true, looped);
		// With looping on, the first point is offset too, here to (0,-3).
		Near(new Vector3(0, -3), looped[0]);

		var corner = new List<Vector3> { new Vector3(0, 0), new Vector3(10, 0), new Vector3(10, 10) };
		List<Vector3> smooth = GeometryHelper.ExtrudedPointsWithSmoothNormal(corner, 2, false);
		Near(new Vector3(0, 2), smooth[0]);
		// The corner point moves 2 along the bisector of its two edge normals, which is (-√2, √2).
		Near(new Vector3(10 - Mathf.Sqrt(2), Mathf.Sqrt(2)), smooth[1]);
		Near(new Vector3(8, 10), smooth[2]);

		var square = new List<Vector3> { new Vector3(1, 1), new Vector3(-1, 1), new Vector3(-1, -1), new Vector3(1, -1) };
		// Each corner lies √2 from the centre, so growing it by √2 along that direction doubles it
		// to (±2, ±2).
		List<Vector3> grown = GeometryHelper.ExtrudePointsFromCenter(square, Mathf.Sqrt(2));
		Near(new Vector3(2, 2), grown[0]);
		Near(new Vector3(-2, -2), grown[2]);

		var straight = new List<Vector3> { new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0) };
		Near(new Vector3(0, 5), GeometryHelper.ExtrudePointsWithDerivativeEstimate(straight, 5)[0]);
	}

	[Fact]
	public void SegmentIntersectionFindsCrossingsOnlyWithinBothSegments()
	{
		Vector3 at;
		Assert.True(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 4), new Vector3(0, 4), new Vector3(4, 0), out at));
		Near(new Vector3(2, 2), at);
		// Swapping the ends of both segments must give the same crossing point.
		Assert.True(GeometryHelper.SegmentsIntersect(new Vector3(4, 4), new Vector3(0, 0), new Vector3(4, 0), new Vector3(0, 4), out at));
		Near(new Vector3(2, 2), at);
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(1, 1), new Vector3(5, 0), new Vector3(6, 1), out at));
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(1, 1), new Vector3(0, 5), new Vector3(1, 6), out at));
		// The lines would cross at (2,2), but the second segment stops at (1.5, 2.5) first.
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 4), new Vector3(0, 4), new Vector3(1.5f, 2.5f), out at));
		// Identical, overlapping segments do not count as an intersection.
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 0), new Vector3(0, 0), new Vector3(4, 0), out at));

		Assert.True(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 4), new Vector3(0, 4), new Vector3(4, 0)));
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 4), new Vector3(0, 4), new Vector3(1.5f, 2.5f)));
		Assert.False(GeometryHelper.SegmentsIntersect(new Vector3(0, 0), new Vector3(4, 0), new Vector3(0, 1), new Vector3(4, 1)));

		var square = new List<Vector3> { new Vector3(0, 0), new Vector3(2, 0), new Vector3(2, 2), new Vector3(0, 2) };
		var bowTie = new List<Vector3> { new Vector3(0, 0), new Vector3(2, 2), new Vector3(2, 0), new Vector3(0, 2) };
		Assert.False(GeometryHelper.IntersectionsExist(square));
		Assert.True(GeometryHelper.IntersectionsExist(bowTie));
		Assert.True(GeometryHelper.IntersectionsExist(new List<Vector3> { new Vector3(0, 0), new Vector3(0, 4) }, new List<Vector3> { new Vector3(4, 4), new Vector3(4, 0) }));
		Assert.False(GeometryHelper.IntersectionsExist(new List<Vector3> { new Vector3(0, 0), new Vector3(0, 1) }, new List<Vector3> { new Vector3(4, 0), new Vector3(4, 1) }));
	}

	[Theory]
	[InlineData(0f, 10f, 8f)]
	[InlineData(10f, 0f, 2f)]
	public void BounceInterpolatorBouncesBetweenEntryAndEndThenRestsAtTheEnd(float start, float end, float entry)
	{
		// Once value first reaches end, it must stay between end and entry, touch entry again and
		// finish at end.
		var bounce = new NumberBounceInterpolator(start, end, entry, 10f, 5f, 2);
		float low = Mathf.Min(end, entry), high = Mathf.Max(end, entry);
		bool reachedEnd = false, backAtEntry = false;
		for (int i = 0; i < 60; i++)
		{
			bounce.Update(0.1f);
			reachedEnd |= bounce.value == end;
			if (reachedEnd)
			{
				Assert.InRange(bounce.value, low, high);
				backAtEntry |= bounce.value == entry;
			}
		}
		Assert.True(backAtEntry);
		Assert.Equal(end, bounce.value);

		// Reset must put value back to start.
		bounce.Reset();
		Assert.Equal(start, bounce.value);

		var endless = new NumberBounceInterpolator(start, end, entry, 10f, 5f, -1);
		// The bounds start inverted, so only the sampled values can set them.
		float endlessLow = high, endlessHigh = low;
		for (int i = 0; i < 100; i++)
		{
			endless.Update(0.1f);
			// After 60 steps the endless bounce must reach both bounds exactly.
			if (i >= 60)
			{
				endlessLow = Mathf.Min(endlessLow, endless.value);
				endlessHigh = Mathf.Max(endlessHigh, endless.value);
			}
		}
		Assert.Equal(low, endlessLow);
		Assert.Equal(high, endlessHigh);
	}
}
