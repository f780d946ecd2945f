// Replacement for DOTween (outside code): the DO* shortcuts the game calls on UI types and materials.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ModuleExtensions
    {
        /// <summary>
        /// Returns a plain Tweener, unlike DOTween, whose shortcuts return a TweenerCore.
        /// </summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.alpha, p => target.alpha = Mathf.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            var from = Color.clear;
            return Tweener.Create(target, duration, () => from = target.color, p => target.color = Color.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.GetFloat(property),
                p => target.SetFloat(property, Mathf.LerpUnclamped(from, endValue, p)));
        }
    }
}
