// A small working replacement for the DOTween calls that src/ makes (DG.Tweening): each tween goes
// from the current value to the end value over its duration on the engine stand-in's clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static readonly List<(int start, float duration, Action<float> apply)> running = new List<(int, float, Action<float>)>();

        static void Run(float duration, Action<float> apply) => running.Add((StandIn.Player.frame, duration, apply));

        // Called once a frame by the player loop; a tween at its end is set to the end value and dropped.
        internal static void Step()
        {
            foreach (var tween in running.ToArray())
            {
                var k = (float)Math.Min(1, (StandIn.Player.frame - tween.start) / (tween.duration * StandIn.Player.FramesPerSecond));
                tween.apply(k);
                if (k >= 1) running.Remove(tween);
            }
        }

        public static void DOColor(this Image image, Color end, float duration)
        {
            var from = image.color;
            Run(duration, k => image.color = new Color(from.r * (1 - k) + end.r * k, from.g * (1 - k) + end.g * k,
                from.b * (1 - k) + end.b * k, from.a * (1 - k) + end.a * k));
        }

        public static void DOMove(this Transform transform, Vector3 end, float duration)
        {
            var from = transform.position;
            Run(duration, k => transform.position = from * (1 - k) + end * k);
        }

        public static void DOScale(this Transform transform, Vector3 end, float duration)
        {
            var from = transform.localScale;
            Run(duration, k => transform.localScale = from * (1 - k) + end * k);
        }
    }
}
