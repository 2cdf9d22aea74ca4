// Host driver for the console player and the tests: scene start, frames, input, UI presses and drags, screen dump.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {

public static class Host {
	public static List<string> log = new List<string>();
	public static Action<string> onLog;
	public static string prefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

	internal static void Write(string line) {
		log.Add(line);
		if (onLog != null) onLog(line);
	}

	public static void RegisterScene(string name, Action build) { PlayerLoop.sScenes[name] = build; }

	public static void Start(string scene) {
		PlayerLoop.Reset();
		log.Clear();
		PlayerLoop.LoadNow(scene);
	}

	// As the player does when the app goes to the background and then closes.
	public static void Quit() {
		foreach (GameObject go in GameObject.sAll.ToArray()) if (go.mActiveInHierarchy) PlayerLoop.SendMessage(go, "OnApplicationPause", true);
		foreach (GameObject go in GameObject.sAll.ToArray()) if (go.mActiveInHierarchy) PlayerLoop.SendMessage(go, "OnApplicationQuit", null);
		PlayerPrefs.Save();
	}

	public static void Frames(int n) {
		for (int i = 0; i < n; i++) PlayerLoop.Frame();
	}

	public static void Tap(float x, float y) {
		Input.sMousePosition = new Vector3(x, y, 0);
		Input.sMouseDown[0] = true;
		PlayerLoop.Frame();
	}

	public static bool Key(string keyName) {
		KeyCode key;
		if (string.IsNullOrEmpty(keyName) || char.IsDigit(keyName[0]) || keyName[0] == '-'
				|| !Enum.TryParse(keyName, true, out key) || !Enum.IsDefined(typeof(KeyCode), key)) return false;
		Input.sKeysDown.Add(key);
		PlayerLoop.Frame();
		return true;
	}

	public static void Seed(int n) { Random.InitState(n); }

	public static bool Press(string name) {
		Button button = null;
		foreach (GameObject go in InHierarchyOrder()) {
			if (go.mName != name || !go.mActiveInHierarchy) continue;
			Button b = go.GetComponent<Button>();
			if (b != null && b.isActiveAndEnabled && b.interactable && Reachable(go)) { button = b; break; }
		}
		if (button == null) return false;
		try {
			// Only onClick runs here, whereas a tap through Unity's event system would also call
			// pointer-down, pointer-up and the other handlers on the button.
			button.onClick.Invoke();
		} catch (Exception e) {
			Debug.LogError(e);
		}
		PlayerLoop.Frame();
		return true;
	}

	public static bool Drag(string name, float dx) {
		GameObject target = null;
		foreach (GameObject go in InHierarchyOrder()) {
			if (go.mName != name || !go.mActiveInHierarchy) continue;
			ScrollRect s = go.GetComponent<ScrollRect>();
			if (s != null && s.isActiveAndEnabled && Reachable(go)) { target = go; break; }
		}
		if (target == null) return false;
		const int steps = 5;
		Vector3 p = target.transform.position;
		var data = new PointerEventData(EventSystem.current);
		data.position = new Vector2(p.x, p.y);
		data.pressPosition = data.position;
		data.delta = Vector2.zero;
		// Handlers are sought only on the target itself, whereas Unity's event system sends drag
		// events to the nearest handler up the hierarchy.
		foreach (IBeginDragHandler h in target.mComponents.ToArray().OfType<IBeginDragHandler>()) Safe(() => h.OnBeginDrag(data));
		PlayerLoop.Frame();
		for (int i = 0; i < steps; i++) {
			data.delta = new Vector2(dx / steps, 0);
			data.position += data.delta;
			foreach (IDragHandler h in target.mComponents.ToArray().OfType<IDragHandler>()) Safe(() => h.OnDrag(data));
			PlayerLoop.Frame();
		}
		data.delta = Vector2.zero;
		foreach (IEndDragHandler h in target.mComponents.ToArray().OfType<IEndDragHandler>()) Safe(() => h.OnEndDrag(data));
		PlayerLoop.Frame();
		return true;
	}

