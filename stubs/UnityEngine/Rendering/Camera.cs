// Stand-in for UnityEngine.Camera: a view over the 640 x 1136 screen, perspective unless made orthographic; converts world, screen and viewport points.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public sealed class Camera : Behaviour {
	public bool orthographic;
	public float orthographicSize = 5f;
	public float fieldOfView = 60f;
	public int cullingMask = -1;

	internal static List<Camera> all = new List<Camera>();

	public Camera() { all.Add(this); }

	public float aspect { get { return (float)Screen.width / Screen.height; } }

	// half the view's height at a depth in front of the camera
	float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

	public static Camera main {
		get {
			for (int i = 0; i < all.Count; ++i) {
				Camera c = all[i];
				if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
			}
			return null;
		}
	}

	internal static void Prune() { all.RemoveAll(c => c == null); }

	/// <summary>
	/// Unlike Unity, the camera's rotation plays no part: the view always looks along +z from
	/// transform.position, so a turned camera still maps points as if it were unturned.
	/// </summary>
	public Vector3 WorldToViewportPoint(Vector3 p) {
		Vector3 c = transform.position;
		float h = HalfHeight(p.z - c.z), w = h * aspect;
		return new Vector3((p.x - c.x) / (2f * w) + 0.5f, (p.y - c.y) / (2f * h) + 0.5f, p.z - c.z);
	}

	public Vector3 ViewportToWorldPoint(Vector3 v) {
		Vector3 c = transform.position;
		float h = HalfHeight(v.z), w = h * aspect;
		return new Vector3(c.x + (v.x - 0.5f) * 2f * w, c.y + (v.y - 0.5f) * 2f * h, c.z + v.z);
	}

	public Vector3 WorldToScreenPoint(Vector3 p) {
		Vector3 v = WorldToViewportPoint(p);
		return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
	}

	public Vector3 ScreenToWorldPoint(Vector3 s) {
		return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
	}

	internal bool Sees(Bounds b, int layer) {
		if ((cullingMask & (1 << (layer & 31))) == 0) return false;
		Vector3 c = transform.position;
		float h = HalfHeight(b.center.z - c.z), w = h * aspect;
		Vector3 mn = b.min, mx = b.max;
		return mx.x >= c.x - w && mn.x <= c.x + w && mx.y >= c.y - h && mn.y <= c.y + h;
	}

	internal static bool AnySees(Bounds b, int layer) {
		for (int i = 0; i < all.Count; ++i) {
			Camera c = all[i];
			if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.Sees(b, layer)) return true;
		}
		return false;
	}
}

}
