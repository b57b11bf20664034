/*
 * Once at start, scales the attached AudioSource's pitch by a random factor; randomPercent 10
 * gives 0.9 to 1.1.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXPitchRandomizer : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<AudioSource>().pitch = GetComponent<AudioSource>().pitch * (1 + Random.Range(-randomPercent / 100, randomPercent / 100));
        }

        public float randomPercent = 10;
    }
}