	// as in Unity, a pointer reaches the UI only through the event system and the raycaster of the canvas it is on
	static bool Reachable(GameObject go) {
		Transform t = go.mTransform;
		while (t != null && t.gameObject.GetComponent<Canvas>() == null) t = t.mParent;
		if (t == null || EventSystem.current == null) return false;
		GraphicRaycaster raycaster = t.gameObject.GetComponent<GraphicRaycaster>();
		return raycaster != null && raycaster.isActiveAndEnabled;
	}

	static void Safe(Action a) {
		try { a(); } catch (Exception e) { Debug.LogError(e); }
	}

	static IEnumerable<GameObject> InHierarchyOrder() {
		var result = new List<GameObject>();
		foreach (GameObject go in GameObject.sAll) {
			if (!go.mDestroyed && go.mTransform.mParent == null) AddTree(go, result);
		}
		return result;
	}

	static void AddTree(GameObject go, List<GameObject> result) {
		result.Add(go);
		foreach (Transform t in go.mTransform.mChildren) AddTree(t.gameObject, result);
	}

	static bool UnderDisabledCanvas(GameObject go) {
		for (Transform t = go.mTransform; t != null; t = t.mParent) {
			Canvas c = t.gameObject.GetComponent<Canvas>();
			if (c != null && !c.enabled) return true;
		}
		return false;
	}

	static bool FadedOut(GameObject go) {
		for (Transform t = go.mTransform; t != null; t = t.mParent) {
			CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
			if (g != null && g.enabled && g.alpha <= 0f) return true;
		}
		return false;
	}

	static bool OffScreen(GameObject go) {
		RectTransform rt = go.mTransform as RectTransform;
		if (rt == null) return false;
		var c = new Vector3[4];
		rt.GetWorldCorners(c);
		float minX = c[0].x, maxX = c[0].x, minY = c[0].y, maxY = c[0].y;
		foreach (Vector3 p in c) {
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX <= 0f || minX >= Screen.width || maxY <= 0f || minY >= Screen.height;
	}

	public static string DescribeScreen() {
		List<GameObject> all = new List<GameObject>(InHierarchyOrder());
		var menus = new List<string>();
		foreach (GameObject go in all) {
			Canvas c = go.GetComponent<Canvas>();
			if (c == null || !c.enabled || !go.mActiveInHierarchy) continue;
			bool root = true;
			for (Transform t = go.mTransform.mParent; t != null && root; t = t.mParent) root = t.gameObject.GetComponent<Canvas>() == null;
			if (!root) continue;
			foreach (Transform ch in go.mTransform.mChildren) if (ch.gameObject.mActiveSelf && !OffScreen(ch.gameObject)) menus.Add(ch.name);
		}
		var sb = new StringBuilder();
		sb.Append("menus: ").Append(string.Join(", ", menus)).Append('\n');
		foreach (GameObject go in all) {
			if (!go.mActiveInHierarchy) continue;
			Text text = go.GetComponent<Text>();
			if (text == null || !text.enabled || string.IsNullOrEmpty(text.text) || UnderDisabledCanvas(go) || FadedOut(go) || OffScreen(go)) continue;
			sb.Append("text ").Append(go.mName).Append(": \"").Append(text.text.Replace("\r", "").Replace("\n", "\\n")).Append("\"\n");
		}
		foreach (GameObject go in all) {
			if (!go.mActiveInHierarchy) continue;
			bool visible = false;
			foreach (Component c in go.mComponents) {
				Renderer r = c as Renderer;
				if (r != null && r.enabled && r.isVisible) { visible = true; break; }
			}
			if (!visible) continue;
			Vector3 p = go.mTransform.position;
			sb.Append(string.Format(CultureInfo.InvariantCulture, "object {0} ({1}, {2})\n", go.mName, Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y)));
		}
		return sb.ToString();
	}
}

}
