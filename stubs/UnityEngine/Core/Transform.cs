// Stand-in for UnityEngine.Transform and RectTransform: hierarchy and local/world TRS.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component {
	internal Vector3 mLocalPosition;
	internal Quaternion mLocalRotation = Quaternion.identity;
	internal Vector3 mLocalScale = Vector3.one;
	internal Transform mParent;
	internal List<Transform> mChildren = new List<Transform>();

	public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
	public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
	public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
	public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

	public Vector3 position {
		get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
		set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { Quaternion q = mLocalRotation; for (Transform t = mParent; t != null; t = t.mParent) q = t.mLocalRotation * q; return q; }
		set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	public Vector3 lossyScale {
		get { Vector3 s = mLocalScale; for (Transform t = mParent; t != null; t = t.mParent) s = Vector3.Scale(t.mLocalScale, s); return s; }
	}
	public Vector3 forward { get { return rotation * Vector3.forward; } }

	public Vector3 TransformPoint(Vector3 p) {
		for (Transform t = this; t != null; t = t.mParent) p = t.mLocalRotation * Vector3.Scale(t.mLocalScale, p) + t.mLocalPosition;
		return p;
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		if (mParent != null) p = mParent.InverseTransformPoint(p);
		p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
		return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
	}
	static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

	public Transform parent { get { return mParent; } set { SetParent(value, true); } }
	public int childCount { get { return mChildren.Count; } }
	public Transform GetChild(int index) { return mChildren[index]; }

	public void SetParent(Transform p) { SetParent(p, true); }
	public void SetParent(Transform p, bool worldPositionStays) {
		if (p == mParent) return;
		for (Transform t = p; t != null; t = t.mParent) if (t == this) return;
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		if (mParent != null) mParent.mChildren.Remove(this);
		mParent = p;
		if (p != null) p.mChildren.Add(this);
		if (worldPositionStays) {
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		mGameObject.UpdateActive(p == null || p.gameObject.mActiveInHierarchy);
	}

	public Transform Find(string n) {
		Transform t = this;
		foreach (string part in n.Split('/')) {
			Transform next = null;
			foreach (Transform c in t.mChildren) if (c.name == part) { next = c; break; }
			if (next == null) return null;
			t = next;
		}
		return t;
	}
	public Transform FindChild(string n) { return Find(n); }

	public void Translate(Vector3 translation) { position += rotation * translation; }
	public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
	public void Rotate(Vector3 eulers) { mLocalRotation = mLocalRotation * Quaternion.Euler(eulers); }


}

public class RectTransform : Transform {
	public Vector2 sizeDelta = new Vector2(100, 100);
	public Vector2 pivot = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// Size here is sizeDelta alone; in Unity the rect also spans the distance between the anchors,
	/// which this stub does not have.
	/// </summary>
	public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

	public void GetWorldCorners(Vector3[] corners) {
		Rect r = rect;
		corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
		corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
		corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
		corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
	}
}

}
