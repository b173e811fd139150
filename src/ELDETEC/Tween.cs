namespace ELDETEC.Tween
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A running tween. OnComplete registers the action run when it ends; registered after the
    /// end, the action runs at once.
    /// </summary>
    public class TweenHandle
    {
        private Action completeAction;
        private bool isComplete;

        public TweenHandle OnComplete(Action action)
        {
            if (isComplete)
            {
                if (action != null)
                {
                    action();
                }
                return this;
            }
            completeAction = action;
            return this;
        }

        internal void Complete()
        {
            isComplete = true;
            if (completeAction != null)
            {
                var action = completeAction;
                completeAction = null;
                action();
            }
        }
    }

    /// <summary>
    /// Tweens run as coroutines on TweenManager.Instance, on scaled time. When the scene has no
    /// TweenManager, one is made on a new GameObject named "TweenManager".
    /// </summary>
    public static class TweenExtensions
    {
        /// <summary>
        /// Fades the graphic's alpha from its current value to `to` over `duration` seconds.
        /// </summary>
        public static TweenHandle TwFade(this Graphic graphic, float to, float duration)
        {
            var handle = new TweenHandle();
            runner().StartCoroutine(fade(graphic, to, duration, handle));
            return handle;
        }

        /// <summary>
        /// Ends after `duration` seconds and changes nothing.
        /// </summary>
        public static TweenHandle TwWait(this Component component, float duration)
        {
            var handle = new TweenHandle();
            runner().StartCoroutine(wait(duration, handle));
            return handle;
        }

        private static TweenManager runner()
        {
            var manager = TweenManager.Instance;
            if (manager == null)
            {
                manager = new GameObject("TweenManager").AddComponent<TweenManager>();
            }
            return manager;
        }

        private static IEnumerator fade(Graphic graphic, float to, float duration, TweenHandle handle)
        {
            float from = graphic.color.a;
            float time = 0.0f;
            while (time < duration)
            {
                setAlpha(graphic, Mathf.Lerp(from, to, time / duration));
                yield return null;
                time += Time.deltaTime;
            }
            setAlpha(graphic, to);
            handle.Complete();
        }

        private static IEnumerator wait(float duration, TweenHandle handle)
        {
            yield return new WaitForSeconds(duration);
            handle.Complete();
        }

        private static void setAlpha(Graphic graphic, float alpha)
        {
            var c = graphic.color;
            graphic.color = new Color(c.r, c.g, c.b, alpha);
        }
    }
}
