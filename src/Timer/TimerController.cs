using UnityEngine;
using System;

namespace Timer
{
    /// <summary>
    /// Countdown that reports whole seconds rounded up, so the label shows 1 until the time fully
    /// runs out (0.2s left shows 1).
    /// </summary>
    public class TimerController : MonoBehaviour
    {
        public event Action OnExpired;
        public event Action<int> OnTick;

        // seconds-based countdown (int)
        float remainingF;
        /// <summary>
        /// -1 means nothing sent yet, so the first real value always differs and gets reported.
        /// </summary>
        int lastSent = -1;
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Resets the timer to a given seconds value.
        /// If pause==true → paused (stopped) after reset.
        /// </summary>
        public void ResetTimer(int seconds, bool pause)
        {
            remainingF = Mathf.Max(0, seconds);
            IsRunning = !pause;

            // Send initial tick so UI can show the fresh value immediately
            int ceil = Mathf.CeilToInt(remainingF);
            // Recording the sent value here stops Update from re-sending the same second on the
            // next frame.
            lastSent = ceil;
            OnTick?.Invoke(ceil);
        }

        /// <summary>Start counting down (no change to remaining).</summary>
        public void StartTimer()
        {
            IsRunning = true;
        }

        /// <summary>Pause counting down (no change to remaining).</summary>
        public void Pause()
        {
            IsRunning = false;
        }

        void Update()
        {
            if (!IsRunning) return;

            // Use unscaled so it counts even if Time.timeScale == 0
            remainingF -= Time.unscaledDeltaTime;

            // Expiry fires once: IsRunning goes false below, so later frames return early until a
            // reset or start.
            if (remainingF <= 0f)
            {
                remainingF = 0f;

                // Ensure the final tick is 0 exactly once
                if (lastSent != 0)
                {
                    lastSent = 0;
                    OnTick?.Invoke(0);
                }

                IsRunning = false;
                // The final 0 tick is sent before OnExpired, so listeners see the label at 00:00
                // first.
                OnExpired?.Invoke();
                return;
            }

            int ceilSeconds = Mathf.CeilToInt(remainingF);
            // Only fires when the rounded-up second changes, so listeners get about one call per
            // second, not per frame.
            if (ceilSeconds != lastSent)
            {
                lastSent = ceilSeconds;
                OnTick?.Invoke(ceilSeconds);
            }
        }
    }
}
