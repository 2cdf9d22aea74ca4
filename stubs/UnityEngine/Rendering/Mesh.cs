// Stand-in for UnityEngine.Mesh and MeshFilter: vertex data kept in memory, with its bounds.
using System;

namespace UnityEngine {

public sealed class Mesh : Object {
	Vector3[] m_Vertices = new Vector3[0];
	Vector2[] m_UV = new Vector2[0];
	int[] m_Triangles = new int[0];

	public Bounds bounds;
	public Vector3[] vertices {
		// Unity returns a copy of the vertices; this returns the stored array, so writing into it
		// changes the mesh.
		get { return m_Vertices; }
		set {
			value = value ?? new Vector3[0];
			// as Unity: an array too small for the triangles is refused
			foreach (int index in m_Triangles) {
				if (index >= value.Length) { Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array."); return; }
			}
			m_Vertices = value;
		}
	}
	public Vector2[] uv { get { return m_UV; } set { m_UV = value ?? new Vector2[0]; } }
	/// <summary>
	/// Unity refuses triangle indices past the vertex count with an error; this setter takes any
	/// array.
	/// </summary>
	public int[] triangles { get { return m_Triangles; } set { m_Triangles = value ?? new int[0]; } }

	public void MarkDynamic() { }

	public void Clear() {
		m_Vertices = new Vector3[0];
		m_UV = new Vector2[0];
		m_Triangles = new int[0];
	}

	public void RecalculateBounds() {
		if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
		Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
		for (int i = 1; i < m_Vertices.Length; ++i) b.Encapsulate(m_Vertices[i]);
		bounds = b;
	}

	internal Mesh Copy() {
		Mesh m = new Mesh();
		m.name = name;
		m.m_Vertices = (Vector3[])m_Vertices.Clone();
		m.m_UV = (Vector2[])m_UV.Clone();
		m.m_Triangles = (int[])m_Triangles.Clone();
		m.bounds = bounds;
		return m;
	}
}

public sealed class MeshFilter : Component {
	Mesh m_Mesh;
	[NonSerialized] bool mOwnMesh;

	public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; mOwnMesh = false; } }

	public Mesh mesh {
		get {
			if (!mOwnMesh) {
				m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
				mOwnMesh = true;
			}
			return m_Mesh;
		}
		set { m_Mesh = value; mOwnMesh = true; }
	}
}

}
