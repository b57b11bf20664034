/*
 * Holds one tutorial page's buttons and the neighbour links that WelcomeUI assigns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Learning
{
    public class WelcomeUIPart : MonoBehaviour
    {
        public Button nextBtn;
        public Button previousBtn;
        public WelcomeUIPart NextPart;
        public WelcomeUIPart PreviousPart;
        
        
    }
}
