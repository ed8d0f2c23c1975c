// Stand-in for DOTween (DG.Tweening): a small working replacement, not DOTween's code. Each tween moves
// its value over scaled time from a frame-loop component, then runs OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Unset, Linear, OutQuad, OutSine, InCirc, InOutBack }

	public enum RotateMode { Fast, FastBeyond360 }

	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	public class Tween
	{
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal Action begin;
		internal Action<float> apply;
		internal TweenCallback onComplete;
		bool begun;

		/// <summary>Advances by dt; true once done.</summary>
		internal bool Advance(float dt)
		{
			elapsed += dt;
			if (elapsed < delay) return false;
			if (!begun) { begun = true; begin?.Invoke(); }
			float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
			apply(Eased(t));
			if (t < 1) return false;
			onComplete?.Invoke();
			return true;
		}

		float Eased(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
				case Ease.InOutBack:
					const double s = 1.70158 * 1.525;
					return (float)(t < 0.5 ? Math.Pow(2 * t, 2) * ((s + 1) * 2 * t - s) / 2 : (Math.Pow(2 * t - 2, 2) * ((s + 1) * (t * 2 - 2) + s) + 2) / 2);
				default: return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public class Tweener : Tween { }

	/// <summary>The frame-loop component that runs the tweens of the loaded scene.</summary>
	public class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent current;
		readonly List<Tween> tweens = new List<Tween>();

		internal static Tweener Add(float duration, Action begin, Action<float> apply)
		{
			if (current == null || current.destroyed)
				current = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			var tween = new Tweener { duration = duration, begin = begin, apply = apply };
			current.tweens.Add(tween);
			return tween;
		}

		void Update()
		{
			foreach (Tween tween in tweens.ToArray())
				if (tween.Advance(Time.deltaTime))
					tweens.Remove(tween);
		}
	}

	public static class DOTween
	{
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			int from = 0;
			return DOTweenComponent.Add(duration, () => from = getter(), t => setter((int)Math.Round(from + (endValue - from) * t)));
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default;
			return DOTweenComponent.Add(duration, () => from = target.localScale, t => target.localScale = Lerp(from, endValue, t));
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			float from = 0;
			return DOTweenComponent.Add(duration, () => from = target.localScale.y,
				t => target.localScale = new Vector3(target.localScale.x, from + (endValue - from) * t, target.localScale.z));
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			// snapping is ignored; DOTween rounds the value to whole numbers when it is true.
			float from = 0;
			return DOTweenComponent.Add(duration, () => from = target.position.y,
				t => target.position = new Vector3(target.position.x, from + (endValue - from) * t, target.position.z));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// RotateMode is ignored and the angles are lerped as plain numbers, where DOTween's
			// Fast mode takes the shortest way round.
			Vector3 from = default;
			return DOTweenComponent.Add(duration, () => from = target.localRotation.eulerAngles,
				t => target.localRotation = Quaternion.Euler(Lerp(from, endValue, t)));
		}

		/// <summary>Swings towards punch and back, vibrato times, ending where it started.</summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			// elasticity and snapping are ignored; in DOTween elasticity sets how far the swing
			// back goes past the start.
			Vector3 from = default;
			return DOTweenComponent.Add(duration, () => from = target.localPosition,
				t => target.localPosition = from + punch * (float)(Math.Sin(t * Math.PI * vibrato) * (1 - t))).SetEase(Ease.Linear);
		}

		/// <summary>Random offsets of up to strength that fade out, ending where it started.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool snapping = false)
		{
			// randomness and snapping are ignored, and a new random offset is taken every frame
			// rather than the vibrato shakes DOTween makes.
			Vector3 from = default;
			return DOTweenComponent.Add(duration, () => from = target.localPosition, t => target.localPosition = from + new Vector3(
				UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * (strength * (1 - t))).SetEase(Ease.Linear);
		}
	}
}
