// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer, UI.GraphicRaycaster, UI.RectMask2D and UI.LayoutRebuilder: values only, no drawing or layout.
using System;

namespace UnityEngine {

public sealed class Canvas : Behaviour {
}

public sealed class CanvasGroup : Behaviour {
	public float alpha = 1f;
}

public sealed class CanvasRenderer : Component {
	float m_Alpha = 1f;
	[NonSerialized] float mFrom, mTo, mStart, mDuration;
	[NonSerialized] bool mFading, mUnscaled;

	public void SetAlpha(float alpha) { m_Alpha = alpha; mFading = false; }

	public float GetAlpha() {
		if (mFading) {
			float t = mDuration > 0f ? (Now() - mStart) / mDuration : 1f;
			m_Alpha = Mathf.Lerp(mFrom, mTo, t);
			if (t >= 1f) mFading = false;
		}
		return m_Alpha;
	}

	internal void StartFade(float alpha, float duration, bool ignoreTimeScale) {
		mFrom = GetAlpha();
		mTo = alpha;
		mUnscaled = ignoreTimeScale;
		mStart = Now();
		mDuration = duration;
		mFading = true;
	}

	float Now() { return mUnscaled ? Time.unscaledTime : Time.time; }
}

}

namespace UnityEngine.UI {

// a canvas's pointer events reach its buttons and scroll views only through it (see Host.Press and Host.Drag)
public class GraphicRaycaster : Behaviour {
}

public class RectMask2D : MonoBehaviour {
	public RectTransform rectTransform { get { return transform as RectTransform; } }

	/// <summary>
	/// Empty in this stub; Unity clips the children to the mask.
	/// </summary>
	public void PerformClipping() { }
}

public static class LayoutRebuilder {
	/// <summary>
	/// Empty in this stub; Unity queues a layout rebuild.
	/// </summary>
	public static void MarkLayoutForRebuild(RectTransform rect) { }
}

}
