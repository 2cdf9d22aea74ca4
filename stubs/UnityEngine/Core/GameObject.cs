// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public sealed class GameObject : Object {
	internal static List<GameObject> sAll = new List<GameObject>();
	internal static List<GameObject> sHeld = new List<GameObject>();
	internal static int sHoldDepth;
	[ThreadStatic] internal static GameObject sConstructing;

	internal List<Component> mComponents = new List<Component>();
	internal Transform mTransform;
	internal string mTag = "Untagged";
	internal bool mActiveSelf = true, mActiveInHierarchy, mHeld, mDying, mDontDestroyOnLoad;
	/// <summary>
	/// A plain field with no check here; Unity's layer setter accepts only 0 to 31 and logs an
	/// error otherwise.
	/// </summary>
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) : this(name, null) { }
	public GameObject(string name, params Type[] components) {
		mName = name;
		bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
		mTransform = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
		sAll.Add(this);
		if (sHoldDepth > 0) { mHeld = true; sHeld.Add(this); }
		else UpdateActive(true);
		if (components != null) {
			foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
	}

	public Transform transform { get { return mTransform; } }
	public GameObject gameObject { get { return this; } }
	/// <summary>
	/// Any string is stored here; Unity throws when the tag is not defined in the Tag Manager.
	/// </summary>
	public string tag { get { return mTag; } set { mTag = value; } }
	public bool activeSelf { get { return mActiveSelf; } }
	public bool activeInHierarchy { get { return mActiveInHierarchy; } }

	public void SetActive(bool value) {
		if (mActiveSelf == value) return;
		mActiveSelf = value;
		Transform p = mTransform.mParent;
		UpdateActive(p == null || p.gameObject.mActiveInHierarchy);
	}

	internal void UpdateActive(bool parentActive) {
		bool now = parentActive && mActiveSelf && !mHeld && !mDying && !mDestroyed;
		if (now == mActiveInHierarchy) return;
		var changed = new List<GameObject>();
		Mark(now, changed);
		Notify(now, changed);
	}

	void Mark(bool active, List<GameObject> changed) {
		if (mActiveInHierarchy == active || (active && (!mActiveSelf || mHeld || mDying || mDestroyed))) return;
		mActiveInHierarchy = active;
		changed.Add(this);
		List<Transform> ch = mTransform.mChildren;
		for (int i = 0; i < ch.Count; i++) ch[i].gameObject.Mark(active, changed);
	}

	static void Notify(bool active, List<GameObject> changed) {
		foreach (GameObject go in changed) {
			for (int i = 0; i < go.mComponents.Count && go.mActiveInHierarchy == active; i++) {
				if (active) PlayerLoop.Activate(go.mComponents[i]); else PlayerLoop.Deactivate(go.mComponents[i]);
			}
		}
	}

	internal static void ReleaseHeld() {
		if (--sHoldDepth > 0) return;
		List<GameObject> held = new List<GameObject>(sHeld), changed = new List<GameObject>();
		sHeld.Clear();
		foreach (GameObject go in held) go.mHeld = false;
		foreach (GameObject go in held) {
			Transform p = go.mTransform.mParent;
			if (p == null || p.gameObject.mActiveInHierarchy) go.Mark(true, changed);
		}
		Notify(true, changed);
	}

	internal Component CreateComponent(Type type) {
		GameObject prev = sConstructing;
		sConstructing = this;
		try {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			return c;
		} finally {
			sConstructing = prev;
		}
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

	public Component AddComponent(Type type) {
		if (type == typeof(RectTransform)) return MakeRectTransform();
		foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
			foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
				if (req != null && GetComponent(req) == null) AddComponent(req);
			}
		}
		Component c = CreateComponent(type);
		if (mActiveInHierarchy) PlayerLoop.Activate(c);
		return c;
	}

	RectTransform MakeRectTransform() {
		if (mTransform is RectTransform) return (RectTransform)mTransform;
		Transform old = mTransform;
		RectTransform rt = (RectTransform)CreateComponent(typeof(RectTransform));
		mComponents.Remove(rt);
		mComponents[mComponents.IndexOf(old)] = rt;
		rt.mLocalPosition = old.mLocalPosition;
		rt.mLocalRotation = old.mLocalRotation;
		rt.mLocalScale = old.mLocalScale;
		rt.mParent = old.mParent;
		if (old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
		rt.mChildren = old.mChildren;
		foreach (Transform c in rt.mChildren) c.mParent = rt;
		old.mDestroyed = true;
		mTransform = rt;
		return rt;
	}

	internal Component GetComponent(Type type) {
		for (int i = 0; i < mComponents.Count; i++) if (type.IsInstanceOfType(mComponents[i])) return mComponents[i];
		return null;
	}

	public T GetComponent<T>() {
		for (int i = 0; i < mComponents.Count; i++) if (mComponents[i] is T) return (T)(object)mComponents[i];
		return default(T);
	}

	public T GetComponentInChildren<T>() {
		if (!mActiveInHierarchy) return default(T);
		T t = GetComponent<T>();
		if (t != null) return t;
		List<Transform> ch = mTransform.mChildren;
		for (int i = 0; i < ch.Count; i++) {
			t = ch[i].gameObject.GetComponentInChildren<T>();
			if (t != null) return t;
		}
		return default(T);
	}

	public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) {
		result.Clear();
		Collect(includeInactive, result);
	}

	void Collect<T>(bool includeInactive, List<T> result) {
		if (!includeInactive && !mActiveInHierarchy) return;
		for (int i = 0; i < mComponents.Count; i++) if (mComponents[i] is T) result.Add((T)(object)mComponents[i]);
		List<Transform> ch = mTransform.mChildren;
		for (int i = 0; i < ch.Count; i++) ch[i].gameObject.Collect(includeInactive, result);
	}

	/// <summary>
	/// Only whole names match here; Unity also reads a name containing "/" as a path down the
	/// hierarchy.
	/// </summary>
	public static GameObject Find(string name) {
		for (int i = 0; i < sAll.Count; i++) {
			GameObject go = sAll[i];
			if (go.mActiveInHierarchy && !go.mDestroyed && go.mName == name) return go;
		}
		return null;
	}

	public void SendMessage(string methodName, object value, SendMessageOptions options) {
		if (!PlayerLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
		bool found = false;
		for (Transform t = mTransform; t != null; t = t.mParent) found |= PlayerLoop.SendMessage(t.gameObject, methodName, value);
		if (!found && options == SendMessageOptions.RequireReceiver)
			Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}
}

}
