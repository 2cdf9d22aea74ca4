// Stand-in for UnityEngine.UI.ScrollRect: dragging moves the content, which glides on with inertia; onValueChanged reports moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	[Serializable]
	public class ScrollRectEvent : UnityEvent<Vector2> { }

	public RectTransform content;
	public bool horizontal = true;
	public bool vertical = true;
	public bool inertia = true;
	public float decelerationRate = 0.135f;
	public ScrollRectEvent onValueChanged = new ScrollRectEvent();
	[NonSerialized] public Vector2 velocity;
	[NonSerialized] bool mDragging;
	[NonSerialized] Vector3 mPrevPosition;
	[NonSerialized] bool mHasPrev;

	public void OnBeginDrag(PointerEventData eventData) {
		mDragging = true;
		velocity = Vector2.zero;
	}

	/// <summary>
	/// Unity maps the pointer into the content's local space and, unless the movement type is
	/// Unrestricted, keeps the content inside the view; here the raw delta is added and nothing
	/// bounds the content.
	/// </summary>
	public void OnDrag(PointerEventData eventData) {
		if (!mDragging || content == null) return;
		Vector2 d = eventData.delta;
		if (!horizontal) d.x = 0f;
		if (!vertical) d.y = 0f;
		content.localPosition += new Vector3(d.x, d.y, 0f);
	}

	public void OnEndDrag(PointerEventData eventData) { mDragging = false; }

	void OnDisable() { mDragging = false; velocity = Vector2.zero; }

	void LateUpdate() {
		if (content == null) return;
		float dt = Time.unscaledDeltaTime;
		Vector3 pos = content.localPosition;
		if (!mHasPrev) { mPrevPosition = pos; mHasPrev = true; }
		if (mDragging) {
			if (inertia && dt > 0f) velocity = Vector2.Lerp(velocity, (pos - mPrevPosition) / dt, dt * 10f);
		} else if (velocity != Vector2.zero) {
			if (inertia) {
				velocity *= Mathf.Pow(decelerationRate, dt);
				if (velocity.magnitude < 1f) velocity = Vector2.zero;
			} else {
				velocity = Vector2.zero;
			}
			if (!horizontal) velocity.x = 0f;
			if (!vertical) velocity.y = 0f;
			pos += (Vector3)(velocity * dt);
			content.localPosition = pos;
		}
		if (pos != mPrevPosition) onValueChanged.Invoke(NormalizedPosition());
		mPrevPosition = pos;
	}

	Vector2 NormalizedPosition() {
		RectTransform view = transform as RectTransform;
		Vector2 viewSize = view != null ? view.sizeDelta : Vector2.zero;
		Vector2 size = content.sizeDelta;
		Vector3 p = content.localPosition;
		return new Vector2(Axis(p.x, size.x, viewSize.x), Axis(p.y, size.y, viewSize.y));
	}

	static float Axis(float pos, float size, float view) {
		float hidden = size - view;
		return hidden > 0f ? (-view / 2f - (pos - size / 2f)) / hidden : 0f;
	}
}

}
