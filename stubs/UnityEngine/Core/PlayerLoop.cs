// Stand-in for Unity's player loop: script messages by reflection, Start/FixedUpdate/Update/LateUpdate, Invoke, Destroy, scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

/// <summary>
/// Runs script messages on a simulated clock: each Frame call advances unscaled time by exactly
/// 1/60 s and game time by timeScale/60, with fixed steps caught up from that. Unity instead
/// measures real elapsed time and caps deltaTime at maximumDeltaTime.
/// </summary>
internal static class PlayerLoop {
	class Messages {
		public MethodInfo awake, onEnable, onDisable, start, update, lateUpdate, fixedUpdate, onDestroy;
	}
	struct Timer { public MonoBehaviour target; public string method; public double time; }

	static readonly Dictionary<Type, Messages> sMessages = new Dictionary<Type, Messages>();
	static readonly Dictionary<(Type, string), MethodInfo[]> sNamed = new Dictionary<(Type, string), MethodInfo[]>();
	static List<Component> sUpdate = new List<Component>(), sLateUpdate = new List<Component>(), sFixedUpdate = new List<Component>();
	static List<Component> sStartQueue = new List<Component>();
	static List<Timer> sTimers = new List<Timer>();
	internal static List<Object> sPendingDestroy = new List<Object>();
	internal static string sPendingScene, sActiveScene = "";
	internal static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();

	const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static MethodInfo Find(Type type, string name) {
		for (Type t = type; t != null && t != typeof(Component); t = t.BaseType) {
			foreach (MethodInfo m in t.GetMethods(kFlags)) if (m.Name == name && m.GetParameters().Length == 0) return m;
		}
		return null;
	}

	static Messages For(Type type) {
		Messages m;
		if (sMessages.TryGetValue(type, out m)) return m;
		m = new Messages {
			awake = Find(type, "Awake"), onEnable = Find(type, "OnEnable"), onDisable = Find(type, "OnDisable"),
			start = Find(type, "Start"), update = Find(type, "Update"), lateUpdate = Find(type, "LateUpdate"),
			fixedUpdate = Find(type, "FixedUpdate"), onDestroy = Find(type, "OnDestroy"),
		};
		sMessages[type] = m;
		return m;
	}

	static void Call(object target, MethodInfo m, object[] args) {
		if (m == null) return;
		try {
			m.Invoke(target, args);
		} catch (TargetInvocationException e) {
			Debug.LogError(e.InnerException);
		}
	}

	internal static void Activate(Component c) {
		if (c.mDestroyed) return;
		Messages m = For(c.GetType());
		if (!c.mAwoken) {
			c.mAwoken = true;
			if (m.update != null) sUpdate.Add(c);
			if (m.lateUpdate != null) sLateUpdate.Add(c);
			if (m.fixedUpdate != null) sFixedUpdate.Add(c);
			Call(c, m.awake, null);
			if (c.mDestroyed || !c.mGameObject.mActiveInHierarchy) return;
		}
		if (!c.mLive && c.IsEnabledForMessages()) {
			c.mLive = true;
			Call(c, m.onEnable, null);
			if (!c.mStarted && !c.mStartQueued) { c.mStartQueued = true; sStartQueue.Add(c); }
		}
	}

	internal static void Deactivate(Component c) {
		if (!c.mLive) return;
		c.mLive = false;
		Call(c, For(c.GetType()).onDisable, null);
	}

