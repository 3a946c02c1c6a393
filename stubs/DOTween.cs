// Stand-in for the DOTween tweening library (DG.Tweening): the tweens the game starts, run in the
// engine stand-in's frame loop. They end exactly on the end value; a killed tween never completes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public enum Ease { OutQuad, Linear, OutBack }
	public enum LoopType { Restart, Yoyo }

	public class Tween {
		internal object target;
		internal Action<float> apply;
		internal float duration, elapsed;
		internal Ease ease;
		internal Action complete;
		internal bool unscaled, paused, killed, backwards;
		internal int loops;
		internal LoopType loopType;

		public Tween SetEase(Ease e) { ease = e; return this; }
		public Tween OnComplete(Action action) { complete = action; return this; }
		/// <summary>True runs the tween on unscaled time.</summary>
		public Tween SetUpdate(bool independentUpdate) { unscaled = independentUpdate; return this; }
		/// <summary>-1 loops for ever.</summary>
		public Tween SetLoops(int count, LoopType type) { loops = count; loopType = type; return this; }

		internal float Eased(float p) {
			if (p >= 1) return 1;
			if (ease == Ease.Linear) return p;
			if (ease == Ease.OutQuad) return p * (2 - p);
			float s = 1.70158f, q = p - 1;
			return 1 + (s + 1) * q * q * q + s * q * q;
		}
	}

	public static class DOTween {
		internal static List<Tween> tweens = new List<Tween>();

		internal static Tween Add(object target, Action<float> apply, float duration) {
			var tween = new Tween { target = target, apply = apply, duration = duration };
			tweens.Add(tween);
			return tween;
		}

		internal static float Lerp(float from, float to, float e) => e == 1 ? to : from + (to - from) * e;

		internal static void Step() {
			foreach (var t in tweens.ToArray()) {
				if (t.killed || t.target is UnityEngine.Object o && o == null) {
					tweens.Remove(t);
					continue;
				}
				if (t.paused) continue;
				t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				float p = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
				t.apply(t.Eased(t.backwards ? 1 - p : p));
				if (p < 1) continue;
				// Here a positive count repeats that many times after the first play, so
				// SetLoops(2, ...) plays three times, while DOTween counts the first play and
				// plays twice; -1 loops for ever in both.
				if (t.loops != 0) {
					if (t.loops > 0) t.loops--;
					t.elapsed = 0;
					t.backwards = t.loopType == LoopType.Yoyo && !t.backwards;
					continue;
				}
				tweens.Remove(t);
				t.complete?.Invoke();
			}
		}

		internal static void Each(object target, Action<Tween> action) {
			foreach (var t in tweens) if (t.target == target) action(t);
		}
	}

	public static class ShortcutExtensions {
		public static Tween DOMoveX(this Transform t, float to, float duration) {
			float from = t.position.x;
			return DOTween.Add(t, e => {
				var p = t.position;
				t.position = new Vector3(DOTween.Lerp(from, to, e), p.y, p.z);
			}, duration);
		}
		public static Tween DOMoveY(this Transform t, float to, float duration) {
			float from = t.position.y;
			return DOTween.Add(t, e => {
				var p = t.position;
				t.position = new Vector3(p.x, DOTween.Lerp(from, to, e), p.z);
			}, duration);
		}
		public static Tween DOScale(this Transform t, Vector3 to, float duration) {
			var from = t.localScale;
			return DOTween.Add(t, e => t.localScale = new Vector3(DOTween.Lerp(from.x, to.x, e), DOTween.Lerp(from.y, to.y, e), DOTween.Lerp(from.z, to.z, e)), duration);
		}
		public static Tween DOColor(this Graphic g, Color to, float duration) {
			var from = g.color;
			return DOTween.Add(g, e => g.color = new Color(DOTween.Lerp(from.r, to.r, e), DOTween.Lerp(from.g, to.g, e), DOTween.Lerp(from.b, to.b, e), DOTween.Lerp(from.a, to.a, e)), duration);
		}
		public static Tween DOFade(this CanvasGroup g, float to, float duration) {
			float from = g.alpha;
			return DOTween.Add(g, e => g.alpha = DOTween.Lerp(from, to, e), duration);
		}
		/// <summary>Every caller passes complete false: the tweens stop where they are.</summary>
		public static void DOKill(this Component target, bool complete) => DOTween.Each(target, t => t.killed = true);
		public static void DOPause(this Component target) => DOTween.Each(target, t => t.paused = true);
		public static void DOPlay(this Component target) => DOTween.Each(target, t => t.paused = false);
	}
}
