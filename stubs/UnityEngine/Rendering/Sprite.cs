// Stand-in for UnityEngine.Sprite: a named rectangle of a texture, with its pivot and pixels per unit.
using System;

namespace UnityEngine {

public sealed class Sprite : Object {
	public Texture2D texture { get; private set; }
	public Rect rect { get; private set; }
	public Vector2 pivot { get; private set; }
	public float pixelsPerUnit { get; private set; }

	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
		Sprite s = new Sprite();
		s.texture = texture;
		s.rect = rect;
		s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
		s.pixelsPerUnit = pixelsPerUnit;
		return s;
	}

	public Bounds bounds {
		get {
			Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
			Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
			return new Bounds(center, size);
		}
	}
}

}
