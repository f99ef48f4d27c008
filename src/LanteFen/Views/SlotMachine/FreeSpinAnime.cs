/*
 * Shows a looping sequence of captions on a UILabel while the "WinTextEffect" animation clip
 * plays. Play activates the object and starts both the clip and the PlaySlide coroutine. The
 * coroutine steps through the slide list and writes each entry's text once its countdown has
 * passed, then wraps back to the first entry. Stop halts both and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanteFen.Views.SlotMachine
{
    [RequireComponent(typeof(Animation))]
    public class FreeSpinAnime : MonoBehaviour
    {
        private Animation cacheAnimation;
        public List<SlidePlay> slide;
        public UILabel label;
        [System.Serializable]
        public class SlidePlay
        {
            public string text;
            public float countdown;
        }
        private void Awake()
        {
            cacheAnimation = GetComponent<Animation>();
            // An empty or unassigned slide list hides the object from the start.
            if (slide == null || slide.Count == 0)
            {
                this.gameObject.SetActive(false);
            }
        }
        public void Play()
        {
            this.gameObject.SetActive(true);
            cacheAnimation.Play("WinTextEffect");
            // The coroutine is started by its name so that Stop can end it with
            // StopCoroutine("PlaySlide").
            StartCoroutine("PlaySlide");
        }

        int _frame;
        float _clock;
        public IEnumerator PlaySlide()
        {
            _frame = 0;
            _clock = 0;
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (_frame >= slide.Count || slide[_frame] == null)
                {
                    _frame = 0;
                    continue;
                }
                _clock += Time.deltaTime;
                // Countdown is the time waited before an entry's text appears. For example, an
                // entry with countdown 1.5 is written about 1.5 seconds after the previous
                // caption, and then the clock restarts from 0.
                if (slide[_frame] != null && _clock > slide[_frame].countdown)
                {
                    _clock = 0;
                    label.text = slide[_frame].text;
                    _frame++;
                }
            }
        }
        public void Stop()
        {
            cacheAnimation.Stop();
            StopCoroutine("PlaySlide");
            this.gameObject.SetActive(false);
        }
    }
}
