// Stand-in for UnityEngine.Rect and UnityEngine.Bounds: 2D rectangles and axis-aligned boxes.
using System;

namespace UnityEngine {

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	/// <summary>
	/// Unity's xMin, yMin, xMax and yMax can also be set, moving that edge; here all four are
	/// read-only.
	/// </summary>
	public float xMin { get { return x; } }
	public float yMin { get { return y; } }
	public float xMax { get { return x + width; } }
	public float yMax { get { return y + height; } }
	public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
}

public struct Bounds {
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
	public Vector3 min { get { return center - extents; } }
	public Vector3 max { get { return center + extents; } }
	public bool Contains(Vector3 p) {
		Vector3 a = min, b = max;
		return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
	}
	public bool Intersects(Bounds o) {
		Vector3 a = min, b = max, c = o.min, d = o.max;
		return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
	}
	public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
	public void Encapsulate(Bounds o) { Encapsulate(o.min); Encapsulate(o.max); }
	public void SetMinMax(Vector3 mn, Vector3 mx) { extents = (mx - mn) * 0.5f; center = mn + extents; }
	public override string ToString() { return string.Format("Center: {0}, Extents: {1}", center, extents); }
}

}
