// Stand-in for UnityEngine.Input, KeyCode and Screen: one-frame mouse/key presses set by the Host.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	UpArrow = 273, DownArrow, RightArrow, LeftArrow,
}

public static class Input {
	internal static bool[] sMouseDown = new bool[3];
	internal static HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
	internal static Vector3 sMousePosition;

	public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && sMouseDown[button]; }
	public static Vector3 mousePosition { get { return sMousePosition; } }
	public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }

	internal static void ClearFrame() {
		Array.Clear(sMouseDown, 0, sMouseDown.Length);
		sKeysDown.Clear();
	}
}

public static class Screen {
	/// <summary>
	/// Fixed sizes here; Unity reports the real screen or window size.
	/// </summary>
	public static int width { get { return 640; } }
	public static int height { get { return 1136; } }
}

}
