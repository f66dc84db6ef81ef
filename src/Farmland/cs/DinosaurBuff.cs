/*
 * Holds plain data for one buff: its ids, calculation type, duration, timer, interval and count.
 */
using UnityEngine;

namespace DinosaurControl
{
    public class DinosaurBuff
    {
        public int powerUpId;
        public int buffId;
        public int calcType;
        public float duration;
        public float timer;
        public float interval;
        public int count;
    }
}
