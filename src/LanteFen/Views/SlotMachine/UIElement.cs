/*
 * Fades a widget container in or out by alpha, either at once or gradually in a coroutine.
 * Visiable records the latest requested state. A forced call sets alpha immediately, while an
 * unforced one starts a fade only when none is running and the state differs. A request that
 * arrives mid-fade is kept in GoingShow, and CheckStatus picks it up when the fade ends, so the
 * last request wins.
 */
using System.Collections;

using UnityEngine;

namespace LanteFen.Views.SlotMachine
{
    public class UIElement : MonoBehaviour
    {
        public UIWidget Container;
        public UISprite Background;
        public UISprite Icon;
        public UILabel Amount;
        public bool Lock = false;

        /// <summary>
        /// The fade loop stops once alpha is within this distance of the target.
        /// </summary>
        [Range(0.01f, 0.1f)]
        public float Threshold = 0.01f;
        /// <summary>
        /// Fraction of the remaining gap closed each frame: at 0.1, a fade from 0 to 1 needs about
        /// 44 frames to come within 0.01.
        /// </summary>
        [Range(0.01f, 1f)]
        public float Delay = 0.1f;

        // Public properties    (Read-only)
        public bool IsShow  { get; private set; }
        public bool Blending { get; private set; } // Animating

        // Private variables
        private bool GoingShow = true;
        /// <summary>
        /// Target alpha of the running fade, 1 or 0.
        /// </summary>
        private float BlendTo;


        void Awake()
        {
            // GoingShow starts true, so Awake forces the element fully visible without fading.
            Reset();
        }

        /// <summary>
        /// Reset NGUI back to default place abd show status. (Non-tweening)
        /// </summary>
        public void Reset()
        {
            Visiable(GoingShow, true);
        }

        /// <summary>
        /// Display NGUI on the screen
        /// </summary>
        public void Show(bool force = false)
        {
            Visiable(true, force);
        }

        /// <summary>
        /// Hide NGUI from the screen
        /// </summary>
        /// <param name="force"></param>
        public void Hide(bool force = false)
        {
            Visiable(false, force);
        }

        private void Visiable(bool show, bool force)
        {
            GoingShow = show;

            if (force)
            {
                StopAllCoroutines();
                Container.alpha = (GoingShow) ? 1 : 0;
                IsShow = show;
                Blending = false;
            }
            else if (!Blending && GoingShow != IsShow)
            {
                StopAllCoroutines();
                BlendTo = (GoingShow) ? 1 : 0;
                StartCoroutine(DisplayHandler(GoingShow));
            }
        }

        /// <summary>
        /// Realtime change NGUI alpha until it reached
        /// </summary>
        /// <param name="show"></param>
        /// <returns></returns>
        IEnumerator DisplayHandler(bool show)
        {
            Blending = true;

            while (Container.alpha < BlendTo - Threshold ||
                Container.alpha > BlendTo + Threshold)
            {
                Container.alpha = Mathf.Lerp(Container.alpha, BlendTo, Delay);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();

            Container.alpha = BlendTo;
            IsShow = show;
            Blending = false;
            CheckStatus();
        }

        private void CheckStatus()
        {
            if (GoingShow != IsShow)
                Visiable(GoingShow, false);
        }

    }
}
