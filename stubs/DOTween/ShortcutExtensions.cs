// Replacement for DOTween (outside code): the DO* shortcuts the game calls on transforms, and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var from = Vector3.zero;
            return Tweener.Create(target, duration, () => from = target.position,
                p => target.position = Snap(Vector3.LerpUnclamped(from, endValue, p), snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var from = Vector3.zero;
            return Tweener.Create(target, duration, () => from = target.localPosition,
                p => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, p), snapping));
        }

        /// <summary>Moves only the local x; the other axes keep whatever they are set to meanwhile.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.localPosition.x, p =>
            {
                var v = target.localPosition;
                v.x = Snap(Mathf.LerpUnclamped(from, endValue, p), snapping);
                target.localPosition = v;
            });
        }

        /// <summary>Euler angles, each axis the short way round (DOTween's RotateMode.Fast).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero, change = Vector3.zero;
            return Tweener.Create(target, duration, () =>
            {
                from = target.localEulerAngles;
                change = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
            }, p => target.localRotation = Quaternion.Euler(from + change * p));
        }

        /// <summary>Kills every tween whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);

        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
    }
}
