/*
 * Spins a target object steadily around one chosen axis. The pos property reads and writes the
 * target's rotation as Euler angles, in local or world space depending on islocalPosition. Each
 * Update moves those angles a little further along the selected axis.
 */
using UnityEngine;

namespace LanteFen.Views.SlotMachine
{
    public class RollIt : MonoBehaviour
    {
        public GameObject target;
        public bool islocalPosition;

        public Vector3 pos
        {
            get
            {
                if (islocalPosition)
                {
                    return target.transform.localRotation.eulerAngles;
                }
                else
                {
                    return target.transform.rotation.eulerAngles;
                }
            }
            set
            {
                if (islocalPosition)
                {
                    target.transform.localRotation = Quaternion.Euler(value);
                }
                else
                {
                    target.transform.rotation = Quaternion.Euler(value);
                }
            }
        }

        public enum Axis
        {
            x,
            y,
            z
        }
        public Axis axis;
        Vector3 record;
        void Awake()
        {
            record = pos;
        }

        public float amount = 0.1f;
        void Update()
        {
            // Axis.x is the fallback branch, so any value other than y or z spins around x.
            Vector3 v = Vector3.zero;
            if (axis == Axis.z)
            {
                v = pos + new Vector3(0, 0, amount);
            }
            else if (axis == Axis.y)
            {
                v = pos + new Vector3(0, amount, 0);
            }
            else{
                v = pos + new Vector3(amount, 0, 0);
            }
            // Lerping from pos toward pos + amount by deltaTime moves the angle by amount ×
            // deltaTime. For example, amount 0.1 at deltaTime 0.02 gives 0.002 degrees per frame,
            // or about 0.1 degrees per second.
            pos = Vector3.Lerp(pos, v, Time.deltaTime);
        }
    }
}
