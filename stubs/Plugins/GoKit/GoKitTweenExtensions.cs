// Stand-in for GoKit's tween extensions on Transform and Material (the ones the game calls).
using UnityEngine;

public static class GoKitTweenExtensions
{
	static GoTween Start(object target, float duration, System.Action init, System.Action<float> apply)
	{
		GoTween tween = new GoTween(target, duration, init, apply);
		Go.addTween(tween);
		tween.play();
		return tween;
	}

	static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		Vector3 from = Vector3.zero, to = endValue;
		return Start(self, duration, () => { from = self.localPosition; if (isRelative) to = from + endValue; },
			t => self.localPosition = Lerp(from, to, t));
	}

	public static GoTween localPositionFrom(this Transform self, float duration, Vector3 startValue, bool isRelative = false)
	{
		Vector3 to = self.localPosition;
		Vector3 from = isRelative ? to + startValue : startValue;
		self.localPosition = from;
		return Start(self, duration, null, t => self.localPosition = Lerp(from, to, t));
	}

	public static GoTween localRotationTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		Vector3 from = Vector3.zero, to = endValue;
		return Start(self, duration, () =>
		{
			from = self.localRotation.eulerAngles;
			if (isRelative)
				to = from + endValue;
			else
				from = new Vector3(Nearest(from.x, to.x), Nearest(from.y, to.y), Nearest(from.z, to.z));
		}, t => self.localRotation = Quaternion.Euler(Lerp(from, to, t)));
	}

	static float Nearest(float angle, float target)
	{
		while (angle - target > 180f)
			angle -= 360f;
		while (target - angle > 180f)
			angle += 360f;
		return angle;
	}

	public static GoTween scaleTo(this Transform self, float duration, float endValue)
	{
		Vector3 from = Vector3.zero, to = Vector3.one * endValue;
		return Start(self, duration, () => from = self.localScale, t => self.localScale = Lerp(from, to, t));
	}

	public static GoTween scaleFrom(this Transform self, float duration, Vector3 startValue)
	{
		Vector3 to = self.localScale, from = startValue;
		self.localScale = from;
		return Start(self, duration, null, t => self.localScale = Lerp(from, to, t));
	}

	/// <summary>
	/// propertyName is ignored here and Material.color is always tweened, whereas GoKit tweens the
	/// named colour property.
	/// </summary>
	public static GoTween colorTo(this Material self, float duration, Color endValue, string propertyName = "_Color")
	{
		Color from = endValue;
		return Start(self, duration, () => from = self.color, t => self.color = new Color(
			from.r + (endValue.r - from.r) * t, from.g + (endValue.g - from.g) * t,
			from.b + (endValue.b - from.b) * t, from.a + (endValue.a - from.a) * t));
	}
}
