// Stand-in for UnityEngine.Color: an RGBA value with Unity's named colours.
using System;

namespace UnityEngine {

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
	public static Color white { get { return new Color(1, 1, 1, 1); } }
	public static Color red { get { return new Color(1, 0, 0, 1); } }
	public static Color Lerp(Color x, Color y, float t) {
		t = Mathf.Clamp01(t);
		return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}
	/// <summary>
	/// Each channel must match exactly here, whereas Unity's == treats two colours as equal when
	/// they differ by only a tiny amount.
	/// </summary>
	public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
	public static bool operator !=(Color x, Color y) { return !(x == y); }
	public override bool Equals(object o) { return o is Color && this == (Color)o; }
	public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
	public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

}
