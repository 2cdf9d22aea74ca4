// Stand-in for UnityEngine.Object: Unity null semantics, Instantiate (deep copy), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public class Object {
	internal string mName = "";
	internal bool mDestroyed;

	public string name { get { return GetName(); } set { SetName(value); } }
	internal virtual string GetName() { return mName; }
	internal virtual void SetName(string value) { mName = value; }

	public static bool operator ==(Object a, Object b) {
		bool an = (object)a == null || a.mDestroyed, bn = (object)b == null || b.mDestroyed;
		if (an || bn) return an && bn;
		return ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return o != null; }
	public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && mDestroyed; }
	public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
	public override string ToString() { return name + " (" + GetType().FullName + ")"; }

	public static void Destroy(Object obj) {
		if (obj != null) PlayerLoop.sPendingDestroy.Add(obj);
	}

	public static void DontDestroyOnLoad(Object target) {
		GameObject go = target as GameObject ?? (target as Component)?.gameObject;
		// Marks any object here, child or root; Unity applies this only to root GameObjects and
		// warns for others.
		if (go != null) go.mDontDestroyOnLoad = true;
	}

	internal static IEnumerable<T> AllActive<T>() where T : class {
		List<GameObject> all = GameObject.sAll;
		for (int i = 0; i < all.Count; i++) {
			GameObject go = all[i];
			if (go.mDestroyed || !go.mActiveInHierarchy) continue;
			List<Component> cs = go.mComponents;
			for (int j = 0; j < cs.Count; j++) {
				T t = cs[j] as T;
				if (t != null && !cs[j].mDestroyed) yield return t;
			}
		}
	}

	public static T Instantiate<T>(T original) where T : Object {
		if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
		GameObject src = original as GameObject ?? (original as Component)?.gameObject;
		if (src == null) {
			// Here other objects get a shallow field copy, so arrays and lists stay shared with
			// the original; Unity copies their serialized data.
			Object copy = (Object)original.MemberwiseClone();
			copy.mName = original.mName + "(Clone)";
			return (T)copy;
		}
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		GameObject.sHoldDepth++;
		GameObject clone;
		try {
			clone = CloneObject(src, null, map);
			foreach (KeyValuePair<object, object> kv in map) {
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map, 0);
			}
			clone.mName = src.mName + "(Clone)";
			Transform st = src.transform, ct = clone.transform;
			ct.position = st.position;
			ct.rotation = st.rotation;
			ct.localScale = st.lossyScale;
		} finally {
			GameObject.ReleaseHeld();
		}
		return (T)map[original];
	}

	static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map) {
		GameObject go = new GameObject(src.mName, src.transform is RectTransform ? new Type[] { typeof(RectTransform) } : null);
		go.mTag = src.mTag;
		go.layer = src.layer;
		go.mActiveSelf = src.mActiveSelf;
		Transform st = src.transform, t = go.transform;
		map[src] = go;
		map[st] = t;
		if (st is RectTransform) CopyFields(st, t, map, 0);
		t.mLocalPosition = st.mLocalPosition;
		t.mLocalRotation = st.mLocalRotation;
		t.mLocalScale = st.mLocalScale;
		if (parent != null) { t.mParent = parent; parent.mChildren.Add(t); }
		for (int i = 0; i < src.mComponents.Count; i++) {
			Component c = src.mComponents[i];
			if (c is Transform || c.mDestroyed) continue;
			Component n = go.CreateComponent(c.GetType());
			Behaviour b = c as Behaviour;
			if (b != null) ((Behaviour)n).mEnabled = b.mEnabled;
			map[c] = n;
		}
		for (int i = 0; i < st.mChildren.Count; i++) CloneObject(st.mChildren[i].gameObject, t, map);
		return go;
	}

	static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

	static FieldInfo[] CopiedFields(Type type) {
		FieldInfo[] result;
		if (sFields.TryGetValue(type, out result)) return result;
		var list = new List<FieldInfo>();
		bool engine = type.Assembly == typeof(Object).Assembly;
		for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
				list.Add(f);
			}
		}
		result = list.ToArray();
		sFields[type] = result;
		return result;
	}

	static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
		foreach (FieldInfo f in CopiedFields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
	}

	static bool IsSerializable(Type type) {
		if (type.Assembly == typeof(object).Assembly || type.Assembly.GetName().Name.StartsWith("System")) return false;
		for (Type t = type; t != typeof(object); t = t.BaseType) if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
		return false;
	}

	static object CloneValue(object v, Dictionary<object, object> map, int depth) {
		if (v == null || v is string || v.GetType().IsValueType) return v;
		object mapped;
		if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
		Type type = v.GetType();
		if (v is Array) {
			Array a = (Array)v;
			Array r = Array.CreateInstance(type.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
			return r;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
			IList l = (IList)v, r = (IList)Activator.CreateInstance(type);
			for (int i = 0; i < l.Count; i++) r.Add(CloneValue(l[i], map, depth));
			return r;
		}
		if (v is Delegate) {
			Delegate result = null;
			foreach (Delegate d in ((Delegate)v).GetInvocationList()) {
				Delegate n = d;
				if (d.Target != null && map.TryGetValue(d.Target, out mapped)) n = Delegate.CreateDelegate(type, mapped, d.Method);
				result = Delegate.Combine(result, n);
			}
			return result;
		}
		if (depth < 10 && IsSerializable(type)) {
			object r = RuntimeHelpers.GetUninitializedObject(type);
			ConstructorInfo ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ci != null) ci.Invoke(r, null);
			CopyFields(v, r, map, depth + 1);
			return r;
		}
		// Values of other types, such as dictionaries, are shared by original and copy here; Unity
		// doesn't serialize them, so its copy keeps what its own construction gave.
		return v;
	}
}

}
