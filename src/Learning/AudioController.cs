/*
 * Keeps a static Instance, set in Awake, so other code can play the puzzle hover sound through one
 * shared AudioSource.
 */
using UnityEngine;

namespace Learning
{
    public class AudioController : MonoBehaviour
    {
        public static AudioController Instance;
        [SerializeField] public AudioSource puzzleElementHoverAudio;
        void Awake()
        {
            Instance = this;
        }

        public void PlayPuzzleHoverAudio()
        {
            puzzleElementHoverAudio.Play();
        }
    }
}