	internal static bool SendMessage(GameObject go, string name, object value) {
		bool found = false;
		Component[] cs = go.mComponents.ToArray();
		foreach (Component c in cs) {
			if (c.mDestroyed) continue;
			MethodInfo[] ms;
			var key = (c.GetType(), name);
			if (!sNamed.TryGetValue(key, out ms)) {
				var list = new List<MethodInfo>();
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType) {
					foreach (MethodInfo mi in t.GetMethods(kFlags)) if (mi.Name == name && mi.GetParameters().Length <= 1) list.Add(mi);
				}
				ms = list.ToArray();
				sNamed[key] = ms;
			}
			MethodInfo best = null;
			foreach (MethodInfo mi in ms) {
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = mi; break; }
				if (ps.Length == 0 && best == null) best = mi;
			}
			if (best == null) continue;
			found = true;
			Call(c, best, best.GetParameters().Length == 1 ? new object[] { value } : null);
		}
		return found;
	}

	internal static void AddInvoke(MonoBehaviour target, string method, float delay) {
		sTimers.Add(new Timer { target = target, method = method, time = Time.sTime + delay });
	}

	static void RunStarts() {
		for (int i = 0; i < sStartQueue.Count; i++) {
			Component c = sStartQueue[i];
			c.mStartQueued = false;
			if (c.mDestroyed || !c.mLive || c.mStarted) continue;
			c.mStarted = true;
			Call(c, For(c.GetType()).start, null);
		}
		sStartQueue.Clear();
	}

	static void Run(List<Component> list, Func<Messages, MethodInfo> pick) {
		int n = list.Count;
		for (int i = 0; i < n; i++) {
			Component c = list[i];
			if (c.mLive && c.mStarted && !c.mDestroyed) Call(c, pick(For(c.GetType())), null);
		}
	}

	static void RunTimers() {
		for (int i = 0; i < sTimers.Count; i++) {
			Timer t = sTimers[i];
			if (t.time > Time.sTime) continue;
			sTimers.RemoveAt(i--);
			if (t.target == null) continue;
			MethodInfo m = Find(t.target.GetType(), t.method);
			if (m == null) Debug.LogError("Trying to Invoke method: " + t.target.GetType().Name + "." + t.method + " couldn't be called.");
			else Call(t.target, m, null);
		}
	}

	internal static void Frame() {
		Time.sUnscaledDeltaTime = 1f / 60f;
		Time.sUnscaledTime += 1.0 / 60.0;
		Time.sDeltaTime = Time.timeScale / 60f;
		Time.sTime += Time.sDeltaTime;
		RunStarts();
		while (Time.sFixedTime + Time.sFixedDeltaTime <= Time.sTime + 1e-6) {
			Time.sFixedTime += Time.sFixedDeltaTime;
			Time.sInFixedStep = true;
			try {
				Run(sFixedUpdate, m => m.fixedUpdate);
				Physics.Simulate(Time.sFixedDeltaTime);
			} finally {
				Time.sInFixedStep = false;
			}
		}
		Run(sUpdate, m => m.update);
		RunTimers();
		Run(sLateUpdate, m => m.lateUpdate);
		EndOfFrame();
		Input.ClearFrame();
	}

	static void EndOfFrame() {
		ProcessDestroys();
		if (sPendingScene != null) {
			string scene = sPendingScene;
			sPendingScene = null;
			foreach (GameObject go in GameObject.sAll.ToArray()) {
				if (go.mTransform.mParent == null && !go.mDontDestroyOnLoad) DestroyNow(go);
			}
			ProcessDestroys();
			LoadNow(scene);
		}
		PlayerPrefs.Flush();
		Compact();
	}

	static void ProcessDestroys() {
		while (sPendingDestroy.Count > 0) {
			Object[] list = sPendingDestroy.ToArray();
			sPendingDestroy.Clear();
			foreach (Object o in list) DestroyNow(o);
		}
	}

	static void Compact() {
		Predicate<Component> dead = c => c.mDestroyed;
		sUpdate.RemoveAll(dead);
		sLateUpdate.RemoveAll(dead);
		sFixedUpdate.RemoveAll(dead);
		GameObject.sAll.RemoveAll(g => g.mDestroyed);
	}

	internal static void DestroyNow(Object o) {
		if (o.mDestroyed) return;
		GameObject go = o as GameObject;
		Component c = o as Component;
		if (go != null) {
			MarkDying(go);
			go.UpdateActive(false);
			DestroyTree(go);
			Transform p = go.mTransform.mParent;
			if (p != null) p.mChildren.Remove(go.mTransform);
		} else if (c != null) {
			// Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy
			// a Transform and logs an error instead.
			if (c is Transform) { DestroyNow(c.mGameObject); return; }
			Deactivate(c);
			if (c.mAwoken) Call(c, For(c.GetType()).onDestroy, null);
			c.mDestroyed = true;
			c.mGameObject.mComponents.Remove(c);
		} else {
			o.mDestroyed = true;
		}
	}

	static void MarkDying(GameObject go) {
		go.mDying = true;
		foreach (Transform t in go.mTransform.mChildren) MarkDying(t.gameObject);
	}

	static void DestroyTree(GameObject go) {
		foreach (Component c in go.mComponents.ToArray()) {
			if (c.mAwoken && !c.mDestroyed) Call(c, For(c.GetType()).onDestroy, null);
			c.mDestroyed = true;
		}
		foreach (Transform t in go.mTransform.mChildren.ToArray()) DestroyTree(t.gameObject);
		go.mDestroyed = true;
	}

	internal static void LoadNow(string scene) {
		Action build;
		// Scenes here are builder actions registered by name in sScenes, not scene assets from the
		// build settings as in Unity.
		if (!sScenes.TryGetValue(scene, out build)) {
			Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been registered.");
			return;
		}
		sActiveScene = scene;
		GameObject.sHoldDepth++;
		try {
			build();
		} finally {
			GameObject.ReleaseHeld();
		}
	}

	internal static void Reset() {
		foreach (GameObject go in GameObject.sAll.ToArray()) if (go.mTransform.mParent == null) DestroyNow(go);
		foreach (GameObject go in GameObject.sAll) go.mDestroyed = true;
		GameObject.sAll.Clear();
		GameObject.sHeld.Clear();
		GameObject.sHoldDepth = 0;
		sUpdate.Clear();
		sLateUpdate.Clear();
		sFixedUpdate.Clear();
		sStartQueue.Clear();
		sTimers.Clear();
		sPendingDestroy.Clear();
		sPendingScene = null;
		sActiveScene = "";
		Input.ClearFrame();
		Input.sMousePosition = Vector3.zero;
		Time.Reset();
		PlayerPrefs.Reload();
	}
}

}
