// Stand-in for the Cinemachine 3 package (Unity.Cinemachine: CinemachineCamera, PrioritySettings,
// LensSettings): own plain code so the project's scripts run outside Unity.
// Behaviour (what CinemachineBrain does on the main camera, without blends): once each frame,
// after Update and coroutines (PlayerLoop.OnFrame), Camera.main takes the position, rotation and
// field of view (Lens.FieldOfView) of the live CinemachineCamera: among the enabled ones on active
// objects, the one with the highest Priority; on a tie, the one enabled most recently. The camera's
// orthographic size is left alone. With no live CinemachineCamera or no main camera nothing moves.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    [Serializable]
    public struct PrioritySettings
    {
        public bool Enabled;
        public int m_Value;

        /// <summary>The priority; 0 unless Enabled.</summary>
        public int Value
        {
            get => Enabled ? m_Value : 0;
            set { m_Value = value; Enabled = true; }
        }

        public static implicit operator int(PrioritySettings priority) => priority.Value;
        public static implicit operator PrioritySettings(int priority) => new PrioritySettings { Enabled = true, m_Value = priority };

        public override string ToString() => Value.ToString();
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;

        public static LensSettings Default => new LensSettings { FieldOfView = 40f };
    }

    public class CinemachineCamera : MonoBehaviour
    {
        public PrioritySettings Priority;
        public LensSettings Lens = LensSettings.Default;

        internal long activation;

        private void OnEnable() => CinemachineBrainStandIn.Enabled(this);
        private void OnDisable() => CinemachineBrainStandIn.Disabled(this);
    }

    /// <summary>The main camera's brain: each frame it copies the live CinemachineCamera.</summary>
    internal static class CinemachineBrainStandIn
    {
        private static readonly List<CinemachineCamera> cameras = new List<CinemachineCamera>();
        private static long counter;
        private static bool hooked;

        internal static void Enabled(CinemachineCamera cam)
        {
            if (!hooked) { hooked = true; PlayerLoop.OnFrame += Apply; }
            cam.activation = ++counter;
            if (!cameras.Contains(cam)) cameras.Add(cam);
        }

        internal static void Disabled(CinemachineCamera cam) => cameras.Remove(cam);

        private static CinemachineCamera Live()
        {
            cameras.RemoveAll(c => c == null);
            CinemachineCamera best = null;
            foreach (var c in cameras)
            {
                if (!c.isActiveAndEnabled) continue;
                if (best == null || c.Priority.Value > best.Priority.Value
                    || c.Priority.Value == best.Priority.Value && c.activation > best.activation)
                    best = c;
            }
            return best;
        }

        private static void Apply()
        {
            var live = Live();
            if (live == null) return;
            var cam = Camera.main;
            if (cam == null) return;
            cam.transform.position = live.transform.position;
            cam.transform.rotation = live.transform.rotation;
            cam.fieldOfView = live.Lens.FieldOfView;
        }
    }
}
