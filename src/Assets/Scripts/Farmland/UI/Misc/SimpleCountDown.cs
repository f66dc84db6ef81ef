/*
 * Shows on its Text the time left until a Unix timestamp in seconds, formatted by
 * Utility.FormatTimeString. At the end it shows 00:00:00, stops, and runs the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
namespace Farmland
{
    public class SimpleCountDown : MonoBehaviour
    {
        private long _end;
        private Text _txt;
        private bool _flag;
        private int _accumulate;
        private const int Interval = 10;
        private UnityAction _callback;


        private void Awake()
        {
            _txt = gameObject.GetComponent<Text>();
        }

        public void StartTime(long end, UnityAction callback = null)
        {
            _flag = true;
            _end = end;
            _callback = callback;
            // Starting the counter at Interval makes the first LateUpdate after StartTime refresh
            // the text at once.
            _accumulate = Interval;
        }

        private void LateUpdate()
        {
            if (!_flag)
            {
                return;
            }

            if (_accumulate < Interval)
            {
                _accumulate++;
                return;
            }

            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Both values are UTC seconds since 1970, so the difference is seconds left; for
            // example, 3725 is passed to FormatTimeString as 3725.
            long current = Convert.ToInt64(ts.TotalSeconds);
            if (current < _end)
            {
                _txt.text = Utility.FormatTimeString((int)(_end - current));
            }
            else
            {
                _txt.text = "00:00:00";
                // Turning the flag off and clearing the callback after calling it ensure it runs
                // once per StartTime.
                _flag = false;
                if (_callback != null)
                {
                    _callback();
                    _callback = null;
                }
            }
        }
    }
}
