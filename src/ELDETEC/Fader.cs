/*
 * Fades an Image to opaque, holds it, then fades it back out using the project's tween extensions.
 * Fade starts the chain fadeIn, wait, fadeOut, each step launched from the previous step's
 * completion callback. Because Fade returns before any tween ends, OnComplete can be chained after
 * it; the stored action runs once after the fade-out and is then cleared. While the sequence runs
 * the image blocks raycasts.
 */
namespace ELDETEC
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using ELDETEC.Tween;

    public class Fader : SingletonMonoBehaviour<Fader>
    {
        protected Image image;
        protected Action completeAction;

        protected override void Awake()
        {
            base.Awake();
            image = GetComponent<Image>();
            // Starts transparent and non-blocking, so the faded-out state is the resting state.
            image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
            image.raycastTarget = false;
        }

        public Fader Fade(float fade_duration, float wait_duration)
        {
            fadeIn(fade_duration, wait_duration);
            return this;
        }

        private void fadeIn(float fade_duration, float wait_duration)
        {
            // Set before the tween so input is blocked from the fade's first frame.
            image.raycastTarget = true;
            image.TwFade(1.0f, fade_duration).OnComplete(()=>
            {
                wait(fade_duration, wait_duration);
                 });
        }

        private void wait(float fade_duration, float wait_duration)
        {
            image.TwWait(wait_duration).OnComplete(()=>{
                fadeOut(fade_duration);
            });
        }

        private void fadeOut(float fade_duration)
        {
            image.TwFade(0.0f, fade_duration).OnComplete(()=>
            {
                image.raycastTarget = false;

                if (completeAction != null)
                {
                    completeAction();
                    completeAction = null;
                }
             });
        }

        public void Update()
        {
            DebugConsole.Instance.Write("fader : " + image.raycastTarget.ToString());
        }

        public Fader OnComplete(Action action)
        {
            completeAction = action;
            return this;
        }
    }
}
