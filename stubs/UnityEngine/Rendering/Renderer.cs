// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer and LineRenderer: they keep their values and draw nothing.
using System;

namespace UnityEngine {

public class Renderer : Component {
	bool m_Enabled = true;
	Material m_Material;
	[NonSerialized] bool mOwnMaterial;
	public int sortingOrder;

	public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

	public Material sharedMaterial { get { return m_Material; } set { m_Material = value; mOwnMaterial = false; } }

	public Material material {
		get {
			if (!mOwnMaterial) {
				m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Standard"));
				mOwnMaterial = true;
			}
			return m_Material;
		}
		set { m_Material = value; mOwnMaterial = false; }
	}

	/// <summary>
	/// Worked out on each read from bounds, layer and active state; Unity's isVisible instead
	/// reports whether any camera rendered the object.
	/// </summary>
	public bool isVisible { get { return m_Enabled && drawn && gameObject.activeInHierarchy && Camera.AnySees(bounds, gameObject.layer); } }

	public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	internal virtual bool drawn { get { return true; } }

	internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size) {
		Vector3 s = t.lossyScale;
		Vector3 e = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
		Quaternion q = t.rotation;
		Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
		Vector3 ext = new Vector3(
			Mathf.Abs(ax.x) * e.x + Mathf.Abs(ay.x) * e.y + Mathf.Abs(az.x) * e.z,
			Mathf.Abs(ax.y) * e.x + Mathf.Abs(ay.y) * e.y + Mathf.Abs(az.y) * e.z,
			Mathf.Abs(ax.z) * e.x + Mathf.Abs(ay.z) * e.y + Mathf.Abs(az.z) * e.z);
		return new Bounds(Point(t, center), ext * 2f);
	}

	internal static Vector3 Point(Transform t, Vector3 local) {
		return t.position + t.rotation * Vector3.Scale(local, t.lossyScale);
	}
}

public class SpriteRenderer : Renderer {
	public Sprite sprite;
	public Color color = Color.white;

	internal override bool drawn { get { return sprite != null; } }

	public override Bounds bounds {
		get {
			if (sprite == null) return base.bounds;
			Bounds b = sprite.bounds;
			return WorldBox(transform, b.center, b.size);
		}
	}
}

public class MeshRenderer : Renderer {
	internal override bool drawn { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null; } }

	public override Bounds bounds {
		get {
			MeshFilter f = GetComponent<MeshFilter>();
			if (f == null || f.sharedMesh == null) return base.bounds;
			Bounds b = f.sharedMesh.bounds;
			return WorldBox(transform, b.center, b.size);
		}
	}
}

public class LineRenderer : Renderer {
	public bool useWorldSpace = true;
	public Color startColor = Color.white, endColor = Color.white;
	[NonSerialized] Vector3[] m_Positions;

	public void SetVertexCount(int count) {
		if (m_Positions != null && m_Positions.Length == count) return;
		Vector3[] p = new Vector3[Math.Max(0, count)];
		if (m_Positions != null) Array.Copy(m_Positions, p, Math.Min(p.Length, m_Positions.Length));
		m_Positions = p;
	}
	public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

	internal override bool drawn { get { return m_Positions != null && m_Positions.Length > 1; } }

	public override Bounds bounds {
		get {
			if (m_Positions == null || m_Positions.Length == 0) return base.bounds;
			Bounds b = new Bounds(Pos(0), Vector3.zero);
			for (int i = 1; i < m_Positions.Length; ++i) b.Encapsulate(Pos(i));
			return b;
		}
	}

	Vector3 Pos(int i) { return useWorldSpace ? m_Positions[i] : Point(transform, m_Positions[i]); }
}

}
