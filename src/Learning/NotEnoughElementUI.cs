/*
 * Shows the not-enough-elements panel by activating mainObject when SetMsg is called.
 */
using RTLTMPro;
using UnityEngine;

namespace Learning
{
    public class NotEnoughElementUI : MonoBehaviour
    {
        public RTLTextMeshPro msgText;
        public GameObject mainObject;

        public void SetMsg(string msg)
        {
            mainObject.SetActive(true);
        }
    }
}
