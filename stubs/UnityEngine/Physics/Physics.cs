// Stand-in for UnityEngine.Physics and LayerMask: gravity, layer pairs, and the fixed step that moves bodies and reports contacts (colliders as boxes turned about z).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public struct LayerMask {
	static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Sky" };

	/// <summary>
	/// Layer names come from a fixed built-in table here; Unity reads them from the project's layer
	/// settings, so custom layers give -1.
	/// </summary>
	public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sNames, layerName); }
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	static int[] sIgnored = new int[32];

	struct Entry {
		public Collider c; public Rigidbody rb; public GameObject go; public int layer;
		public Vector3 min, max, center;
		public Vector2 ax, ay;
		public float ex, ey;
	}

	static List<Entry> sEntries = new List<Entry>();
	static HashSet<long> sTouching = new HashSet<long>(), sNow = new HashSet<long>();
	static List<Entry> sEnterA = new List<Entry>(), sEnterB = new List<Entry>();

	public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
		if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) { Debug.LogError("Layer numbers must be between 0 and 31"); return; }
		if (ignore) { sIgnored[layer1] |= 1 << layer2; sIgnored[layer2] |= 1 << layer1; }
		else { sIgnored[layer1] &= ~(1 << layer2); sIgnored[layer2] &= ~(1 << layer1); }
	}


	/// <summary>
	/// Unlike Unity, every collider is treated as a box turned only about z. Contacts between two
	/// rigidbodies are reported but never pushed apart, and only OnTriggerEnter and
	/// OnCollisionEnter are sent, never the Stay or Exit messages.
	/// </summary>
	internal static void Simulate(float dt) {
		Rigidbody.all.RemoveAll(r => r == null);
		Collider.all.RemoveAll(c => c == null);
		Camera.Prune();

		for (int i = 0; i < Rigidbody.all.Count; ++i) {
			Rigidbody r = Rigidbody.all[i];
			if (r.gameObject.activeInHierarchy) r.Integrate(dt);
		}

		sEntries.Clear();
		for (int i = 0; i < Collider.all.Count; ++i) {
			Collider c = Collider.all[i];
			if (!c.enabled || !c.touches || !c.gameObject.activeInHierarchy) continue;
			sEntries.Add(Make(c));
		}

		sNow.Clear();
		sEnterA.Clear();
		sEnterB.Clear();
		for (int i = 0; i < sEntries.Count; ++i) {
			for (int j = i + 1; j < sEntries.Count; ++j) {
				Entry a = sEntries[i], b = sEntries[j];
				if (a.rb == null && b.rb == null) continue;
				if (a.rb == b.rb || (sIgnored[a.layer] & (1 << b.layer)) != 0) continue;
				long key = a.c.id < b.c.id ? ((long)a.c.id << 32) | (uint)b.c.id : ((long)b.c.id << 32) | (uint)a.c.id;
				bool was = sTouching.Contains(key);
				float slack = was ? 0.01f : 0f;
				if (!Overlap(a, b, slack)) continue;
				sNow.Add(key);
				if (!a.c.isTrigger && !b.c.isTrigger) {
					if (b.rb == null) PushOut(j, i);
					else if (a.rb == null) PushOut(i, j);
				}
				if (!was) { sEnterA.Add(a); sEnterB.Add(b); }
			}
		}
		HashSet<long> t = sTouching; sTouching = sNow; sNow = t;

		for (int i = 0; i < sEnterA.Count; ++i) {
			Entry a = sEnterA[i], b = sEnterB[i];
			if (!a.go.activeInHierarchy || !b.go.activeInHierarchy) continue;
			if (a.rb != null && !a.rb.isKinematic && (b.rb == null || b.rb.isKinematic)) { Entry s = a; a = b; b = s; }
			if (a.c.isTrigger || b.c.isTrigger) {
				Send(a, "OnTriggerEnter", b.c);
				Send(b, "OnTriggerEnter", a.c);
			} else {
				Send(a, "OnCollisionEnter", new Collision { collider = b.c, gameObject = b.go });
				Send(b, "OnCollisionEnter", new Collision { collider = a.c, gameObject = a.go });
			}
		}
	}

	static Entry Make(Collider c) {
		Transform t = c.transform;
		Vector3 s = t.lossyScale, size = c.LocalSize();
		Quaternion q = t.rotation;
		Entry e = new Entry { c = c, rb = c.attachedRigidbody, go = c.gameObject, layer = c.gameObject.layer & 31 };
		e.center = Renderer.Point(t, c.LocalCenter());
		e.ax = q * Vector3.right;
		e.ay = q * Vector3.up;
		e.ex = Mathf.Abs(size.x * s.x) * 0.5f;
		e.ey = Mathf.Abs(size.y * s.y) * 0.5f;
		Vector3 ext = new Vector3(Mathf.Abs(e.ax.x) * e.ex + Mathf.Abs(e.ay.x) * e.ey, Mathf.Abs(e.ax.y) * e.ex + Mathf.Abs(e.ay.y) * e.ey, Mathf.Abs(size.z * s.z) * 0.5f);
		e.min = e.center - ext;
		e.max = e.center + ext;
		return e;
	}

	static bool Overlap(Entry a, Entry b, float slack) {
		if (!(a.min.x < b.max.x + slack && b.min.x < a.max.x + slack
			&& a.min.y < b.max.y + slack && b.min.y < a.max.y + slack
			&& a.min.z <= b.max.z + slack && b.min.z <= a.max.z + slack)) return false;
		Vector2 d = b.center - a.center;
		return Within(a, b, d, a.ax, slack) && Within(a, b, d, a.ay, slack) && Within(a, b, d, b.ax, slack) && Within(a, b, d, b.ay, slack);
	}

	static bool Within(Entry a, Entry b, Vector2 d, Vector2 axis, float slack) {
		float ra = a.ex * Mathf.Abs(Dot(a.ax, axis)) + a.ey * Mathf.Abs(Dot(a.ay, axis));
		float rb = b.ex * Mathf.Abs(Dot(b.ax, axis)) + b.ey * Mathf.Abs(Dot(b.ay, axis));
		return Mathf.Abs(Dot(d, axis)) < ra + rb + slack;
	}

	static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

	/// <summary>
	/// A moving body is pushed out of a static collider along the shorter axis of box overlap and
	/// its velocity into it is zeroed, with none of the friction or physic material handling of
	/// Unity's solver.
	/// </summary>
	static void PushOut(int wall, int moving) {
		Entry w = sEntries[wall], m = sEntries[moving];
		Rigidbody rb = m.rb;
		if (rb.isKinematic) return;
		float left = m.max.x - w.min.x, right = w.max.x - m.min.x, down = m.max.y - w.min.y, up = w.max.y - m.min.y;
		if (left <= 0f || right <= 0f || down <= 0f || up <= 0f) return;
		float px = left < right ? -left : right, py = down < up ? -down : up;
		Vector3 push = Mathf.Abs(px) < Mathf.Abs(py) ? new Vector3(px, 0f, 0f) : new Vector3(0f, py, 0f);
		rb.transform.position += push;
		Vector3 v = rb.velocity;
		if (push.x != 0f && v.x * push.x < 0f) v.x = 0f;
		if (push.y != 0f && v.y * push.y < 0f) v.y = 0f;
		rb.velocity = v;
		for (int k = 0; k < sEntries.Count; ++k) {
			Entry e = sEntries[k];
			if (e.rb != rb) continue;
			e.min += push;
			e.max += push;
			e.center += push;
			sEntries[k] = e;
		}
	}

	static void Send(Entry e, string message, object arg) {
		GameObject target = e.rb != null ? e.rb.gameObject : e.go;
		if (target != null) target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}

}
