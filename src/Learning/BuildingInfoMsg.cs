/*
 * Plays the message particles and scales a text in, then scales it out 2500 ms after the latest
 * call.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace Learning
{
    public class BuildingInfoMsg : MonoBehaviour
    {
        public TMP_Text msgText;
        public ParticleSystem[] particleSystems;
        private int _shownCount;

        void Start()
        {
            // Particles are stopped at start so they only play when ShowMsg runs.
            foreach (var particleSystem in particleSystems)
            {
                particleSystem.Stop();
            }
        }

        public async void ShowMsg(string msg,Transform buildingElementTransform)
        {
            var scaleUIText = msgText.GetComponent<UI_Scale>();
            foreach (var particleSystem in particleSystems)
            {
                particleSystem.Play();
            }

            scaleUIText.Execute();
            // The text stays scaled in for 2500 ms after the latest call.
            int shown = ++_shownCount;
            await Task.Delay(2500);
            if (shown == _shownCount) scaleUIText.Undo();
        }
    }
}
