// Stand-in for UnityEngine.Quaternion: rotations with Unity's Euler order (Z, then X, then Y) and degrees.
using System;

namespace UnityEngine {

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		axis = axis.normalized;
		double h = angle * Mathf.Deg2Rad * 0.5;
		float s = (float)Math.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
	}
	public static Quaternion Euler(float x, float y, float z) {
		return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	}
	public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

	public Vector3 eulerAngles {
		get {
			float sx = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
			float ex = (float)Math.Asin(sx), ey, ez;
			if (Math.Abs(sx) < 0.99999f) {
				ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
				ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
			} else {
				ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
				ez = 0;
			}
			return new Vector3(Norm(ex * Mathf.Rad2Deg), Norm(ey * Mathf.Rad2Deg), Norm(ez * Mathf.Rad2Deg));
		}
		set { this = Euler(value); }
	}
	static float Norm(float a) { a = Mathf.Repeat(a, 360f); return a >= 359.9999f ? 0f : a; }

	public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
	public static float Angle(Quaternion a, Quaternion b) {
		float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
		return d > 0.999999f ? 0f : (float)(Math.Acos(d) * 2.0 * Mathf.Rad2Deg);
	}
	public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
		float d = Dot(a, b);
		if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
		float ka, kb;
		if (d > 0.9995f) { ka = 1 - t; kb = t; }
		else {
			double th = Math.Acos(d), s = Math.Sin(th);
			ka = (float)(Math.Sin((1 - t) * th) / s); kb = (float)(Math.Sin(t * th) / s);
		}
		Quaternion r = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
		float m = (float)Math.Sqrt(Dot(r, r));
		return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
	}
	public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
		float angle = Angle(from, to);
		if (angle == 0f) return to;
		return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2;
		float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
		float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
		return new Vector3(
			(1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
			(xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z,
			(xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z);
	}
	public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
	public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
	/// <summary>
	/// Unity's Equals compares the four components exactly; this one uses the dot-product tolerance
	/// of ==, so two slightly different rotations count as equal here.
	/// </summary>
	public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
	public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
	public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
}

}
