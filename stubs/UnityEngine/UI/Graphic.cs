// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Text and Image: UI graphics that keep their values and draw nothing.
using System;

namespace UnityEngine.UI {

[RequireComponent(typeof(CanvasRenderer))]
public abstract class Graphic : MonoBehaviour {
	public Color color = Color.white;

	public RectTransform rectTransform { get { return transform as RectTransform; } }
	public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

	public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
		CanvasRenderer r = canvasRenderer;
		if (r != null) r.StartFade(alpha, duration, ignoreTimeScale);
	}
}

public abstract class MaskableGraphic : Graphic {
}

public class Text : MaskableGraphic {
	public string text = "";
	public int fontSize = 14;

	/// <summary>
	/// Estimates height from character count and fontSize rather than laying out the font as
	/// Unity's Text does.
	/// </summary>
	public float preferredHeight {
		get {
			if (string.IsNullOrEmpty(text)) return 0f;
			RectTransform rt = rectTransform;
			float width = rt != null ? rt.sizeDelta.x : 0f;
			int lines = 0;
			foreach (string line in text.Split('\n')) {
				float w = line.Length * fontSize * 0.5f;
				lines += width > 0f && w > width ? Mathf.CeilToInt(w / width) : 1;
			}
			return lines * fontSize * 1.2f;
		}
	}
}

public class Image : MaskableGraphic {
	public Sprite sprite;

	public void SetNativeSize() {
		if (sprite == null || rectTransform == null) return;
		rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
	}
}

}
