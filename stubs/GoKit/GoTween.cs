// Stand-in for the GoKit tween extension methods on Transform (global namespace): linear tweens of the local
// position and scale, run once per frame by the engine stand-in's loop until they end at the target.
using System;
using UnityEngine;

public static class GoKitTweenExtensions
{
	public static void localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		Vector3 start = self.localPosition;
		Tween(self, duration, start, isRelative ? start + endValue : endValue, v => self.localPosition = v);
	}

	public static void scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		Vector3 start = self.localScale;
		Tween(self, duration, start, isRelative ? start + endValue : endValue, v => self.localScale = v);
	}

	public static void scaleTo(this Transform self, float duration, float endValue, bool isRelative)
	{
		scaleTo(self, duration, Vector3.one * endValue, isRelative);
	}

	static void Tween(Transform target, float duration, Vector3 start, Vector3 end, Action<Vector3> set)
	{
		float elapsed = 0f;
		PlayerLoop.AddTicker(() => {
			if (!target) return false;
			elapsed += Time.deltaTime;
			bool done = elapsed >= duration;
			set(done ? end : Vector3.Lerp(start, end, elapsed / duration));
			return !done;
		});
	}
}
