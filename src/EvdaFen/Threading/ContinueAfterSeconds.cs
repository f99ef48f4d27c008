/*
 * A Unity YieldInstruction that only carries a settable delay in seconds.
 */
using UnityEngine;

namespace EvdaFen.Threading
{
    public class ContinueAfterSeconds : YieldInstruction
    {
        public ContinueAfterSeconds(float seconds)
        {
            Seconds = seconds;
        }

        public float Seconds { get; set; }
    }
}
