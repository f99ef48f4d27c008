/*
 * Alternates between the MaxPrize and SpecialPrize elements every peiod seconds. The swap is
 * paused while SpecialPrize is locked. Enabling or disabling the component resets both elements
 * and restarts the timer.
 */
using UnityEngine;

namespace LanteFen.Views.SlotMachine
{
    public class MaxPrizeSwitch : MonoBehaviour
    {
        public UIElement MaxPrize;
        public UIElement SpecialPrize;
        float timer = 0;
        [Range(0.5f, 10)]
        public float peiod = 3;

        void Update()
        {
            if (SpecialPrize.Lock)
            {
                return;
            }

            // The timer grows by Time.fixedDeltaTime once per Update call. With a fixed step of
            // 0.02 and peiod 3, the swap happens after 150 calls.
            if (timer < peiod)
            {
                timer += Time.fixedDeltaTime;
            }
            else
            {
                timer = 0;
                if (MaxPrize.IsShow)
                {
                    MaxPrize.Hide();
                    SpecialPrize.Show();
                }
                else
                {
                    MaxPrize.Show();
                    SpecialPrize.Hide();
                }
            }
        }


        void Awake()
        {
            // MaxPrize is the element visible before the first swap.
            MaxPrize.Show(true);
            SpecialPrize.Hide(true);
            timer = 0;
        }
        void OnEnable()
        {
            Reset();
        }
        void OnDisable()
        {
            Reset();
        }

        void Reset()
        {
            MaxPrize.Reset();
            SpecialPrize.Reset();
            timer = 0;
        }
    }
}
