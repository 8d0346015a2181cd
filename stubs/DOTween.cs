// Replacement of DOTween: scale tweens and sequences that play with the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening {
	public class Tween {
		internal float elapsed;
		internal bool done;
		internal virtual float Length => 0;
		internal virtual void Goto(float time) { }
	}

	public class Tweener : Tween {
		Transform target;
		Vector3 from, to;
		float duration;
		bool begun;

		internal Tweener(Transform target, Vector3 to, float duration) {
			this.target = target;
			this.to = to;
			this.duration = duration;
		}

		internal override float Length => duration;

		// Moves from the value the target has when the tween begins
		internal override void Goto(float time) {
			if (!begun) from = target.localScale;
			begun = true;
			target.localScale = from + (to - from) * (duration > 0 ? Math.Min(1, time / duration) : 1);
		}
	}

	public class Sequence : Tween {
		List<(float at, Tween tween)> tweens = new();
		float length;

		internal override float Length => length;

		internal override void Goto(float time) {
			foreach ((float at, Tween tween) in tweens)
				if (time >= at) tween.Goto(time - at);
		}

		// Delays what the sequence holds and adds to its length
		public Sequence PrependInterval(float interval) {
			tweens = tweens.Select(t => (t.at + interval, t.tween)).ToList();
			length += interval;
			return this;
		}

		public Sequence Insert(float atPosition, Tween tween) {
			DOTween.Player.tweens.Remove(tween);
			tweens.Add((atPosition, tween));
			length = Math.Max(length, atPosition + tween.Length);
			return this;
		}

		/// <summary>
		/// includeLoops is ignored in this stub, which has no loops; DOTween gives the same length
		/// for a sequence without loops.
		/// </summary>
		public float Duration(bool includeLoops = true) => length;

		public WaitUntil WaitForCompletion() => new(() => done);
	}

	public static class DOTween {
		static DOTweenComponent player;

		internal static DOTweenComponent Player => player == null ? player = new GameObject("[DOTween]").AddComponent<DOTweenComponent>() : player;

		internal static T Play<T>(T tween) where T : Tween {
			Player.tweens.Add(tween);
			return tween;
		}

		public static Sequence Sequence() => Play(new Sequence());
	}

	public class DOTweenComponent : MonoBehaviour {
		internal List<Tween> tweens = new();

		void Update() {
			foreach (Tween t in tweens.ToArray()) {
				t.elapsed += Time.deltaTime;
				t.Goto(Math.Min(t.elapsed, t.Length));
				if (t.elapsed >= t.Length) {
					t.done = true;
					tweens.Remove(t);
				}
			}
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => DOTween.Play(new Tweener(target, endValue, duration));
	}
}
