// Stand-in for UnityEngine.Collider, BoxCollider, CapsuleCollider, MeshCollider, Collision and Collision2D: colliders as boxes (Mesh ones never touch).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Collider : Component {
	bool m_Enabled = true;
	public bool isTrigger;

	internal static List<Collider> all = new List<Collider>();
	static int sNextId;
	[NonSerialized] internal int id = ++sNextId;

	public Collider() { all.Add(this); }

	public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

	public Rigidbody attachedRigidbody {
		get {
			for (Transform t = transform; t != null; t = t.parent) {
				Rigidbody r = t.GetComponent<Rigidbody>();
				if (r != null) return r;
			}
			return null;
		}
	}

	public Bounds bounds { get { return Renderer.WorldBox(transform, LocalCenter(), LocalSize()); } }

	internal virtual bool touches { get { return true; } }
	internal virtual Vector3 LocalCenter() { return Vector3.zero; }
	internal virtual Vector3 LocalSize() { return Vector3.zero; }
}

public sealed class BoxCollider : Collider {
	public Vector3 center = Vector3.zero;
	public Vector3 size = Vector3.one;

	internal override Vector3 LocalCenter() { return center; }
	internal override Vector3 LocalSize() { return size; }
}

public sealed class CapsuleCollider : Collider {
	public Vector3 center = Vector3.zero;
	public float radius = 0.5f;
	public float height = 2f;
	public int direction = 1;

	internal override Vector3 LocalCenter() { return center; }
	internal override Vector3 LocalSize() {
		float d = radius * 2f, h = Mathf.Max(height, d);
		return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
	}
}

public sealed class MeshCollider : Collider {
	public Mesh sharedMesh;

	internal override bool touches { get { return false; } }
}

/// <summary>
/// Unity's Collision also reports contacts, relative velocity, impulse and the rigidbody; this one
/// carries only the collider and its GameObject.
/// </summary>
public class Collision {
	public Collider collider;
	public GameObject gameObject;
}

/// <summary>
/// Holds nothing here, unlike Unity's, which gives the colliders and contacts of a 2D hit.
/// </summary>
public class Collision2D {
}

}
